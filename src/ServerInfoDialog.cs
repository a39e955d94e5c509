/*
 * Modal dialog that lists one ActiveX server's name with its version, path, help file, GUID,
 * library flags and locale id as read-only text, with each label read from the
 * "AUTOMATION_ADAPTER" resource strings. The constructor builds the whole text once, after
 * InitializeComponent has created the controls. The Help button and the F1 help request both route
 * to DoHelp, which opens the server's help file at its help context.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;

namespace SeqEdit
{
    public class ServerInfoDialog : System.Windows.Forms.Form
    {

        private Engine mEngine;
        private ActiveXServer mServer;
        private System.Windows.Forms.Button mOkButton;
        private System.Windows.Forms.Button mHelpButton;
        private System.Windows.Forms.TextBox mEdit;

        private System.ComponentModel.Container components = null;

        public ServerInfoDialog(Engine engine, ActiveXServer server)
        {
            InitializeComponent();

            mEngine = engine;
            mServer = server;

            // Apply TestStand common dialog settings.
            MiscUtil.Translate(mEngine, "COMMON_DIALOG", this);

            // dialog title
            Text = MiscUtil.RString(mEngine, "AUTOMATION_ADAPTER", "SERVER_INFO_DLG_CAPTION");

            // The resource format marks the server name with %1 and the version with %2.
            string listString = MiscUtil.RString(mEngine, "AUTOMATION_ADAPTER", "SERVER_LIST_ITEM_FMT_STRING");
            listString = listString.Replace("%2", mServer.VersionString);
            listString = listString.Replace("%1", mServer.Name);

            // Hex digits are uppercase and culture-invariant; for example, flags of 10 give "0xA".
            string flagsString = "0x" + mServer.LibraryFlags.ToString("X", System.Globalization.CultureInfo.InvariantCulture);
            string lcidString = "0x" + mServer.LocaleId.ToString("X", System.Globalization.CultureInfo.InvariantCulture);

            // build a string with all actvie server items
            String str;
            // Each entry is a translated label, its value and a CRLF, so the multiline box shows
            // one item per line.
            str = MiscUtil.RString(mEngine, "AUTOMATION_ADAPTER", "SERVER_INFO_DLG_NAME");
            str += listString;
            str += "\r\n";

            str += MiscUtil.RString(mEngine, "AUTOMATION_ADAPTER", "SERVER_INFO_DLG_PATH");
            str += mServer.Path;
            str += "\r\n";

            str += MiscUtil.RString(mEngine, "AUTOMATION_ADAPTER", "SERVER_INFO_DLG_HELP_FILE");
            str += mServer.HelpFilePath;
            str += "\r\n";

            str += MiscUtil.RString(mEngine, "AUTOMATION_ADAPTER", "SERVER_INFO_DLG_GUID");
            str += mServer.Id;
            str += "\r\n";

            str += MiscUtil.RString(mEngine, "AUTOMATION_ADAPTER", "SERVER_INFO_DLG_FLAGS");
            str += flagsString;
            str += "\r\n";

            str += MiscUtil.RString(mEngine, "AUTOMATION_ADAPTER", "SERVER_INFO_DLG_LCID");
            str += lcidString;
            str += "\r\n";

            mEdit.Text = str;

            // Help is enabled only when the server names a help file; an empty path leaves the
            // button disabled.
            mHelpButton.Enabled = mServer.HelpFilePath.Length > 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServerInfoDialog));
            this.mOkButton = new System.Windows.Forms.Button();
            this.mHelpButton = new System.Windows.Forms.Button();
            this.mEdit = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // mOkButton
            // 
            this.mOkButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.mOkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.mOkButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.mOkButton.Location = new System.Drawing.Point(292, 180);
            this.mOkButton.Name = "mOkButton";
            this.mOkButton.Size = new System.Drawing.Size(75, 23);
            this.mOkButton.TabIndex = 0;
            this.mOkButton.Text = "ok";
            // 
            // mHelpButton
            // 
            this.mHelpButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.mHelpButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.mHelpButton.Location = new System.Drawing.Point(8, 180);
            this.mHelpButton.Name = "mHelpButton";
            this.mHelpButton.Size = new System.Drawing.Size(75, 23);
            this.mHelpButton.TabIndex = 1;
            this.mHelpButton.Text = "HELP";
            this.mHelpButton.Click += new System.EventHandler(this.mHelpButton_Click);
            // 
            // mEdit
            // 
            this.mEdit.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            this.mEdit.Location = new System.Drawing.Point(8, 8);
            this.mEdit.Multiline = true;
            this.mEdit.Name = "mEdit";
            this.mEdit.ReadOnly = true;
            this.mEdit.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.mEdit.Size = new System.Drawing.Size(358, 156);
            this.mEdit.TabIndex = 2;
            this.mEdit.WordWrap = false;
            // 
            // ServerInfoDialog
            // 
            this.AcceptButton = this.mOkButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.mOkButton;
            this.ClientSize = new System.Drawing.Size(376, 214);
            this.Controls.Add(this.mEdit);
            this.Controls.Add(this.mHelpButton);
            this.Controls.Add(this.mOkButton);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ServerInfoDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ServerInfoDialog";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.ServerInfoDialog_HelpRequested);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void DoHelp()
        {
            TSHelpManager.DisplayHelpTopic(mEngine, this, mServer.HelpFilePath, mServer.HelpContext);
        }

        private void mHelpButton_Click(object sender, System.EventArgs e)
        {
            DoHelp();
        }

        private void ServerInfoDialog_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
        {
            DoHelp();
            // Marking the request handled stops it from passing on to the form's default help
            // handling.
            hlpevent.Handled = true;
        }
    }
}
