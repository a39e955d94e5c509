// The editor's small dialogs: a message box with the editor's default caption, and a wait dialog that closes itself once something is done.
using System;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    public static class TSMessageBox
    {
        /// <summary>
        /// Shows a message box over owner; an empty caption becomes the editor's default caption.
        /// </summary>
        public static DialogResult Show(Engine engine, IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            if (string.IsNullOrEmpty(caption) && engine != null)
            {
                caption = MiscUtil.RString(engine, "SEQEDIT_DIALOGS", "SEQEDIT_DEF_CAPTION");
            }
            return MessageBox.Show(owner, text, caption ?? string.Empty, buttons, icon);
        }
    }

    /// <summary>
    /// Tells the user what the editor waits for, checks the condition a few times a second and
    /// closes with OK once it holds. Cancel stops the wait.
    /// </summary>
    public class CancellableWaitForSomethingDialog : Form
    {
        public delegate bool IsDoneDelegate();

        private const int kPollIntervalMilliseconds = 100;

        private readonly IsDoneDelegate mIsDone;
        private readonly Timer mTimer;
        private readonly Label mMessageLabel;
        private readonly Button mCancelButton;

        public CancellableWaitForSomethingDialog(Engine engine, string caption, string message, IsDoneDelegate isDone)
        {
            mIsDone = isDone;

            Text = caption ?? string.Empty;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(380, 120);

            mMessageLabel = new Label();
            mMessageLabel.Text = message ?? string.Empty;
            mMessageLabel.Location = new Point(12, 12);
            mMessageLabel.Size = new Size(356, 60);

            mCancelButton = new Button();
            mCancelButton.Text = (engine == null) ? "Cancel" : MiscUtil.RString(engine, "COMMON", "CANCEL");
            mCancelButton.DialogResult = DialogResult.Cancel;
            mCancelButton.Location = new Point(293, 84);
            mCancelButton.Size = new Size(75, 24);

            Controls.Add(mMessageLabel);
            Controls.Add(mCancelButton);
            CancelButton = mCancelButton;

            mTimer = new Timer();
            mTimer.Interval = kPollIntervalMilliseconds;
            mTimer.Tick += new EventHandler(OnTimerTick);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (!CloseIfDone())
            {
                mTimer.Start();
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            mTimer.Stop();
            base.OnFormClosed(e);
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            CloseIfDone();
        }

        private bool CloseIfDone()
        {
            if (mIsDone == null || !mIsDone())
            {
                return false;
            }
            mTimer.Stop();
            DialogResult = DialogResult.OK;
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                mTimer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
