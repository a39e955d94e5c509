using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinDock;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SeqEdit.Tests
{
    // One main form, built behind the licence check, for every test that runs a job through it (built again after a
    // test that exits it).
    public class MainFormFixture
    {
        public MainForm Form { get; set; } = MainFormHarness.Build();
    }

    [CollectionDefinition("MainForm")]
    public class MainFormCollection : ICollectionFixture<MainFormFixture> { }

    [Collection("MainForm")]
    public class MainFormTests
    {
        readonly MainForm mForm;

        public MainFormTests(MainFormFixture fixture)
        {
            mForm = fixture.Form;
        }

        // OnShown creates the docked panes; the window shows its main menu and toolbars.
        [Fact]
        public void ShownMainFormHasMenusToolbarsAndDockedPanes()
        {
            Assert.True(mForm.Visible);
            Assert.Contains(mForm.toolbarsMgr.Toolbars.Cast<Infragistics.Win.UltraWinToolbars.UltraToolbar>(), t => t.IsMainMenuBar);
            Assert.True(mForm.toolbarsMgr.Toolbars.Count > 1);
            string[] keys = mForm.dockManager.ControlPanes.Cast<DockableControlPane>().Select(p => p.Key).ToArray();
            foreach (string key in new[] { "WORKSPACE_CAPTION", "STEP_INSERT_CAPTION", "STEP_SETTINGS_CAPTION", "OUTPUT_CAPTION", "CALLSTACK_CAPTION",
                "THREADLIST_CAPTION", "WATCHVIEW_CAPTION", "WINDOWLIST_CAPTION", "FIND_RESULTS_1_CAPTION", "ANALYZER_CAPTION" })
                Assert.Contains(key, keys);
        }
    }
}
