// The editor's variables view over a running execution: the values of a call frame, shown read-only unless the execution is paused.
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.TSDotNetUIControls;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    public class SeqEditExecutionVariablesView : SeqEditVariablesView
    {
        public SeqEditExecutionVariablesView(VariablesViewColumn[] columns, ITSApplication app, PropertyObject root, ITSFileHolder fileHolder)
            : base(columns, app, root, fileHolder)
        {
        }

        // The execution view manager whose current context the view shows.
        public ExecutionViewMgr ExecutionViewMgr { get; set; }

        protected override SequenceContext GetSequenceContextCore()
        {
            return ExecutionViewMgr != null ? ExecutionViewMgr.SequenceContext : base.GetSequenceContextCore();
        }
    }
}
