/*
 * Checks that the step settings panels apply one edit to both selected steps of a newly opened
 * sequence file, and that Undo takes those edits back one at a time, newest first. The first test
 * creates a machine-wide registry key so that switching can be turned on. Afterwards it deletes
 * that key and any parent keys left empty. The second test runs without the key and expects an
 * error form. Both tests close the document in finally, so the class's later tests do not find it
 * still open.
 */
using System.Windows.Forms;
using Microsoft.Win32;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;
using Xunit;

namespace SeqEdit.Tests
{
    public partial class StepSettingsTests
    {
        // Where the program looks for the switch executive; the test's "installed" one is this key, removed again after.
        const string SwitchExecKey = @"Software\National Instruments\Switch Executive\CurrentVersion";

        // The Switching, Synchronization and Expressions panels (switch executive installed): one edit in each lands on
        // both selected steps (the lock name box opens once the lock is used), and each Undo takes back one edit.
        [Fact]
        public void SwitchingSynchronizationAndExpressionsEditBothStepsWithOneUndoEach()
        {
            // CreateSubKey also creates any missing parents of the path, and writing under
            // LocalMachine needs administrator rights; the returned handle is disposed at once
            // because only the key's existence is needed.
            Registry.LocalMachine.CreateSubKey(SwitchExecKey).Dispose();
            SequenceFileDocument doc = OpenFileWithSteps("Panels.seq", "First", "Second");
            try
            {
                // Selecting indices 0 and 1 makes each panel edit a multiple-selection edit, which
                // is why every property check below runs over both steps.
                StepDocuments.Select(doc, 0, 1);
                Assert.True(((TSCheckBox)MainFormHarness.Get(ShowCategory("Switching", "mSwitchSettingsPanel"), "mEnableSwitchingCheckBox")).SetControlValue(true));
                object sync = ShowCategory("Synchronization", "mSyncSettingsPanel");
                var lockName = (TSExprTextBox)MainFormHarness.Get(sync, "mLockNameExprTextBox");
                // The lock name box must start disabled and become enabled only from the
                // checkbox's change, so both states are asserted around the click.
                Assert.False(lockName.Enabled);
                Assert.True(((TSCheckBox)MainFormHarness.Get(sync, "mUseLockCheckBox")).SetControlValue(true));
                Assert.True(lockName.Enabled);
                var post = (TSExprTextBox)MainFormHarness.Get(ShowCategory("Expressions", "mExprSettingsPanel"), "mPostExprTextBox");
                Assert.True(post.SetControlValue("Locals.Count = 2"));
                // The same step objects are read after each Undo, so the checks show the values
                // changing in place.
                PropertyObject[] steps = { StepDocuments.MainStep(doc, 0).AsPropertyObject(), StepDocuments.MainStep(doc, 1).AsPropertyObject() };
                Assert.All(steps, s =>
                {
                    Assert.True(s.GetValBoolean("TS.SwitchExecEnabled", 0));
                    Assert.True(s.GetValBoolean("TS.UseMutex", 0));
                    Assert.Equal("Locals.Count = 2", s.GetValString("TS.PostExpression", 0));
                });

                // Undo takes back the newest edit first: the post expression goes back to empty
                // while UseMutex stays true, which shows one Undo per edit rather than one for all
                // three.
                StepDocuments.ClickTool(mForm, "CommandKind_Edit_Undo");
                Assert.All(steps, s => Assert.Equal("", s.GetValString("TS.PostExpression", 0)));
                // The panel's text box must be refreshed as well, not only the step data.
                Assert.Equal("", post.Text);
                Assert.All(steps, s => Assert.True(s.GetValBoolean("TS.UseMutex", 0)));
                StepDocuments.ClickTool(mForm, "CommandKind_Edit_Undo");
                Assert.All(steps, s => Assert.False(s.GetValBoolean("TS.UseMutex", 0)));
                Assert.All(steps, s => Assert.True(s.GetValBoolean("TS.SwitchExecEnabled", 0)));
                StepDocuments.ClickTool(mForm, "CommandKind_Edit_Undo");
                Assert.All(steps, s => Assert.False(s.GetValBoolean("TS.SwitchExecEnabled", 0)));
            }
            finally
            {
                // The key, then its parents that it alone filled.
                for (string key = SwitchExecKey; key != "Software"; key = key.Substring(0, key.LastIndexOf('\\')))
                {
                    // The loop walks from the full key toward "Software", cutting at the last
                    // backslash each time. It stops at the first key that is missing or still
                    // holds subkeys or values, so parents that held anything else are kept; the
                    // read-only handle is closed before the delete.
                    using (RegistryKey open = Registry.LocalMachine.OpenSubKey(key))
                        if (open == null || open.SubKeyCount > 0 || open.ValueCount > 0)
                            break;
                    // Passing false means a key that vanished in the meantime is not an error.
                    Registry.LocalMachine.DeleteSubKey(key, false);
                }
                StepDocuments.Close(mForm, doc);
            }
        }

        // Without the switch executive, turning switching on (a harmless mistake) shows its error and leaves it off.
        [Fact]
        public void SwitchingWithoutTheSwitchExecutiveShowsItsErrorAndStaysOff()
        {
            // No registry key is created here, so the test relies on the switch executive being
            // absent from the machine.
            SequenceFileDocument doc = OpenFileWithSteps("NoSwitch.seq", "First", "Second");
            try
            {
                StepDocuments.Select(doc, 0, 1);
                var enable = (TSCheckBox)MainFormHarness.Get(ShowCategory("Switching", "mSwitchSettingsPanel"), "mEnableSwitchingCheckBox");
                bool shown = false;
                // The handler matches the message form by type name, records that it appeared and
                // closes it so the test goes on; disposing the result ends the watch.
                using (StepDocuments.WhenShown(f => f.GetType().Name == "MessageBoxForm", f => { shown = true; f.Close(); }))
                    enable.SetControlValue(true);
                Assert.True(shown);
                Assert.False(enable.Checked);
                // The check passes when a step has no TS.SwitchExecEnabled property at all or has
                // it set to false.
                Assert.All(new[] { 0, 1 }, i => Assert.False(StepDocuments.MainStep(doc, i).AsPropertyObject().Exists("TS.SwitchExecEnabled", 0)
                    && StepDocuments.MainStep(doc, i).AsPropertyObject().GetValBoolean("TS.SwitchExecEnabled", 0)));
            }
            finally
            {
                StepDocuments.Close(mForm, doc);
            }
        }
    }
}
