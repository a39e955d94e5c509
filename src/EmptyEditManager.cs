/*
 * A read-only IEditManager: every edit request is refused and no undo state is reported, but
 * series edit begin and end still pass to the shared static SeriesEditManager, so its list of
 * controls stays consistent. EditContext builds a new, empty edit context from the engine on each
 * read.
 */
using System.Windows.Forms;

using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
	/// <summary>
	/// A read-only IEditManager for documents that can't be edited.
	/// </summary>
	class EmptyEditManager : IEditManager
	{
		#region IEditManager Members

		public bool ReadOnly
		{
			get { return true; }
		}

		public bool ConfirmIsEditable()
		{
			return false;
		}
		
		public bool IsConfirmingIsEditable
		{
			get { return false; }
		}

		public void BeginSeriesEdit(IUndoControl control)
		{
			BeginSeriesEdit(control, SeriesEditType.SimpleValueChange);
		}
		
		public void BeginSeriesEdit(IUndoControl control, SeriesEditType seriesEditType)
		{
			// Registering the control keeps the begin call paired with EndSeriesEdit, which
			// removes it from the same shared list.
			SeriesEditManager.BeginSeriesEdit(control, seriesEditType);
		}

		public bool RevertSeriesEdit(IUndoControl control)
		{
			// Returns false without asking SeriesEditManager whether there is anything to revert.
			return false;
		}

		public void EndSeriesEdit(IUndoControl control)
		{
			SeriesEditManager.EndSeriesEdit(control);
		}

		public void RefreshAllViews()
		{
		}

		public bool BeginEdit(IUndoControl control)
		{
			// Refusing here leaves no edit level, so EndEdit has nothing to close.
			return false;
		}

		public bool InEdit
		{
			get { return false; }
		}

		public void EndEdit()
		{
		}

		bool IEditManager.ExecuteCommand(ICommand editCommand, COMExceptionHandlingOption exceptionHandlingOption, out System.Runtime.InteropServices.COMException exception)
		{
			exception = null;
			// The command's Do() is never called, so it cannot change the document.
			return false;
		}

		public NationalInstruments.TestStand.Interop.API.SequenceContext EditContext
		{
			get { 
				object messageLog;
				// No selected steps are passed, so the context holds no step objects.
				return MainForm.GetTSEngine().NewEditContext(null,null, out messageLog);
			}
		}
		public NationalInstruments.TestStand.SeqEdit.Support.ITSFileHolder FileHolder
		{
			get { return null; }
		}

		public bool ExecutingUndoOrRedo
		{
			get { return false; }
		}

		public bool ExecutingUndo
		{
			get { return false; }
		}								    

	#endregion
	}
}
