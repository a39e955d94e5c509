// Stand-in for the row data of an execution's variables (values of a running sequence context).
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.TSDotNetUIControls
{
    public class ExecutionViewData : VariablesViewData
    {
        public ExecutionViewData(VariablesViewData parentData, PropertyObject thisPropertyObject, VariablesViewNet variablesViewControl)
            : base(parentData, thisPropertyObject, variablesViewControl)
        {
        }

        // Runtime values have no file of their own.
        public override PropertyObjectFile File
        {
            get { return null; }
        }

        public bool IsDisposed { get; private set; }

        // Drops the row's hold on the execution's object once the row is no longer shown.
        public virtual void Dispose()
        {
            IsDisposed = true;
            ReleasePropertyObject();
        }
    }
}
