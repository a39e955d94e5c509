/*
 * Builds sequence files through the engine, saves them in the engine folder and opens them through
 * the form, then drives the open document the way a user would. Steps are selected by row in the
 * document's list, tools are clicked through the form's own toolbar handler, and every action is
 * followed by a message-loop pass so the UI settles before the caller checks it.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using NationalInstruments.TestStand.Interop.API;

namespace SeqEdit.Tests
{
    // Sequence files with steps, written with the engine and opened as the program opens files; selecting steps in the
    // document's sequence view; closing without the save prompt. Used by the step settings and step module tests.
    static class StepDocuments
    {
        public static SequenceFileDocument Open(MainForm form, string fileName, Action<Engine, SequenceFile> fill)
        {
            Engine engine = MainForm.GetTSEngine();
            SequenceFile file = engine.NewSequenceFile();
            // The caller fills the file before it is saved, so the opened document already holds
            // those steps.
            fill(engine, file);
            string path = Path.Combine(MainFormHarness.EngineFolder, fileName);
            file.Save(path);
            SequenceFileDocument doc = form.OpenSequenceFileDoc(path);
            Application.DoEvents();
            return doc;
        }

        public static Step AddStep(Engine engine, Sequence sequence, string adapter, string stepType, string name)
        {
            Step step = engine.NewStep(adapter, stepType);
            step.Name = name;
            // Inserting at the Main group's step count appends; with two steps already there, the
            // new one goes to index 2.
            sequence.InsertStep(step, sequence.GetNumSteps(StepGroups.StepGroup_Main), StepGroups.StepGroup_Main);
            return step;
        }

        public static Step MainStep(SequenceFileDocument doc, int index)
        {
            return doc.SequenceFile.GetSequence(0).GetStep(index, StepGroups.StepGroup_Main);
        }

        public static void Select(SequenceFileDocument doc, params int[] indexes)
        {
            // The list also shows rows of other groups, so each Main index is mapped to its row;
            // rows already selected stay selected.
            var list = (ListView)doc.StepsList.Controls[0];
            foreach (int i in indexes)
                list.Items[doc.StepsList.StepToItemIndex(StepGroups.StepGroup_Main, i)].Selected = true;
            Application.DoEvents();
        }

        public static void ClickTool(MainForm form, string key)
        {
            // Runs the form's own tool-click handler with that tool, as a click on it would.
            MainFormHarness.Call(form, "toolbarsMgr_ToolClick", form.toolbarsMgr, new ToolClickEventArgs(form.toolbarsMgr.Tools[key], null));
            Application.DoEvents();
        }

        public static void Close(MainForm form, SequenceFileDocument doc)
        {
            // The flag is reset after closing so later closes prompt as usual.
            MainFormHarness.Set(form, "mCloseWithoutPromptingToSave", true);
            doc.Close();
            MainFormHarness.Set(form, "mCloseWithoutPromptingToSave", false);
            Application.DoEvents();
        }

        // Acts on the first open form that matches once it shows (a modal dialog); dispose to stop waiting.
        public static Timer WhenShown(Func<Form, bool> match, Action<Form> act)
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form form = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Cast<Form>(Application.OpenForms), match);
                if (form == null)
                    return;
                // Stopping first makes the action run once, though the dialog stays open while it
                // runs.
                timer.Stop();
                act(form);
            };
            timer.Start();
            return timer;
        }
    }
}
