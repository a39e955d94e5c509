using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTree;
using NationalInstruments.TestStand.Interop.API;
using Xunit;

namespace SeqEdit.Tests
{
    // Issue 25: the workspace pane and source control, run through the main form's tools and the pane's menu handlers.
    [Collection("MainForm")]
    public class WorkspaceTests
    {
        const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
        readonly MainForm mForm;

        public WorkspaceTests(MainFormFixture fixture)
        {
            mForm = fixture.Form;
        }

        // Runs the tool's key through the main form's handler. A file dialog that comes up is given the path and
        // confirmed; message boxes are answered with the given button (one of a comma list) and their texts returned.
        List<string> Click(string key, string path = null, string answer = "OK")
        {
            var texts = new List<string>();
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (form.GetType().Name == "MessageBoxForm")
                        {
                            FieldInfo text = form.GetType().GetField("msgbox_text", Private);
                            texts.Add(form.Text + " " + (text != null ? text.GetValue(form) : ""));
                            Button button = form.Controls.OfType<Button>().FirstOrDefault(b => answer.Split(',').Contains(b.Text.Replace("&", "")));
                            if (button != null)
                                button.PerformClick();
                            else
                                form.Close();
                        }
                        else if (form.GetType().Name == "DialogForm" && path != null)
                        {
                            var dialog = (FileDialog)form.GetType().GetField("owner", Private).GetValue(form);
                            ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Private).GetValue(dialog)).Text = path;
                            ((Button)typeof(FileDialog).GetField("openSaveButton", Private).GetValue(dialog)).PerformClick();
                        }
                    }
                };
                timer.Start();
                MainFormHarness.Call(mForm, "toolbarsMgr_ToolClick", mForm.toolbarsMgr, new ToolClickEventArgs(mForm.toolbarsMgr.Tools[key], null));
                Application.DoEvents();
            }
            return texts;
        }

        WorkspaceCtrl Pane
        {
            get { return (WorkspaceCtrl)MainFormHarness.Get(mForm, "workspacePaneCtrl"); }
        }

        UltraTreeNode NodeFor(string path)
        {
            var tree = (UltraTree)MainFormHarness.Get(Pane, "mWorkspaceTreeCtrl");
            return Flatten(tree.Nodes).FirstOrDefault(n => n.DataKey is WorkspaceObject && ((WorkspaceObject)n.DataKey).Path != "" &&
                string.Equals(((WorkspaceObject)n.DataKey).GetAbsolutePath(), path, StringComparison.OrdinalIgnoreCase));
        }

        static IEnumerable<UltraTreeNode> Flatten(TreeNodesCollection nodes)
        {
            foreach (UltraTreeNode node in nodes)
            {
                yield return node;
                foreach (UltraTreeNode child in Flatten(node.Nodes))
                    yield return child;
            }
        }

        string NewSequenceFileOnDisk(string name)
        {
            string path = Path.Combine(MainFormHarness.EngineFolder, name);
            SequenceFile file = MainForm.GetTSEngine().NewSequenceFile();
            file.Save(path);
            return path;
        }

        // A new workspace file is written and shown as "Workspace: <name>"; the open sequence file is added to it,
        // Save writes it, and closing puts it first in the workspace MRU list.
        [Fact]
        public void NewWorkspaceTakesAFileIsSavedAndClosingPutsItFirstInTheMRUList()
        {
            string seqPath = NewSequenceFileOnDisk("a.seq");
            string wsPath = Path.Combine(MainFormHarness.EngineFolder, "Bench.tsw");

            List<string> boxes = Click("NEW_WORKSPACE_FILE", wsPath);
            Assert.True(boxes.Count == 0, string.Join("\n", boxes));
            Assert.True(File.Exists(wsPath));
            string caption = mForm.dockManager.PaneFromControl(Pane).Text;
            Assert.StartsWith(MainForm.RString("SEQEDIT_PANES", "WORKSPACE_CAPTION") + ": Bench", caption);

            mForm.mApplicationManager.OpenSequenceFile(seqPath);
            Application.DoEvents();
            var doc = (SequenceFileDocument)mForm.MdiChildren.First(f => f is SequenceFileDocument && ((SequenceFileDocument)f).SequenceFile.Path == seqPath);
            doc.Activate();
            Assert.Single(Click("ADD_FILE_TO_WORKSPACE"));
            Assert.NotNull(Pane.WorkspaceFile.FindWorkspaceObject(seqPath));
            Assert.NotNull(NodeFor(seqPath));

            Assert.True(Pane.FileHolder.Save());
            Assert.Contains("a.seq", File.ReadAllText(wsPath));

            // Closing asks once whether to close the open documents too; Yes closes them.
            Assert.Equal(new[] { MainForm.RString("SEQEDIT_DIALOGS", "SEQEDIT_DEF_CAPTION") + " " + MainForm.RString("WORKSPACE_BROWSER", "CLOSE_ALL_OPEN_DOCUMENTS") },
                Click("CLOSE_WORKSPACE_FILE", null, "Yes"));
            Assert.Null(Pane.WorkspaceFile);
            Assert.DoesNotContain(mForm.MdiChildren, f => f is SequenceFileDocument);
            Assert.Equal(wsPath, MainForm.GetConfigFile().GetWorkspaceFileMRUList()[0]);
        }

        // In a workspace connected to the source control provider, an added file is put under source control (checked
        // in, read-only); the pane's Check Out makes it writable and changes its state and its icon in the pane.
        [Fact]
        public void CheckingOutAFileChangesItsStateAndItsIconInThePane()
        {
            string seqPath = NewSequenceFileOnDisk("b.seq");
            string wsPath = Path.Combine(MainFormHarness.EngineFolder, "Scc.tsw");
            Assert.Empty(Click("NEW_WORKSPACE_FILE", wsPath));
            Pane.WorkspaceFile.IsConnectedToSCProvider = true;

            mForm.mApplicationManager.OpenSequenceFile(seqPath);
            Application.DoEvents();
            mForm.MdiChildren.First(f => f is SequenceFileDocument && ((SequenceFileDocument)f).SequenceFile.Path == seqPath).Activate();
            // The add is confirmed, and so is the offer to put the new file under source control.
            Assert.Equal(2, Click("ADD_FILE_TO_WORKSPACE", null, "OK,Yes").Count);
            WorkspaceObject wsObj = Pane.WorkspaceFile.FindWorkspaceObject(seqPath);
            Assert.True(NationalInstruments.TestStand.SeqEdit.Support.SourceControl.IsObjectCheckedIn(wsObj));
            Assert.True((File.GetAttributes(seqPath) & FileAttributes.ReadOnly) != 0);

            var images = (ImageList)MainFormHarness.Get(Pane, "mWorkspaceImageList");
            UltraTreeNode node = NodeFor(seqPath);
            MainFormHarness.Call(Pane, "RefreshAllStatuses");
            Assert.Equal(images.Images.IndexOfKey("NI_SequenceEditor\\Workspace\\ni_SCC_Locked.ico"), node.ImageIndex);

            node.Selected = true;
            MainFormHarness.Call(Pane, "OnCheckOut", null, EventArgs.Empty);
            Assert.True(NationalInstruments.TestStand.SeqEdit.Support.SourceControl.IsObjectCheckedOut(wsObj));
            Assert.True((File.GetAttributes(seqPath) & FileAttributes.ReadOnly) == 0);
            Assert.Equal(images.Images.IndexOfKey("NI_SequenceEditor\\Workspace\\ni_SCC_Dual_Checked_Out.ico"), NodeFor(seqPath).ImageIndex);

            // A second check out of the same file is refused: the file stays checked out.
            Assert.False((bool)MainFormHarness.Call(Pane, "DoSCCOperationOnSelectedNodes", NationalInstruments.TestStand.SeqEdit.Support.SourceControlCommands.SCCCheckOut, 0));
            Assert.True(NationalInstruments.TestStand.SeqEdit.Support.SourceControl.IsObjectCheckedOut(wsObj));

            Assert.True(Pane.FileHolder.Save());
            Click("CLOSE_WORKSPACE_FILE", null, "Yes");
        }
    }
}
