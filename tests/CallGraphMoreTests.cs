using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using Northwoods.Go;
using SeqEdit.SequenceCallGraph;
using Xunit;

namespace SeqEdit.Tests
{
    public partial class CallGraphTests
    {
        // DISPLAY_HIERARCHY_FOR_SEQUENCE on Sub1 (calling b.seq's Sub2 and a sequence a.seq lacks) graphs Sub1's calls only,
        // with a node for the missing sequence and one for a call by expression; the legend names the link type present, the overview shows the same graph;
        // New Hierarchy From Node on Sub2 opens b.seq and a graph of Sub2 alone with its self-link; with the first graph in
        // its history, closing another file leaves both graphs open.
        [Fact]
        public void HierarchyForSequenceLegendOverviewAndNewHierarchyFromNode()
        {
            WriteFiles("graph5-", false);
            SequenceFile a = MainForm.GetTSEngine().NewSequenceFile();
            Sequence sub1 = AddSequence(a, "Sub1");
            Call(sub1, Path("graph5-b.seq"), "Sub2");
            Call(sub1, null, "NoSuch");
            ((SequenceCallModule)Call(sub1, null, "Locals.Target").Module).SpecifyByExpression = true;
            // Not over WriteFiles' a.seq: the engine opens a file saved under a path from memory, and whether that earlier one
            // is still held there is up to the garbage collector.
            a.Save(Path("graph5-sub1.seq"));
            SequenceFileDocument fileDoc = mForm.OpenSequenceFileDoc(Path("graph5-sub1.seq")), bDoc = null;
            fileDoc.SelectNewActiveSequence(fileDoc.SequenceFile.GetSequenceByName("Sub1"));
            SequenceCallGraphDocument graphDoc = ShowHierarchy(fileDoc, "DISPLAY_HIERARCHY_FOR_SEQUENCE"), fromNode = null;
            try
            {
                GoDocument graph = ViewDocument(graphDoc, "mGraphGoView");
                Assert.Equal(new[] { "Sub1", "Sub2" }, graph.OfType<NormalNode>().Where(n => n.GetType() == typeof(NormalNode)).Select(n => n.SequenceName).OrderBy(n => n));
                Assert.Single(graph.OfType<SequenceNotFoundNode>());
                Assert.Single(graph.OfType<ByExp_NormalNode>());

                string[] legendTexts = ViewDocument(graphDoc, "mLegendGoView").OfType<GoText>().Select(t => t.Text).ToArray();
                Assert.Contains(MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "LINK_NORMAL"), legendTexts);
                Assert.Contains(MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "LINK_BY_EXPRESSION"), legendTexts);
                Assert.DoesNotContain(MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "LINK_NEW_THREAD"), legendTexts);
                Assert.Same(graph, ViewDocument(graphDoc, "mGoOverview"));

                var view = (GoView)MainFormHarness.Get(graphDoc, "mGraphGoView");
                view.Selection.Add(graph.OfType<NormalNode>().Single(n => n.SequenceName == "Sub2"));
                var before = mForm.MdiChildren.OfType<SequenceCallGraphDocument>().ToList();
                DocTool(graphDoc, "NEW_HIERARCHY_FROM_NODE");
                bDoc = mForm.FindSequenceFileForm(Path("graph5-b.seq"));
                Assert.NotNull(bDoc);
                fromNode = Assert.Single(mForm.MdiChildren.OfType<SequenceCallGraphDocument>().Where(d => !before.Contains(d)));
                GoDocument second = ViewDocument(fromNode, "mGraphGoView");
                Assert.Equal(new[] { "Sub2" }, second.OfType<NormalNode>().Select(n => n.SequenceName));
                Assert.Contains(second.OfType<TSLabeledNormalLink>(), l => l.FromNode == l.ToNode);

                SequenceFileDocument other = mForm.OpenSequenceFileDoc(Path("graph5-a.seq"));
                Assert.Empty(MainFormHarness.AnswerDialogs(() => Close(null, other)));
                Assert.True(other.IsDisposed);
                Assert.True(graphDoc.Visible && fromNode.Visible);
            }
            finally
            {
                Close(fromNode, bDoc);
                Close(graphDoc, fileDoc);
            }
        }
    

        static void Pump(System.Func<bool> done)
        {
            System.DateTime end = System.DateTime.Now.AddSeconds(5);
            while (!done() && System.DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        // Closes the message boxes up, noting their texts.
        static void CloseMessageBoxes(List<string> messages)
        {
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.GetType().Name == "MessageBoxForm").ToList())
            {
                messages?.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
                box.Close();
            }
        }

        // Runs the action while a timer hands each modal form to answer and closes message boxes, noting their texts.
        static void WithDialogs(System.Action action, System.Action<Form> answer, List<string> messages = null)
        {
            System.DateTime end = System.DateTime.Now.AddSeconds(10);
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    CloseMessageBoxes(messages);
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal && f.GetType().Name != "MessageBoxForm").ToList())
                    {
                        if (System.DateTime.Now > end)
                            form.Close();
                        else
                            answer(form);
                    }
                };
                timer.Start();
                action();
                Application.DoEvents();
            }
        }

        // Answers the pick-a-call dialog: notes its rows, then picks the row given (-1: real keys type text that names no
        // call, press Return, which picks nothing, and Escape, which cancels).
        static System.Action<Form> PickCall(List<string> rows, int row)
        {
            bool answered = false;
            return form =>
            {
                var dlg = form as SelectSequenceCallStepDlg;
                if (dlg == null || answered)
                    return;
                answered = true;
                var combo = (NationalInstruments.TestStand.SeqEdit.Support.TSComboBox)MainFormHarness.Get(dlg, "mSequenceCallStepNamesCombo");
                rows.AddRange(Enumerable.Range(0, combo.Items.Count).Select(i => combo.Items[i].Text));
                if (row < 0)
                    new System.Threading.Thread(() =>
                    {
                        for (int i = 0; i < 50 && !(bool)dlg.Invoke((System.Func<bool>)(() => combo.ContainsFocus)); i++)
                            System.Threading.Thread.Sleep(100);
                        XDoTool("type Nope");
                        XDoTool("key Return Escape");
                    }).Start();
                else
                    combo.Controls.OfType<ComboBox>().Single().SelectedIndex = row; // as the user picks it
            };
        }

        // GOTO_SEQUENCE_CALL on Sub1 (called twice over one link) lists both calls in the pick-a-call dialog and selects the
        // step picked; a double click on the link offers its calls (typed text picks none, Escape cancels and leaves the
        // selection); a call added to the open file after the graph was drawn shows after SEQCALLGRAPH_REFRESH, and going to
        // it, the only call, needs no dialog.
        [Fact]
        public void GoToSequenceCallFromNodeAndLinkAndRefreshShowsANewCall()
        {
            SequenceFileDocument fileDoc = mForm.OpenSequenceFileDoc(WriteFiles("graph6-", false));
            int changeCount = fileDoc.SequenceFile.ChangeCount;
            SequenceCallGraphDocument graphDoc = ShowHierarchy(fileDoc);
            try
            {
                var view = (GoView)MainFormHarness.Get(graphDoc, "mGraphGoView");
                System.Func<string, NormalNode[]> named = name => view.Document.OfType<NormalNode>().Where(n => n.SequenceName == name).ToArray();
                Sequence main = fileDoc.SequenceFile.GetSequenceByName("MainSequence");
                System.Func<string> selected = () => fileDoc.mSeqFileMgr.SelectedSteps.Count == 1 ? fileDoc.mSeqFileMgr.SelectedSteps[0].UniqueStepId : null;
                string first = main.GetStep(0, StepGroups.StepGroup_Main).UniqueStepId, second = main.GetStep(1, StepGroups.StepGroup_Main).UniqueStepId;

                view.Selection.Add(named("Sub1").Single());
                var rows = new List<string>();
                WithDialogs(() => DocTool(graphDoc, "GOTO_SEQUENCE_CALL"), PickCall(rows, 2));
                Pump(() => selected() == second);
                string prompt = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "SELECT_A_SEQUENCE_CALL");
                Assert.Equal(new[] { prompt, "Call Sub1 (MainSequence)", "Call Sub1 (MainSequence)" }, rows);
                Assert.Equal(second, selected());

                TSLabeledNormalLink link = view.Document.OfType<TSLabeledNormalLink>().Single(l => ((NormalNode)l.ToNode).SequenceName == "Sub1");
                rows.Clear();
                var watch = System.Diagnostics.Stopwatch.StartNew();
                WithDialogs(() => link.OnDoubleClick(new GoInputEventArgs(), view), PickCall(rows, -1));
                Assert.True(watch.Elapsed.TotalSeconds < 8, "Escape left the dialog open");
                Assert.Equal(new[] { prompt, "Call Sub1", "Call Sub1" }, rows);
                Assert.Equal(second, selected());
                WithDialogs(() => link.OnDoubleClick(new GoInputEventArgs(), view), PickCall(rows, 1));
                Pump(() => selected() == first);
                Assert.Equal(first, selected());

                AddSequence(fileDoc.SequenceFile, "Sub3");
                Call(main, null, "Sub3");
                string third = main.GetStep(main.GetNumSteps(StepGroups.StepGroup_Main) - 1, StepGroups.StepGroup_Main).UniqueStepId;
                Assert.Empty(named("Sub3"));
                DocTool(graphDoc, "SEQCALLGRAPH_REFRESH");
                NormalNode sub3 = Assert.Single(named("Sub3"));
                Assert.Contains(view.Document.OfType<TSLabeledNormalLink>(), l => l.ToNode == sub3 && ((NormalNode)l.FromNode).SequenceName == "MainSequence");
                view.Selection.Clear();
                view.Selection.Add(sub3);
                rows.Clear();
                WithDialogs(() => DocTool(graphDoc, "GOTO_SEQUENCE_CALL"), PickCall(rows, 1));
                Pump(() => selected() == third);
                Assert.Empty(rows);
                Assert.Equal(third, selected());
            }
            finally
            {
                fileDoc.SequenceFile.ChangeCount = changeCount;
                Close(graphDoc, fileDoc);
            }
        }

        static void XDoTool(string arguments)
        {
            using (var tool = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("xdotool", arguments) { UseShellExecute = false }))
                tool.WaitForExit();
        }

        // Real mouse input while the main form's loop runs (mixer.seq: MainSequence calls Blend and Stir, Stir calls doser.seq's
        // Dose): the pointer rests on Blend until its tip shows and a double click there goes to Blend (the dialog that brings
        // up is closed after a while); moved from Blend down onto Stir, which Blend's tip covers, a click then only selects
        // Stir; moved from a blank spot straight onto Dose, a double click at once opens doser.seq at Dose. The tip, a window
        // of its own under Mono, must not lie under the pointer, where it would take the presses. First the pointer rests on
        // doser.seq in the legend, whose tip (the view's own) shows the file's path.
        [Fact]
        public void RealDoubleClickOnANodeGoesToItsSequenceWithItsTipShown()
        {
            Engine engine = MainForm.GetTSEngine();
            SequenceFile doser = engine.NewSequenceFile();
            AddSequence(doser, "Dose");
            doser.Save(Path("graph8-doser.seq"));
            SequenceFile mixer = engine.NewSequenceFile();
            AddSequence(mixer, "Blend");
            Call(AddSequence(mixer, "Stir"), Path("graph8-doser.seq"), "Dose");
            Call(mixer.GetSequenceByName("MainSequence"), null, "Blend");
            Call(mixer.GetSequenceByName("MainSequence"), null, "Stir");
            mixer.Save(Path("graph8-mixer.seq"));
            SequenceFileDocument fileDoc = mForm.OpenSequenceFileDoc(Path("graph8-mixer.seq")), doserDoc = null;
            SequenceCallGraphDocument graphDoc = ShowHierarchy(fileDoc);
            var loop = new ApplicationContext();
            bool done = false;
            // Closes each dialog on the second look, as a user does after a while; once the input is done, ends the loop (which
            // only the loop's own level, no dialog's, takes).
            var seen = new List<Form>();
            var closer = new Timer { Interval = 200 };
            closer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal).ToList())
                    if (seen.Contains(form))
                        form.Close();
                    else
                        seen.Add(form);
                if (done)
                    loop.ExitThread();
            };
            int width = mForm.Width;
            try
            {
                mForm.Width = Screen.PrimaryScreen.Bounds.Width; // room for the legend beside the graph's 800 wide pane
                graphDoc.ShowLegendPane();
                var legend = (GoView)MainFormHarness.Get(graphDoc, "mLegendGoView");
                var legendTip = (ToolTip)MainFormHarness.Get(legend, "mToolTip");
                string legendTipShown = null;
                legendTip.Popup += (s, e) => legendTipShown = legendTip.GetToolTip(e.AssociatedControl);
                var doserText = legend.Document.OfType<GoTextWithToolTip>().Single(t => t.Text == "graph8-doser.seq");
                System.Drawing.Point d = legend.PointToScreen(legend.ConvertDocToView(new System.Drawing.PointF(doserText.Bounds.X + 5, doserText.Center.Y)));
                var view = (GoView)MainFormHarness.Get(graphDoc, "mGraphGoView");
                var tip = (NationalInstruments.TestStand.TSUtils.TSToolTip)MainFormHarness.Get(graphDoc, "mObjectToolTip");
                System.Func<string, string> at = name =>
                {
                    System.Drawing.Point p = view.PointToScreen(view.ConvertDocToView(view.Document.OfType<NormalNode>().Single(n => n.SequenceName == name).Center));
                    return "mousemove " + p.X + " " + p.Y;
                };
                System.Drawing.Point b = view.PointToScreen(new System.Drawing.Point(5, view.ClientSize.Height - 5));
                string blank = "mousemove " + b.X + " " + b.Y, blend = at("Blend"), stir = at("Stir"), dose = at("Dose");
                string shownTip = null, onBlend = null, afterClick = null, onDose = null;
                System.Func<System.Func<string>, string> read = f => (string)mForm.Invoke(f);
                System.Func<SequenceFileDocument, string> sequence = d => read(() => d?.mSeqFileMgr.Sequence?.Name);
                System.Action<System.Func<bool>> until = met => { for (int i = 0; i < 50 && !met(); i++) System.Threading.Thread.Sleep(100); };
                var worker = new System.Threading.Thread(() =>
                {
                    try
                    {
                        XDoTool("mousemove " + d.X + " " + d.Y);
                        until(() => read(() => legendTipShown) != null);
                        XDoTool(blank);
                        XDoTool(blend);
                        System.Threading.Thread.Sleep(1000);
                        shownTip = read(() => tip.CurrentText);
                        XDoTool("click --repeat 2 --delay 100 1");
                        until(() => sequence(fileDoc) == "Blend" && read(() => Application.OpenForms.Cast<Form>().Any(f => f.Modal) ? null : "") != null);
                        onBlend = sequence(fileDoc);
                        mForm.Invoke(new MethodInvoker(graphDoc.Activate));
                        System.Func<string> selected = () => read(() => string.Join(",", view.Selection.OfType<NormalNode>().Select(n => n.SequenceName)));
                        XDoTool(blank);
                        until(() => read(() => tip.CurrentText) == null);
                        XDoTool(blend);
                        until(() => read(() => tip.CurrentText ?? "").Contains("Blend"));
                        XDoTool(stir);
                        until(() => !read(() => tip.CurrentText ?? "").Contains("Blend"));
                        XDoTool("click 1");
                        until(() => selected() == "Stir");
                        afterClick = sequence(fileDoc) + " " + selected();
                        mForm.Invoke(new MethodInvoker(graphDoc.Activate));
                        XDoTool(blank);
                        XDoTool(dose);
                        XDoTool("click --repeat 2 --delay 100 1");
                        until(() => sequence(mForm.FindSequenceFileForm(Path("graph8-doser.seq"))) == "Dose");
                        onDose = sequence(mForm.FindSequenceFileForm(Path("graph8-doser.seq")));
                    }
                    finally
                    {
                        done = true;
                    }
                });
                closer.Start();
                worker.Start();
                Application.Run(loop);
                doserDoc = mForm.FindSequenceFileForm(Path("graph8-doser.seq"));
                Assert.Equal(Path("graph8-doser.seq"), legendTipShown);
                Assert.Contains("Blend", shownTip);
                Assert.Equal("Blend", onBlend);
                Assert.Equal("Blend Stir", afterClick);
                Assert.Equal("Dose", onDose);
            }
            finally
            {
                mForm.Width = width;
                closer.Dispose();
                Close(graphDoc, doserDoc);
                Close(null, fileDoc);
            }
        }

        // SPECIFY_SEQUENCE_CALL_EXPRESSIONS on a call by expression naming a sequence the file lacks: the dialog shows that
        // name and refuses it with a message; picking MainSequence replaces the expression node with a link from Sub1 to
        // MainSequence. Saved with the BMP type picked in the save dialog, the graph is a BMP image.
        [Fact]
        public void SequenceCallExpressionDialogReplacesTheNodeAndGraphSavesAsBmp()
        {
            SequenceFile a = MainForm.GetTSEngine().NewSequenceFile();
            ((SequenceCallModule)Call(AddSequence(a, "Sub1"), null, "\"NoSuch\"").Module).SpecifyByExpression = true;
            a.Save(Path("graph7-a.seq"));
            SequenceFileDocument fileDoc = mForm.OpenSequenceFileDoc(Path("graph7-a.seq"));
            int changeCount = fileDoc.SequenceFile.ChangeCount;
            SequenceCallGraphDocument graphDoc = ShowHierarchy(fileDoc);
            string bmp = Path("graph7.bmp");
            try
            {
                var view = (GoView)MainFormHarness.Get(graphDoc, "mGraphGoView");
                view.Selection.Add(Assert.Single(view.Document.OfType<ByExp_NormalNode>()));
                var messages = new List<string>();
                string shownName = null;
                int step = 0;
                bool refused = false;
                WithDialogs(() => DocTool(graphDoc, "SPECIFY_SEQUENCE_CALL_EXPRESSIONS"), form =>
                {
                    var dlg = form as SelectSequenceCallDlg;
                    if (dlg == null || (step == 1 && !refused) || step > 1)
                        return;
                    var combo = (ComboBox)MainFormHarness.Get(dlg, "mSequenceComboBox");
                    if (step++ == 0)
                        shownName = combo.Text;
                    else
                        combo.SelectedIndex = combo.Items.IndexOf("MainSequence");
                    dlg.BeginInvoke(new MethodInvoker(((Button)MainFormHarness.Get(dlg, "mOKButton")).PerformClick));
                    // Queued after the click, this runs inside the refusal's message box (before another class's box closer can).
                    if (step == 1)
                        dlg.BeginInvoke(new MethodInvoker(() => { CloseMessageBoxes(messages); refused = !dlg.OK; }));
                }, messages);
                Pump(() => !view.Document.OfType<ByExp_NormalNode>().Any());
                Assert.Equal("NoSuch", shownName);
                string refusal = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "SEQUENCE_DOES_NOT_EXISTS").Replace("%1", fileDoc.SequenceFile.AsPropertyObjectFile().DisplayName).Replace("%2", "NoSuch");
                Assert.Equal(new[] { refusal }, messages);
                Assert.Empty(view.Document.OfType<ByExp_NormalNode>());
                Assert.Contains(view.Document.OfType<TSLabeledNormalLink>(), l => ((NormalNode)l.FromNode).SequenceName == "Sub1" && ((NormalNode)l.ToNode).SequenceName == "MainSequence");

                const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
                bool answered = false;
                graphDoc.Activate();
                WithDialogs(() => MainFormHarness.Call(mForm, "toolbarsMgr_ToolClick", mForm.toolbarsMgr, new ToolClickEventArgs(mForm.toolbarsMgr.Tools["SAVE_CURRENT"], null)), form =>
                {
                    if (answered || form.GetType().Name != "DialogForm")
                        return;
                    answered = true;
                    var dialog = (FileDialog)form.GetType().GetField("owner", Private).GetValue(form);
                    ((ComboBox)typeof(FileDialog).GetField("fileTypeComboBox", Private).GetValue(dialog)).SelectedIndex = 1;
                    ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Private).GetValue(dialog)).Text = bmp;
                    ((Button)typeof(FileDialog).GetField("openSaveButton", Private).GetValue(dialog)).PerformClick();
                });
                using (var image = System.Drawing.Image.FromFile(bmp))
                {
                    Assert.Equal(System.Drawing.Imaging.ImageFormat.Bmp.Guid, image.RawFormat.Guid);
                    Assert.True(image.Width > 50 && image.Height > 50, image.Size.ToString());
                }
            }
            finally
            {
                // Mono's file dialog deadlocks making thumbnails of images in its folder: no image stays behind.
                System.IO.File.Delete(bmp);
                fileDoc.SequenceFile.ChangeCount = changeCount;
                Close(graphDoc, fileDoc);
            }
        }
    }
}
