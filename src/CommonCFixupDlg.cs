/*
 * Offers pointer and array buttons and reports the choice through the dialog result: the pointer
 * button returns No, the array button returns Yes, and Cancel or Escape returns Cancel. The
 * pointer button is the accept button, so pressing Enter also returns No. The Engine is kept only
 * to show the help topic. Until Initialize runs, the control texts are still the untranslated
 * resource keys.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
    /// <summary>
    /// Summary description for CommonCFixupDlg.
    /// </summary>
    public class CommonCFixupDlg : Form
    {
        private TSButton mPointerButton;
        private TSButton mArrayButton;
        private System.Windows.Forms.Button mCancelButton;
        private TSLabel mExplanationLabel;
        private Button mHelpButton;

        private Engine mEngine;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public CommonCFixupDlg(Engine engine)
        {
            mEngine = engine;
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) 
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.mPointerButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
            this.mExplanationLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mArrayButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
            this.mHelpButton = new System.Windows.Forms.Button();
            this.mCancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // mPointerButton
            //
            this.mPointerButton.DialogResult = System.Windows.Forms.DialogResult.No;
            this.mPointerButton.Location = new System.Drawing.Point(168, 128);
            this.mPointerButton.Name = "mPointerButton";
            this.mPointerButton.Size = new System.Drawing.Size(75, 23);
            this.mPointerButton.TabIndex = 1;
            this.mPointerButton.Text = "POINTER_BUTTON";
            //
            // mExplanationLabel
            //
            this.mExplanationLabel.AutoSize = false;
            this.mExplanationLabel.Location = new System.Drawing.Point(16, 16);
            this.mExplanationLabel.Name = "mExplanationLabel";
            this.mExplanationLabel.Size = new System.Drawing.Size(400, 104);
            this.mExplanationLabel.TabIndex = 0;
            this.mExplanationLabel.Text = "EXPLANATION_TEXT";
            //
            // mArrayButton
            //
            this.mArrayButton.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.mArrayButton.Location = new System.Drawing.Point(248, 128);
            this.mArrayButton.Name = "mArrayButton";
            this.mArrayButton.Size = new System.Drawing.Size(75, 23);
            this.mArrayButton.TabIndex = 2;
            this.mArrayButton.Text = "ARRAY_BUTTON";
            //
            // mHelpButton
            // 
            this.mHelpButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.mHelpButton.Location = new System.Drawing.Point(8, 128);
            this.mHelpButton.Name = "mHelpButton";
            this.mHelpButton.Size = new System.Drawing.Size(75, 23);
            this.mHelpButton.TabIndex = 4;
            this.mHelpButton.Text = "HELP";
            this.mHelpButton.Click += new System.EventHandler(this.mHelpButton_Click);
            //
            // mCancelButton
            //
            this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.mCancelButton.Location = new System.Drawing.Point(328, 128);
            this.mCancelButton.Name = "mCancelButton";
            this.mCancelButton.Size = new System.Drawing.Size(75, 23);
            this.mCancelButton.TabIndex = 3;
            this.mCancelButton.Text = "CANCEL";
            //
            // CommonCFixupDlg
            //
            this.AcceptButton = this.mPointerButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.mCancelButton;
            this.ClientSize = new System.Drawing.Size(408, 158);
            this.Controls.Add(this.mCancelButton);
            this.Controls.Add(this.mHelpButton);
            this.Controls.Add(this.mArrayButton);
            this.Controls.Add(this.mExplanationLabel);
            this.Controls.Add(this.mPointerButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CommonCFixupDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "FIXUP_PARAM_DLG_TITLE";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.CommonCFixupDlg_HelpRequested);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Uses the dialog's own resource category for the title, the label and the two choice
        /// buttons, but the shared COMMON_DIALOG category for Cancel and Help.
        /// </summary>
        public void Initialize(ITranslator translator)
        {
            ITranslator dialogTranslator = new ControlTranslator("COMMONC_PARAM_FIXUP_DIALOG", translator);
            this.Text = dialogTranslator.Translate(this.Text);
            mExplanationLabel.Translate(dialogTranslator);
            mArrayButton.Translate(dialogTranslator);
            mPointerButton.Translate(dialogTranslator);
            mCancelButton.Text = dialogTranslator.Translate("CANCEL", "COMMON_DIALOG");
            mHelpButton.Text = dialogTranslator.Translate("HELP", "COMMON_DIALOG");
        }


        private void mHelpButton_Click(object sender, System.EventArgs e)
        {
            DisplayHelp();
        }

        /// <summary>
        /// F1 and the Help button show the same topic through DisplayHelp.
        /// </summary>
        private void CommonCFixupDlg_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
        {
            DisplayHelp();
        }

        private void DisplayHelp()
        {
            TSHelpManager.DisplayHelpTopic(mEngine, 9315);
        }
    }
}
