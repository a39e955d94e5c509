// Stand-in for the vendor's editor-support interfaces (edit commands, help, focus object, selected objects).
using System.Collections;

namespace NationalInstruments.TestStand.TSUtils
{
    public interface IEditSupport
    {
        bool CanCopy();
        void DoCopy();
        bool CanCut();
        void DoCut();
        bool CanPaste();
        void DoPaste();
        bool CanDelete();
        void DoDelete();
        bool CanRename();
        void DoRename();
        bool CanSelectAll();
        void DoSelectAll();
    }

    public interface IHelpSupport
    {
        string HelpFilePath { get; }
        int HelpID { get; }
    }

    public interface IFocusObjectSupport
    {
        object ObjectWithFocus { get; }
    }

    public interface ISelectedObjects : ICollection
    {
        ISelectedObjects GetCopy();
    }

    public interface IIndexedSelectedObjects : ISelectedObjects
    {
        object this[int index] { get; }
    }
}
