// Stand-in for the Windows Forms wrappers of the engine's ActiveX UI controls; each is the plain control itself.
namespace NationalInstruments.TestStand.Interop.UI.Ax
{
    public class AxApplicationMgr : ApplicationMgr { }
    public class AxSequenceFileViewMgr : SequenceFileViewMgr { }
    public class AxExecutionViewMgr : ExecutionViewMgr { }
    public class AxSequenceView : SequenceView { }
    public class AxListBox : ListBox { }
    public class AxReportView : ReportView { }
    public class AxStatusBar : StatusBar { }
    public class AxExpressionEdit : ExpressionEdit { }
}
