/*
 * Exercises the execution window's output pane with real mouse input, sent through the X tool
 * xdotool, and with the pane's own context menu and copy command. RealClick turns control
 * coordinates into screen coordinates, clicks there and then waits on a condition, so a test waits
 * for the effect of the click rather than a fixed delay. The output test posts three messages,
 * sorts them by clicking the Message column header and copies a selection. It then runs a sequence
 * to check the Thread column. The pane is cleared before and after so that other tests see none of
 * these messages.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using Microsoft.Samples.VirtualListView;
using Xunit;

namespace SeqEdit.Tests
{
    public partial class ExecutionTests
    {
        // A real click (xdotool) at a point of the control, then the form's messages until done (at most five seconds).
        internal static void RealClick(Control control, int x, int y, Func<bool> done)
        {
            // xdotool works in screen coordinates, so the control point is converted first.
            System.Drawing.Point p = control.PointToScreen(new System.Drawing.Point(x, y));
            using (var xdotool = System.Diagnostics.Process.Start("xdotool", $"mousemove {p.X} {p.Y} click 1"))
                xdotool.WaitForExit();
            Pump(done, 5);
        }

        // Output pane: shown by a real click on its tab, a real click on the Message column header sorts the messages
        // ascending, a second click descending (the header stays on top of the rows), and Copy puts the
        // selected messages on the clipboard as tab separated lines in the order shown.
        [Fact]
        public void OutputPaneSortsByAColumnAndCopiesTheSelectedMessages()
        {
            var pane = (OutputPaneCtrl)MainFormHarness.Get(mForm, "outputPaneCtrl");
            var list = (VirtualListView)MainFormHarness.Get(pane, "mOutputListView");
            var menu = (ContextMenu)MainFormHarness.Get(pane, "mOutputContextMenu");
            MenuItem clear = MenuItemNamed(menu, MainForm.RString("OUTPUT_WINDOW", "MENU_ITEM_CLEAR"));
            // Clearing first leaves only the messages this test posts.
            clear.PerformClick();
            // Clear leaves one set of columns.
            Assert.Single(list.Columns.Cast<ColumnHeader>(), c => c.Tag is int tag && tag == (int)OutputPaneCtrl.ColumnInfoIndex.Message);
            // The Message column is found by its tag and not by its position.
            int column = list.Columns.Cast<ColumnHeader>().ToList().FindIndex(c => c.Tag is int tag && tag == (int)OutputPaneCtrl.ColumnInfoIndex.Message);
            // Reads the Message cell of every row from top to bottom.
            Func<string[]> rows = () => Enumerable.Range(0, list.Items.Count).Select(r => list.Items[r].SubItems[column].Text).ToArray();
            Action clickHeader = () =>
            {
                string[] before = rows();
                // The x value is the middle of the Message header: with columns of 80 and 120
                // before a 200 wide one, it is 200 + 100 = 300. y = 6 falls inside the header. The
                // wait ends when the order changes, so a click that changes nothing waits the full
                // time.
                RealClick(list, list.Columns.Cast<ColumnHeader>().Take(column).Sum(c => c.Width) + list.Columns[column].Width / 2, 6, () => !rows().SequenceEqual(before));
            };
            Engine engine = MainForm.GetTSEngine();
            SequenceFileDocument doc = null;
            ExecutionDocument exe = null;
            try
            {
                // The messages are posted in an unsorted order.
                foreach (string text in new[] { "Mid note", "Zeta note", "Alpha note" })
                    engine.NewOutputMessage(text, "Sorting", OutputMessageSeverityTypes.OutputMsgSev_Information).Post();
                Pump(() => rows().Length == 3, 5);
                // Before any sort, rows appear in the order they were posted.
                Assert.Equal(new[] { "Mid note", "Zeta note", "Alpha note" }, rows());
                // Showing the watch pane first takes its tab to the front, so the real click on
                // the output pane's tab is what shows it.
                Click("VIEW_WATCH_PANE");
                // The pane sits in a tab page inside a tab control.
                var tabs = (TabControl)pane.Parent.Parent;
                System.Drawing.Rectangle tab = tabs.GetTabRect(tabs.TabPages.IndexOf((TabPage)pane.Parent));
                RealClick(tabs, tab.X + tab.Width / 2, tab.Y + tab.Height / 2, () => list.Visible);

                clickHeader();
                Assert.Equal(new[] { "Alpha note", "Mid note", "Zeta note" }, rows());
                clickHeader();
                Assert.Equal(new[] { "Zeta note", "Mid note", "Alpha note" }, rows());

                Click("VIEW_OUTPUT_PANE");
                Pump(() => list.IsHandleCreated, 5);
                // The first call clears any selection; the next two select the top rows, which in
                // descending order are Zeta and then Mid.
                list.SelectItem(-1, false);
                list.SelectItem(0, true);
                list.SelectItem(1, true);
                // The clipboard is set beforehand so text left from earlier can't pass as the
                // copy.
                Clipboard.SetText("before");
                pane.DoCopy();
                // Splitting on CRLF and expecting exactly two lines also shows that no trailing
                // line break follows the last message.
                string[] lines = Clipboard.GetText().Split(new[] { "\r\n" }, StringSplitOptions.None);
                Assert.Equal(new[] { "Zeta note", "Mid note" }, lines.Select(l => l.Split('\t')[0]));
                // Each copied line holds the category Sorting in exactly one field.
                Assert.All(lines, l => Assert.Single(l.Split('\t'), f => f == "Sorting"));

                // A third click leaves the sort, and rows return to the order they were posted in.
                clickHeader();
                Assert.Equal(new[] { "Mid note", "Zeta note", "Alpha note" }, rows());

                // A message that a running step posts shows the posting thread's id in the Thread column.
                doc = OpenFileWithSteps("Threads.seq");
                // A message popup step is added whose message expression is a string literal.
                Step say = engine.NewStep("", "MessagePopup");
                say.SetValString("MessageExpr", 0, "\"Run note\"");
                doc.SequenceFile.GetSequence(0).InsertStep(say, 0, StepGroups.StepGroup_Main);
                doc.SequenceFile.Save("");
                Click("CommandKind_RunCurrentSequence");
                // exe is assigned inside the condition so the finally block can close the
                // execution window even if a later assert fails.
                Pump(() => (exe = ExecutionWindow(doc.SequenceFile)) != null && rows().Contains("Run note"));
                int thread = list.Columns.Cast<ColumnHeader>().ToList().FindIndex(c => c.Tag is int tag && tag == (int)OutputPaneCtrl.ColumnInfoIndex.Thread);
                // The Thread cell of the row holding Run note must equal the id of the execution's
                // foreground thread.
                Assert.Equal(exe.mExecutionViewManager.Execution.ForegroundThread.Id.ToString(), list.Items[Array.IndexOf(rows(), "Run note")].SubItems[thread].Text);
            }
            finally
            {
                // Clearing in the finally block keeps this test's messages out of later tests.
                clear.PerformClick();
                CloseAll(exe, doc);
            }
        }
    }
}
