// The editor's edit-manager contracts: the edit manager behind the step settings, the controls that start undoable edits, and the commands they run.
using System.Runtime.InteropServices;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    /// <summary>
    /// How the edits of one series are combined into undo items.
    /// </summary>
    public enum SeriesEditType
    {
        SimpleValueChange = 0,
        MultipleEdits = 1
    }

    /// <summary>
    /// A control that starts undoable edits: it names the edit and says where undo and redo go.
    /// </summary>
    public interface IUndoControl
    {
        string CommandDescription { get; }
        bool HasDistinctRedoLocation { get; }
        LocationSpec GetUndoLocation();
        LocationSpec GetRedoLocation();
    }

    /// <summary>
    /// One edit that can be done, undone and redone.
    /// </summary>
    public interface ICommand
    {
        bool IncrementsChangeCount { get; }
        bool ChangesStructure { get; }
        bool Do();
        void Undo();
    }

    /// <summary>
    /// A specifier whose redo restores the state saved for undo instead of setting the value again.
    /// </summary>
    public interface ICustomizedRedo
    {
        bool UseUndoStateForRedo { get; }
    }

    /// <summary>
    /// The single point through which the step settings read and edit the selected steps of a
    /// document.
    /// </summary>
    public interface IEditManager
    {
        bool ReadOnly { get; }
        bool IsConfirmingIsEditable { get; }
        bool InEdit { get; }
        bool ExecutingUndoOrRedo { get; }
        bool ExecutingUndo { get; }
        SequenceContext EditContext { get; }
        ITSFileHolder FileHolder { get; }
        bool ConfirmIsEditable();
        void BeginSeriesEdit(IUndoControl control);
        void BeginSeriesEdit(IUndoControl control, SeriesEditType seriesEditType);
        bool RevertSeriesEdit(IUndoControl control);
        void EndSeriesEdit(IUndoControl control);
        void RefreshAllViews();
        bool BeginEdit(IUndoControl control);
        void EndEdit();
        bool ExecuteCommand(ICommand editCommand, COMExceptionHandlingOption exceptionHandlingOption, out COMException exception);
    }
}
