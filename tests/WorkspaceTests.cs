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
    // The workspace pane and source control, run through the main form's tools and the pane's menu handlers.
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
            return Answer(() => MainFormHarness.Call(mForm, "toolbarsMgr_ToolClick", mForm.toolbarsMgr, new ToolClickEventArgs(mForm.toolbarsMgr.Tools[key], null)), path, answer);
        }

        // Runs the action the same way: file dialogs get the path, message boxes the answer.
        List<string> Answer(Action action, string path = null, string answer = "OK") => MainFormHarness.AnswerDialogs(action, answer, path);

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

        UltraTree Tree
        {
            get { return (UltraTree)MainFormHarness.Get(Pane, "mWorkspaceTreeCtrl"); }
        }

        // The node reached from the root through the display names given.
        UltraTreeNode Node(params string[] names)
        {
            UltraTreeNode node = Tree.Nodes[0];
            foreach (string name in names)
                node = node.Nodes.Cast<UltraTreeNode>().Single(n => ((WorkspaceObject)n.DataKey).DisplayName == name);
            return node;
        }

        void Select(UltraTreeNode node)
        {
            Tree.ActiveNode = node;
            node.Selected = true;
        }

        // The pane's New Folder on the active node, named through the tree's label edit.
        void NewFolder(string name)
        {
            MainFormHarness.Call(Pane, "OnNewFolder", null, EventArgs.Empty);
            UltraTreeNode node = Tree.ActiveNode;
            ((TextBox)typeof(TreeView).GetField("edit_text_box", Private).GetValue(Tree)).Text = name;
            node.EndEdit(false);
        }

        // A new project in a new workspace takes folders and files: renamed folders come first, then the files, each
        // group sorted; a file already there is refused with a message; a removed file leaves the tree; Save writes
        // the workspace and the modified project.
        [Fact]
        public void ProjectTakesFoldersAndFilesSortedFoldersFirstAndSaveWritesWorkspaceAndProject()
        {
            string mPath = NewSequenceFileOnDisk("m.seq"), bPath = NewSequenceFileOnDisk("b.seq"), zPath = NewSequenceFileOnDisk("z.seq");
            string wsPath = Path.Combine(MainFormHarness.EngineFolder, "Tree.tsw"), projPath = Path.Combine(MainFormHarness.EngineFolder, "Proj.tpj");
            Assert.Empty(Click("NEW_WORKSPACE_FILE", wsPath));
            try
            {
                Select(Node());
                Assert.Empty(Answer(() => MainFormHarness.Call(Pane, "OnInsertNewProject", null, EventArgs.Empty), projPath));
                Assert.True(File.Exists(projPath));
                Select(Node("Proj.tpj"));
                NewFolder("Zeta");
                Select(Node("Proj.tpj"));
                NewFolder("Alpha");
                foreach (string file in new[] { mPath, zPath, bPath })
                {
                    Select(Node("Proj.tpj"));
                    Assert.Empty(Answer(() => MainFormHarness.Call(Pane, "OnAddFilesToContainer", null, EventArgs.Empty), file));
                }
                Assert.Equal(new[] { "Alpha", "Zeta", "b.seq", "m.seq", "z.seq" }, Node("Proj.tpj").Nodes.Cast<UltraTreeNode>().Select(n => n.Text));

                // The same file twice is refused with a message and the project keeps one.
                Select(Node("Proj.tpj"));
                string box = Assert.Single(Answer(() => MainFormHarness.Call(Pane, "OnAddFilesToContainer", null, EventArgs.Empty), bPath));
                Assert.Contains(MainForm.RString("SEQEDIT_DIALOGS", "WORKSPACE_OBJ_ALREADY_EXISTS"), box);

                Select(Node("Proj.tpj", "m.seq"));
                Tree.Focus();
                Pane.DoDelete();
                Assert.Equal(new[] { "Alpha", "Zeta", "b.seq", "z.seq" }, Node("Proj.tpj").Nodes.Cast<UltraTreeNode>().Select(n => n.Text));

                DateTime old = File.GetLastWriteTimeUtc(projPath);
                System.Threading.Thread.Sleep(20);
                Assert.Empty(Answer(() => Assert.True(Pane.FileHolder.Save())));
                string workspace = File.ReadAllText(wsPath);
                Assert.Contains("Proj.tpj", workspace);
                Assert.Contains("Alpha", workspace);
                Assert.DoesNotContain("m.seq", workspace);
                Assert.True(File.GetLastWriteTimeUtc(projPath) > old);

                // The project file holds the project's contents: added to another workspace, it brings them along.
                Assert.Contains("z.seq", File.ReadAllText(projPath));
                Click("CLOSE_WORKSPACE_FILE", null, "No");
                Assert.Empty(Click("NEW_WORKSPACE_FILE", Path.Combine(MainFormHarness.EngineFolder, "Tree2.tsw")));
                Select(Node());
                Assert.Empty(Answer(() => MainFormHarness.Call(Pane, "OnAddProject", null, EventArgs.Empty), projPath));
                Assert.Equal(new[] { "Alpha", "Zeta", "b.seq", "z.seq" }, Node("Proj.tpj").Nodes.Cast<UltraTreeNode>().Select(n => n.Text));

                // A file the other workspace adds to the shared project is there when the first workspace opens again,
                // and the first workspace's next save keeps it in the project file.
                Select(Node("Proj.tpj"));
                Assert.Empty(Answer(() => MainFormHarness.Call(Pane, "OnAddFilesToContainer", null, EventArgs.Empty), mPath));
                Assert.Empty(Answer(() => Assert.True(Pane.FileHolder.Save())));
                Click("CLOSE_WORKSPACE_FILE", null, "No");
                Assert.Empty(Click("OPEN_WORKSPACE_FILE", wsPath));
                Assert.Equal(new[] { "Alpha", "Zeta", "b.seq", "m.seq", "z.seq" }, Node("Proj.tpj").Nodes.Cast<UltraTreeNode>().Select(n => n.Text));
                Select(Node("Proj.tpj"));
                NewFolder("Beta");
                Assert.Empty(Answer(() => Assert.True(Pane.FileHolder.Save())));
                Assert.Contains("m.seq", File.ReadAllText(projPath));
            }
            finally
            {
                Click("CLOSE_WORKSPACE_FILE", null, "No");
                // The keyboard goes back to the documents, as the tests after this one expect.
                mForm.ActiveControl = mForm.ActiveMdiChild;
            }
        }

        // The pane's Cut on a file in one folder and Paste on another folder moves the file; the workspace file changed
        // on disk then prompts once when the editor checks for changed files, and not again until it changes again.
        [Fact]
        public void CutAndPasteMovesAFileBetweenFoldersAndAChangedWorkspaceFilePromptsOnce()
        {
            string xPath = NewSequenceFileOnDisk("x.seq");
            string wsPath = Path.Combine(MainFormHarness.EngineFolder, "Move.tsw");
            Assert.Empty(Click("NEW_WORKSPACE_FILE", wsPath));
            try
            {
                Select(Node());
                Assert.Empty(Answer(() => MainFormHarness.Call(Pane, "OnInsertNewProject", null, EventArgs.Empty), Path.Combine(MainFormHarness.EngineFolder, "Mv.tpj")));
                Select(Node("Mv.tpj"));
                NewFolder("From");
                Select(Node("Mv.tpj"));
                NewFolder("To");
                Select(Node("Mv.tpj", "From"));
                Assert.Empty(Answer(() => MainFormHarness.Call(Pane, "OnAddFilesToContainer", null, EventArgs.Empty), xPath));

                Select(Node("Mv.tpj", "From", "x.seq"));
                Tree.Focus();
                Assert.Empty(Answer(() => Pane.DoCut()));
                Assert.Empty(Node("Mv.tpj", "From").Nodes.Cast<UltraTreeNode>());
                Select(Node("Mv.tpj", "To"));
                Tree.Focus();
                Assert.Empty(Answer(() => Pane.DoPaste()));
                Assert.Equal(new[] { "x.seq" }, Node("Mv.tpj", "To").Nodes.Cast<UltraTreeNode>().Select(n => n.Text));
                Assert.Empty(Node("Mv.tpj", "From").Nodes.Cast<UltraTreeNode>());
                Assert.Empty(Answer(() => Assert.True(Pane.FileHolder.Save())));

                File.SetLastWriteTimeUtc(wsPath, DateTime.UtcNow.AddMinutes(1));
                Assert.Single(Answer(() => mForm.CheckToLoadModifiedDiskFiles(), null, "No"), t => t.Contains(MainForm.RString("WORKSPACE_BROWSER", "NOTE_RELOADING_WORKSPACE_FILE")));
                Assert.DoesNotContain(Answer(() => mForm.CheckToLoadModifiedDiskFiles(), null, "No"), t => t.Contains(MainForm.RString("WORKSPACE_BROWSER", "NOTE_RELOADING_WORKSPACE_FILE")));
            }
            finally
            {
                Click("CLOSE_WORKSPACE_FILE", null, "No");
                mForm.ActiveControl = mForm.ActiveMdiChild;
            }
        }

        // Save As with the workspace pane active writes the workspace under the new name, which the pane and its root
        // node then show; closing keeps the tree's state in the options file and reopening restores it.
        [Fact]
        public void SaveAsRenamesTheWorkspaceAndReopeningRestoresTheTreeState()
        {
            string wsPath = Path.Combine(MainFormHarness.EngineFolder, "State.tsw"), newPath = Path.Combine(MainFormHarness.EngineFolder, "Renamed.tsw");
            Assert.Empty(Click("NEW_WORKSPACE_FILE", wsPath));
            try
            {
                Select(Node());
                Assert.Empty(Answer(() => MainFormHarness.Call(Pane, "OnInsertNewProject", null, EventArgs.Empty), Path.Combine(MainFormHarness.EngineFolder, "P2.tpj")));
                Select(Node("P2.tpj"));
                NewFolder("Inner");
                Assert.Empty(Answer(() => Assert.True(Pane.FileHolder.Save())));

                Tree.Select();
                Assert.Empty(Click("SAVE_AS_CURRENT", newPath));
                Assert.True(File.Exists(newPath));
                Assert.Contains("P2.tpj", File.ReadAllText(newPath));
                Assert.StartsWith(MainForm.RString("SEQEDIT_PANES", "WORKSPACE_CAPTION") + ": Renamed", mForm.dockManager.PaneFromControl(Pane).Text);
                Assert.StartsWith("Renamed", Node().Text);

                Select(Node("P2.tpj", "Inner"));
                Click("CLOSE_WORKSPACE_FILE", null, "No");
                Assert.Null(Pane.WorkspaceFile);

                Assert.Empty(Click("OPEN_WORKSPACE_FILE", newPath));
                Assert.True(Node("P2.tpj").Expanded);
                Assert.Equal("Inner", ((WorkspaceObject)Tree.ActiveNode.DataKey).DisplayName);
            }
            finally
            {
                Click("CLOSE_WORKSPACE_FILE", null, "No");
                // The keyboard goes back to the documents, as the tests after this one expect.
                mForm.ActiveControl = mForm.ActiveMdiChild;
            }
        }

        // Inserts the palette's Action step into the active sequence file, answering the message boxes that come up.
        List<string> InsertAction(string answer)
        {
            var tree = mForm.stepInsertPaneCtrl.mStepInsertCtrl.StepTypesTree;
            tree.ActiveNode = tree.Nodes.Cast<UltraTreeNode>().First(n => (string)n.Tag == "Action");
            return Answer(() => MainFormHarness.Call(tree, "OnKeyDown", new KeyEventArgs(Keys.Enter)), null, answer);
        }

        // The source control tools act on the active document's file: Add to Source Control checks it in (read-only);
        // editing it then offers to check it out first, and Yes checks it out and lets the edit through; Undo Check
        // Out and Check In lock it again. No to the offer refuses the edit.
        [Fact]
        public void SourceControlToolsAndEditingACheckedInFileOfferToCheckItOut()
        {
            string seqPath = NewSequenceFileOnDisk("c.seq");
            Assert.Empty(Click("NEW_WORKSPACE_FILE", Path.Combine(MainFormHarness.EngineFolder, "Scc2.tsw")));
            Pane.WorkspaceFile.IsConnectedToSCProvider = true;
            mForm.mApplicationManager.OpenSequenceFile(seqPath);
            Application.DoEvents();
            var doc = (SequenceFileDocument)mForm.MdiChildren.First(f => f is SequenceFileDocument && ((SequenceFileDocument)f).SequenceFile.Path == seqPath);
            bool allowReadOnly = MainForm.GetConfigFile().AllowEditingReadOnlyFiles;
            MainForm.GetConfigFile().AllowEditingReadOnlyFiles = false;
            try
            {
                doc.Activate();
                // Added to the workspace, but not yet to source control.
                Assert.Equal(2, Click("ADD_FILE_TO_WORKSPACE", null, "OK,No").Count);
                WorkspaceObject wsObj = Pane.WorkspaceFile.FindWorkspaceObject(seqPath);
                Assert.False(NationalInstruments.TestStand.SeqEdit.Support.SourceControl.IsObjectInSC(wsObj));
                Func<int> steps = () => doc.SequenceFile.GetSequence(0).GetNumSteps(StepGroups.StepGroup_Main);
                Func<bool> readOnly = () => (File.GetAttributes(seqPath) & FileAttributes.ReadOnly) != 0;
                int before = steps();

                Assert.Empty(Click("ADD_TO_SOURCE_CONTROL"));
                Assert.True(NationalInstruments.TestStand.SeqEdit.Support.SourceControl.IsObjectCheckedIn(wsObj));
                Assert.True(readOnly());

                string offer = Assert.Single(InsertAction("Yes"));
                Assert.Contains(MainForm.RString("SEQEDIT_DIALOGS", "CHECKOUT_FILE_BEFORE_EDITING"), offer);
                Assert.True(NationalInstruments.TestStand.SeqEdit.Support.SourceControl.IsObjectCheckedOut(wsObj));
                Assert.False(readOnly());
                Assert.Equal(before + 1, steps());
                Assert.Empty(Answer(() => Assert.True(doc.FileHolder.Save())));
                Assert.Contains("Action", File.ReadAllText(seqPath));

                // Undo Check Out puts the checked-in version back.
                Assert.Empty(Click("UNDO_CHECK_OUT"));
                Assert.True(NationalInstruments.TestStand.SeqEdit.Support.SourceControl.IsObjectCheckedIn(wsObj));
                Assert.True(readOnly());
                Assert.DoesNotContain("Action", File.ReadAllText(seqPath));

                // No to the offer (editing read-only files not allowed): the file stays checked in, the step is not inserted.
                Assert.Single(InsertAction("No"));
                Assert.True(NationalInstruments.TestStand.SeqEdit.Support.SourceControl.IsObjectCheckedIn(wsObj));
                Assert.Equal(before + 1, steps());

                Assert.Empty(Click("CHECK_OUT"));
                Assert.False(readOnly());
                Assert.Empty(Click("CHECK_IN"));
                Assert.True(NationalInstruments.TestStand.SeqEdit.Support.SourceControl.IsObjectCheckedIn(wsObj));
                Assert.True(readOnly());

                // Get Latest Version writes the checked-in version over a working copy changed on disk.
                string checkedIn = File.ReadAllText(seqPath);
                File.SetAttributes(seqPath, FileAttributes.Normal);
                File.WriteAllText(seqPath, "changed");
                Click("GET_LATEST_VERSION");
                Assert.Equal(checkedIn, File.ReadAllText(seqPath));
                Assert.True(readOnly());
            }
            finally
            {
                MainForm.GetConfigFile().AllowEditingReadOnlyFiles = allowReadOnly;
                File.SetAttributes(seqPath, FileAttributes.Normal);
                Answer(() => doc.Close(), null, "No");
                Click("CLOSE_WORKSPACE_FILE", null, "No");
            }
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

        // A new sequence file, open and active, in a new workspace connected to the provider, added to both.
        SequenceFileDocument OpenUnderSourceControl(string name, string workspace)
        {
            string seqPath = NewSequenceFileOnDisk(name);
            Assert.Empty(Click("NEW_WORKSPACE_FILE", Path.Combine(MainFormHarness.EngineFolder, workspace)));
            Pane.WorkspaceFile.IsConnectedToSCProvider = true;
            mForm.mApplicationManager.OpenSequenceFile(seqPath);
            Application.DoEvents();
            var doc = (SequenceFileDocument)mForm.MdiChildren.First(f => f is SequenceFileDocument && ((SequenceFileDocument)f).SequenceFile.Path == seqPath);
            doc.Activate();
            Assert.Equal(2, Click("ADD_FILE_TO_WORKSPACE", null, "OK,Yes").Count);
            return doc;
        }

        void CloseUnderSourceControl(SequenceFileDocument doc)
        {
            File.SetAttributes(doc.SequenceFile.Path, FileAttributes.Normal);
            Answer(() => doc.Close(), null, "No");
            Click("CLOSE_WORKSPACE_FILE", null, "No");
        }

        // Show History lists the versions the file got here (added, then checked in once); Show Differences hands the
        // checked-in version and the edited working file to the file differ, which finds them different.
        [Fact]
        public void SourceControlHistoryListsTheCheckInsAndDifferencesGoToTheFileDiffer()
        {
            SequenceFileDocument doc = OpenUnderSourceControl("hist.seq", "Scc3.tsw");
            string seqPath = doc.SequenceFile.Path;
            string log = Path.Combine(MainForm.GetTSEngine().GetTestStandPath(TestStandPaths.Application), "FileDiffer.log");
            try
            {
                Assert.Empty(Click("CHECK_OUT"));
                Assert.Empty(InsertAction("OK"));
                Assert.Empty(Answer(() => Assert.True(doc.FileHolder.Save())));
                Assert.Empty(Click("CHECK_IN"));
                string history = Assert.Single(Click("SC_SHOW_HISTORY"));
                Assert.Contains(seqPath, history);
                Assert.Contains("Version 1: added", history);
                Assert.Contains("Version 2: checked in", history);
                Assert.DoesNotContain("Version 3", history);

                Assert.Empty(Click("CHECK_OUT"));
                Assert.Empty(InsertAction("OK"));
                Assert.Empty(Answer(() => Assert.True(doc.FileHolder.Save())));
                int reports = File.Exists(log) ? File.ReadAllLines(log).Length : 0;
                Assert.Empty(Click("SC_SHOW_DIFFERENCES"));
                for (int i = 0; i < 200 && (!File.Exists(log) || File.ReadAllLines(log).Length <= reports); i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }
                Assert.EndsWith("\" \"" + seqPath + "\": differ", File.ReadAllLines(log).Last());
            }
            finally
            {
                CloseUnderSourceControl(doc);
            }
        }

        // A check out made behind the editor's back (by another client of the provider) shows after Refresh All in the
        // file's state, its icon and its properties; the provider's options name the workspace, and Run shows the
        // provider's window with the files it keeps.
        [Fact]
        public void RefreshAllPicksUpAStateChangedBehindTheEditorsBackAndTheProviderShowsItsWindows()
        {
            SequenceFileDocument doc = OpenUnderSourceControl("refr.seq", "Scc4.tsw");
            string seqPath = doc.SequenceFile.Path;
            try
            {
                WorkspaceObject wsObj = Pane.WorkspaceFile.FindWorkspaceObject(seqPath);
                var images = (ImageList)MainFormHarness.Get(Pane, "mWorkspaceImageList");
                int locked = images.Images.IndexOfKey("NI_SequenceEditor\\Workspace\\ni_SCC_Locked.ico");
                Assert.Empty(Click("SC_REFRESH_ALL"));
                Assert.Equal(locked, NodeFor(seqPath).ImageIndex);
                Assert.Contains(MainForm.RString("SEQEDIT_MISC", "SCC_CHECKED_IN"), Assert.Single(Click("SCC_PROPERTIES")));

                Assert.True(SourceControlProvider.CheckOut(seqPath));
                Assert.Equal(locked, NodeFor(seqPath).ImageIndex);
                Assert.Empty(Click("SC_REFRESH_ALL"));
                Assert.True(NationalInstruments.TestStand.SeqEdit.Support.SourceControl.IsObjectCheckedOut(wsObj));
                Assert.Equal(images.Images.IndexOfKey("NI_SequenceEditor\\Workspace\\ni_SCC_Dual_Checked_Out.ico"), NodeFor(seqPath).ImageIndex);
                Assert.Contains(MainForm.RString("SEQEDIT_MISC", "SCC_CHECKED_OUT"), Assert.Single(Click("SCC_PROPERTIES")));

                Assert.Contains(Pane.WorkspaceFile.Path, Assert.Single(Click("SCC_PROVIDER_OPTIONS")));

                Assert.Empty(Click("RUN_SCC"));
                Form provider = Application.OpenForms.Cast<Form>().Single(f => f.Name == "SourceControlProvider");
                try
                {
                    Assert.Contains(seqPath + ": checked out, 1 versions", provider.Controls.OfType<ListBox>().Single().Items.Cast<string>());
                }
                finally
                {
                    provider.Close();
                }

                // Without a connected provider, Run is refused with a message.
                Pane.WorkspaceFile.IsConnectedToSCProvider = false;
                Assert.Contains("No source control provider", Assert.Single(Click("RUN_SCC")));
            }
            finally
            {
                CloseUnderSourceControl(doc);
            }
        }
    }
}
