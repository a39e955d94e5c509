/*
 * Builds small sequence files through the TestStand engine and opens them in the shared main form.
 * It then drives the call graph window by its toolbar tools and checks the graph by reading its
 * views' Go documents and private fields through MainFormHarness. A test writes its files with
 * WriteFiles under its own prefix, opens the caller, gets the graph window from ShowHierarchy and
 * works it with DocTool. It closes both windows in its finally block through Close. Every test in
 * the MainForm collection shares one form and configuration and runs one at a time, so tests close
 * their windows and restore any configuration they change.
 */
using System.Collections.Generic;
using System.Linq;
using Infragistics.Win.UltraWinToolbars;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using Northwoods.Go;
using SeqEdit.SequenceCallGraph;
using Xunit;

namespace SeqEdit.Tests
{
    [Collection("MainForm")]
    public partial class CallGraphTests
    {
        /// <summary>
        /// This form is shared by every test in the collection.
        /// </summary>
        readonly MainForm mForm;

        /// <summary>
        /// xUnit passes in the collection fixture, and its one form is reused instead of a new one
        /// per test.
        /// </summary>
        public CallGraphTests(MainFormFixture fixture)
        {
            mForm = fixture.Form;
        }

        /// <summary>
        /// Builds a sequence call step that calls sequenceName, in file or in the current file when
        /// file is null, and appends it to the main step group.
        /// </summary>
        static Step Call(Sequence sequence, string file, string sequenceName)
        {
            Step step = MainForm.GetTSEngine().NewStep("Sequence Adapter", "SequenceCall");
            step.Name = "Call " + sequenceName;
            var module = (SequenceCallModule)step.Module;
            // A null file means the call uses the current file and leaves the path empty.
            module.UseCurrentFile = file == null;
            module.SequenceFilePath = file ?? "";
            module.SequenceName = sequenceName;
            // Inserting at the current step count appends, so call steps stay in the order they
            // are added.
            sequence.InsertStep(step, sequence.GetNumSteps(StepGroups.StepGroup_Main), StepGroups.StepGroup_Main);
            return step;
        }

        /// <summary>
        /// Appends a new sequence to the file and returns it as looked up by name in the file.
        /// </summary>
        static Sequence AddSequence(SequenceFile file, string name)
        {
            Sequence sequence = MainForm.GetTSEngine().NewSequence();
            sequence.Name = name;
            file.InsertSequence(sequence, file.NumSequences);
            return file.GetSequenceByName(name);
        }

        /// <summary>
        /// All test files go into the engine folder.
        /// </summary>
        static string Path(string name) => System.IO.Path.Combine(MainFormHarness.EngineFolder, name);

        // Writes b.seq (Sub2 calls itself) and a.seq (MainSequence calls Sub1 twice, b.seq's Sub2 and, when asked, a missing file).
        static string WriteFiles(string prefix, bool callMissingFile)
        {
            Engine engine = MainForm.GetTSEngine();
            SequenceFile b = engine.NewSequenceFile();
            Sequence sub2 = AddSequence(b, "Sub2");
            Call(sub2, null, "Sub2");
            b.Save(Path(prefix + "b.seq"));

            SequenceFile a = engine.NewSequenceFile();
            AddSequence(a, "Sub1");
            // A new sequence file already holds MainSequence, so it is fetched here instead of
            // added.
            Sequence main = a.GetSequenceByName("MainSequence");
            // Two identical calls are made so the graph can show them merged into one link counted
            // 2.
            Call(main, null, "Sub1");
            Call(main, null, "Sub1");
            // Sub2 is called through the full path of b.seq, which is saved just above.
            Call(main, Path(prefix + "b.seq"), "Sub2");
            // missing.seq is never written, so this call points at a file that does not exist.
            if (callMissingFile)
                Call(main, Path(prefix + "missing.seq"), "Gone");
            a.Save(Path(prefix + "a.seq"));
            return Path(prefix + "a.seq");
        }

        /// <summary>
        /// Activates the file window, checks that it is the active child, triggers the hierarchy
        /// tool through the form's private click handler and returns the one new visible graph
        /// window. If the toolbar lacks the key, a ButtonTool carrying only that key is made for
        /// the handler.
        /// </summary>
        SequenceCallGraphDocument ShowHierarchy(SequenceFileDocument fileDoc, string key = "DISPLAY_HIERARCHY_VIEW")
        {
            // WaitForDelayedActivation runs first so that a pending activation cannot make another
            // window active after fileDoc.Activate.
            MainFormHarness.WaitForDelayedActivation(mForm);
            fileDoc.Activate();
            System.Windows.Forms.Application.DoEvents();
            // The tool acts on the active window; when another one is active, the windows are named front to back.
            Assert.True(mForm.ActiveMdiChild == fileDoc, "active: " + mForm.ActiveMdiChild + "; windows: " + string.Join(" | ",
                mForm.Controls.OfType<System.Windows.Forms.MdiClient>().Single().Controls.Cast<System.Windows.Forms.Control>().Select(c => c.GetType().Name + " " + c.Text + (c.Visible ? "" : " (hidden)"))));
            // The graph windows already open are snapshotted so that only the window this click
            // opens is returned.
            var before = mForm.MdiChildren.OfType<SequenceCallGraphDocument>().ToList();
            ToolBase tool = mForm.toolbarsMgr.Tools.Exists(key) ? mForm.toolbarsMgr.Tools[key] : new ButtonTool(key);
            MainFormHarness.Call(mForm, "toolbarsMgr_ToolClick", mForm.toolbarsMgr, new ToolClickEventArgs(tool, null));
            System.Windows.Forms.Application.DoEvents();
            // The graph opens in a window of its own (another window may be brought to the front after it).
            return Assert.Single(mForm.MdiChildren.OfType<SequenceCallGraphDocument>().Where(d => d.Visible && !before.Contains(d)));
        }

        /// <summary>
        /// Reads the named private GoView field of the graph window and returns the Go document it
        /// shows.
        /// </summary>
        static GoDocument ViewDocument(SequenceCallGraphDocument graphDoc, string view)
        {
            return ((GoView)MainFormHarness.Get(graphDoc, view)).Document;
        }

        /// <summary>
        /// Either argument may be null; the graph window closes before its file, and DoEvents lets
        /// the close messages run.
        /// </summary>
        void Close(SequenceCallGraphDocument graphDoc, SequenceFileDocument fileDoc)
        {
            graphDoc?.Close();
            fileDoc?.Close();
            System.Windows.Forms.Application.DoEvents();
        }

        // DISPLAY_HIERARCHY_VIEW on a.seq: one node per sequence, the two calls of Sub1 on one link labelled 2, a self-link
        // on Sub2, both files in the legend, MainSequence the only root.
        [Fact]
        public void HierarchyViewShowsNodesCountedLinksSelfLinkLegendAndRoot()
        {
            SequenceFileDocument fileDoc = mForm.OpenSequenceFileDoc(WriteFiles("graph1-", false));
            SequenceCallGraphDocument graphDoc = ShowHierarchy(fileDoc);
            try
            {
                GoDocument graph = ViewDocument(graphDoc, "mGraphGoView");
                List<NormalNode> nodes = graph.OfType<NormalNode>().ToList();
                // Only three nodes appear although there are four call steps, because repeated
                // calls share one node.
                Assert.Equal(new[] { "MainSequence", "Sub1", "Sub2" }, nodes.Select(n => n.SequenceName).OrderBy(n => n));
                List<TSLabeledNormalLink> links = graph.OfType<TSLabeledNormalLink>().ToList();
                // Single proves that the two calls of Sub1 became one link.
                TSLabeledNormalLink toSub1 = links.Single(l => ((NormalNode)l.ToNode).SequenceName == "Sub1");
                Assert.Equal("MainSequence", ((NormalNode)toSub1.FromNode).SequenceName);
                // The link's middle label holds the call count.
                Assert.Equal("2", ((GoText)toSub1.MidLabel).Text);
                // A self-link has the same node at both ends.
                Assert.Contains(links, l => l.FromNode == l.ToNode && ((NormalNode)l.FromNode).SequenceName == "Sub2");

                string[] legendTexts = ViewDocument(graphDoc, "mLegendGoView").OfType<GoText>().Select(t => t.Text).ToArray();
                Assert.Contains("graph1-a.seq", legendTexts);
                Assert.Contains("graph1-b.seq", legendTexts);

                // The root candidates sit in the graph updater's private list; Sub1 and Sub2 are
                // both called, so only MainSequence is left.
                object updater = MainFormHarness.Get(graphDoc, "mSeqCallGraphUpdater");
                var roots = (List<NormalNode>)MainFormHarness.Get(updater, "mPossibleRootNodes");
                Assert.Equal(new[] { "MainSequence" }, roots.Select(n => n.SequenceName));
            }
            finally
            {
                Close(graphDoc, fileDoc);
            }
        }

        // A call to a file that doesn't exist still gives a node, the file-not-found node, linked from its caller.
        [Fact]
        public void CallToAMissingFileGivesAFileNotFoundNode()
        {
            SequenceFileDocument fileDoc = mForm.OpenSequenceFileDoc(WriteFiles("graph2-", true));
            SequenceCallGraphDocument graphDoc = ShowHierarchy(fileDoc);
            try
            {
                GoDocument graph = ViewDocument(graphDoc, "mGraphGoView");
                // Exactly one node stands for the missing file.
                FileNotFoundNode missing = Assert.Single(graph.OfType<FileNotFoundNode>());
                Assert.Contains(graph.OfType<TSLabeledNormalLink>(), l => l.ToNode == missing && ((NormalNode)l.FromNode).SequenceName == "MainSequence");
                // The count of four is the three sequences plus the not-found node, which this
                // assertion counts among the NormalNode objects.
                Assert.Equal(4, graph.OfType<NormalNode>().Count());
            }
            finally
            {
                Close(graphDoc, fileDoc);
            }
        }

        // Clicks the graph window's own tool (a list tool picks the item given).
        static void DocTool(SequenceCallGraphDocument graphDoc, string key, int item = -1)
        {
            // Reads the graph window's private toolbars manager and clicks the tool through the
            // window's own handler.
            var manager = (UltraToolbarsManager)MainFormHarness.Get(graphDoc, "mSequenceCallGraphDocumentToolbarsManager");
            ToolBase tool = manager.Tools[key];
            // For a list tool, the item index is set before the click; -1 leaves nothing picked.
            if (tool is ListTool list)
                list.SelectedItemIndex = item;
            MainFormHarness.Call(graphDoc, "OnToolbarItemClick", tool);
            System.Windows.Forms.Application.DoEvents();
        }

        // Collapse All leaves only the root shown and Expand All brings the callees back; the layout and direction
        // picked in the window are kept in the configuration, so the next hierarchy window starts with them and lays
        // the callees out the other way; Save writes the graph with its legend as a PNG image, in place of the larger file
        // already there (the replacement confirmed), which leaves nothing of it after the image.
        [Fact]
        public void CollapseExpandLayoutAndDirectionKeptInTheConfigurationAndSaveAsPng()
        {
            // The configuration values are saved first so the finally block can put them back for
            // later tests.
            ConfigFile config = MainForm.GetConfigFile();
            GraphLayoutOptions layout = config.SequenceCallGraphLayout;
            GraphDirectionOptions direction = config.SequenceCallGraphDirection;
            SequenceFileDocument fileDoc = mForm.OpenSequenceFileDoc(WriteFiles("graph4-", false));
            // second starts as null so the finally block can tell which graph window is open.
            SequenceCallGraphDocument graphDoc = ShowHierarchy(fileDoc), second = null;
            string png = Path("graph4.png");
            try
            {
                // Lists the names of the visible sequence nodes, sorted, so collapse and expand
                // can be compared by value.
                System.Func<SequenceCallGraphDocument, string[]> shown = d => ViewDocument(d, "mGraphGoView").OfType<NormalNode>().Where(n => n.Visible).Select(n => n.SequenceName).OrderBy(n => n).ToArray();
                DocTool(graphDoc, "SEQCALLGRAPH_COLLAPSE_ALL");
                Assert.Equal(new[] { "MainSequence" }, shown(graphDoc));
                DocTool(graphDoc, "SEQCALLGRAPH_EXPAND_ALL");
                Assert.Equal(new[] { "MainSequence", "Sub1", "Sub2" }, shown(graphDoc));

                // The direction opposite to the configured one is picked so that the change can be
                // seen; any value other than Vertical leads to Vertical.
                GraphDirectionOptions other = direction == GraphDirectionOptions.Vertical ? GraphDirectionOptions.Horizontal : GraphDirectionOptions.Vertical;
                // The list item index passed is the enum's numeric value.
                DocTool(graphDoc, "GRAPH_LAYOUT_LIST", (int)GraphLayoutOptions.TreeLayout);
                DocTool(graphDoc, "GRAPH_DIRECTION_LIST", (int)other);
                // Picking from the lists writes the configuration at once, before any window
                // closes.
                Assert.Equal(GraphLayoutOptions.TreeLayout, config.SequenceCallGraphLayout);
                Assert.Equal(other, config.SequenceCallGraphDirection);

                // graphDoc is cleared so the finally block does not close it a second time.
                Close(graphDoc, null);
                graphDoc = null;
                second = ShowHierarchy(fileDoc);
                Assert.Equal(GraphLayoutOptions.TreeLayout, second.GraphLayoutOptions);
                Assert.Equal(other, second.GraphDirection);
                List<NormalNode> nodes = ViewDocument(second, "mGraphGoView").OfType<NormalNode>().ToList();
                System.Drawing.PointF root = nodes.Single(n => n.SequenceName == "MainSequence").Center, callee = nodes.Single(n => n.SequenceName == "Sub1").Center;
                // With the direction Vertical, a callee is laid out below its caller, with a
                // greater Y; with the direction Horizontal, it is laid out to the right, with a
                // greater X.
                if (other == GraphDirectionOptions.Vertical)
                    Assert.True(callee.Y > root.Y, root + " " + callee);
                else
                    Assert.True(callee.X > root.X, root + " " + callee);

                // A 1 MiB (1 << 20 = 1048576 bytes) zero-filled file is written first. If the save
                // wrote over it without truncating, zeros would follow the image and the tail
                // check below would fail.
                System.IO.File.WriteAllBytes(png, new byte[1 << 20]);
                // SAVE_CURRENT acts on the active window, so the second graph window is brought to
                // the front first.
                second.Activate();
                SaveAs(() => MainFormHarness.Call(mForm, "toolbarsMgr_ToolClick", mForm.toolbarsMgr, new ToolClickEventArgs(mForm.toolbarsMgr.Tools["SAVE_CURRENT"], null)), png);
                byte[] saved = System.IO.File.ReadAllBytes(png);
                // A PNG ends with its IEND chunk: a zero length, the type IEND and that chunk's
                // CRC, AE 42 60 82.
                Assert.Equal(new byte[] { 0, 0, 0, 0, (byte)'I', (byte)'E', (byte)'N', (byte)'D', 0xAE, 0x42, 0x60, 0x82 }, saved.Skip(saved.Length - 12));
                using (var image = System.Drawing.Image.FromFile(png))
                {
                    // The decoder must report PNG as the image's format, and not only read the
                    // bytes.
                    Assert.Equal(System.Drawing.Imaging.ImageFormat.Png.Guid, image.RawFormat.Guid);
                    Assert.True(image.Width > 50 && image.Height > 50, image.Size.ToString());
                }
            }
            finally
            {
                // Mono's file dialog deadlocks making thumbnails of images in its folder: no image stays behind.
                System.IO.File.Delete(png);
                // The saved layout and direction go back into the shared configuration.
                config.SequenceCallGraphLayout = layout;
                config.SequenceCallGraphDirection = direction;
                Close(graphDoc ?? second, fileDoc);
                if (graphDoc != null && second != null)
                    second.Close();
            }
        }

        // Runs the action while a timer gives the save dialog that comes up the path and confirms replacing a file there.
        static void SaveAs(System.Action action, string path)
        {
            // The dialog's controls are reached through private instance fields, found by
            // reflection with these flags.
            const System.Reflection.BindingFlags Private = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            // A Windows Forms timer ticks on the UI thread every 100 ms. It keeps ticking while
            // the save dialog runs its modal loop, and the using block disposes it once the action
            // returns.
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (System.Windows.Forms.Form form in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToList())
                    {
                        if (form.GetType().Name != "DialogForm")
                            continue;
                        // The dialog host's owner field is the FileDialog, whose file name box
                        // gets the path; the button click is queued with BeginInvoke so that it
                        // runs after this tick returns.
                        var dialog = (System.Windows.Forms.FileDialog)form.GetType().GetField("owner", Private).GetValue(form);
                        ((System.Windows.Forms.ComboBox)typeof(System.Windows.Forms.FileDialog).GetField("fileNameComboBox", Private).GetValue(dialog)).Text = path;
                        form.BeginInvoke(new System.Windows.Forms.MethodInvoker(((System.Windows.Forms.Button)typeof(System.Windows.Forms.FileDialog).GetField("openSaveButton", Private).GetValue(dialog)).PerformClick));
                        // Queued after the click, this runs inside the prompt to replace the file, if one comes up.
                        form.BeginInvoke(new System.Windows.Forms.MethodInvoker(() => System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>()
                            .Where(f => f.GetType().Name == "MessageBoxForm").SelectMany(f => f.Controls.OfType<System.Windows.Forms.Button>())
                            .FirstOrDefault(b => b.Text.Replace("&", "") == "OK")?.PerformClick()));
                    }
                };
                // The timer has to start before the action, because the action blocks until the
                // dialog closes.
                timer.Start();
                action();
                // DoEvents runs whatever is still queued after the dialog closes.
                System.Windows.Forms.Application.DoEvents();
            }
        }

        // A file without sequences has nothing to draw: the graph holds only the message that says so.
        [Fact]
        public void FileWithoutSequencesShowsItsMessageInsteadOfNodes()
        {
            // A new file holds one sequence, so removing index 0 leaves none.
            SequenceFile empty = MainForm.GetTSEngine().NewSequenceFile();
            empty.RemoveSequence(0);
            empty.Save(Path("graph3-empty.seq"));
            SequenceFileDocument fileDoc = mForm.OpenSequenceFileDoc(Path("graph3-empty.seq"));
            SequenceCallGraphDocument graphDoc = ShowHierarchy(fileDoc);
            try
            {
                // Single proves the message text is the only object in the graph.
                GoObject only = Assert.Single(ViewDocument(graphDoc, "mGraphGoView"));
                Assert.Equal(MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "SEQUENCE_FILE_HAS_NO_SEQUENCES"), Assert.IsType<GoText>(only).Text);
            }
            finally
            {
                Close(graphDoc, fileDoc);
            }
        }
    }
}
