/*
 * Binds a step-settings panel's controls to an ActiveX module's create option, remote host,
 * host-by-expression flag, file path and use-step-load-options flag, and keeps their enabled and
 * visible state consistent. The constructor fills and localizes the create-option list and
 * attaches each control to its property specifier. RefreshContents pulls current values into the
 * controls and then recomputes their state through UpdateEnabledAndVisible. Committing a create
 * option or toggling the expression check box runs the same recomputation, and the host box's
 * custom button opens a computer browser that writes the chosen name back into the host.
 */
using System.ComponentModel;
using System.Windows.Forms;

using NationalInstruments.TestStand.Interop.UI.Ax;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
    /// <summary>
    /// Summary description for ModuleAdapter2ActiveXCreateOptionsPanel.
    /// </summary>
    public class ActiveXCreateOptionsPanel : StepSettingsPanel, IHelpSupport
    {
        /// <summary>
        /// Tags the custom button added to the host box; the same value finds the button to show or
        /// hide it and filters its click events.
        /// </summary>
        private const int BROWSE_HOST_ID = 1000;
        private TSComboBox mCreateComboBox;
        private TSExprTextBox mHostExprEdit;
        private TSLabel mRemoteHostLabel;
        private TSCheckBox mSpecifyByExprCheckBox;
        private PathControl mPath;
        private TSCheckBox mSpecifyLifetimeCheckBox;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Constructs the Create Options panel for the ModuleAdapter2 ActiveX/.NET panel.
        /// </summary>
        public ActiveXCreateOptionsPanel()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // Setup combo box
            mCreateComboBox.Items.InsertItem(-1,new TSComboBoxItem("CREATE_NEW", NationalInstruments.TestStand.Interop.AdapterAPI.ActiveXModuleCreateOptions.ACTIVEXMODULECREATEOPTIONS_NEW));
            mCreateComboBox.Items.InsertItem(-1,new TSComboBoxItem("ATTACH_TO_ACTIVE", NationalInstruments.TestStand.Interop.AdapterAPI.ActiveXModuleCreateOptions.ACTIVEXMODULECREATEOPTIONS_ACTIVE));
            mCreateComboBox.Items.InsertItem(-1,new TSComboBoxItem("CREATE_FROM_FILE", NationalInstruments.TestStand.Interop.AdapterAPI.ActiveXModuleCreateOptions.ACTIVEXMODULECREATEOPTIONS_FROMFILE));
            // Must follow InitializeComponent, which sets ResourceStringCategory, the category the
            // item keys are translated from.
            mCreateComboBox.Localize(ResourceStringCategory);

            // Hook up controls to properties
            mCreateComboBox.PropertySpecifier = ActiveXModuleCollection.CreateOptionSpecifier;
            mHostExprEdit.PropertySpecifier = ActiveXModuleCollection.RemoteHostSpecifier;
            mHostExprEdit.SetCustomIcon("NI_SequenceEditor\\StepSettings\\ni_hostbrowse.ico", BROWSE_HOST_ID);
            mSpecifyByExprCheckBox.PropertySpecifier = ActiveXModuleCollection.SpecifyHostByExpressionSpecifier;

            mPath.PropertySpecifier = ActiveXModuleCollection.FilePathSpecifier;
            mSpecifyLifetimeCheckBox.PropertySpecifier = ActiveXModuleCollection.UseStepLoadOptionsSpecifier;

            // Persistence
            mPath.HighlightNonDefaultValues = false;
        }

        protected override void RegisterForGotoLocation()
        {
            RegisterControlForGotoLocation(mCreateComboBox);
            RegisterControlForGotoLocation(mHostExprEdit);
            RegisterControlForGotoLocation(mSpecifyByExprCheckBox);
            RegisterControlForGotoLocation(mPath);
            RegisterControlForGotoLocation(mSpecifyLifetimeCheckBox);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reads only two inputs, the expression check box and the selected create option, so it
        /// must run after their values are refreshed or committed.
        /// </summary>
        private void UpdateEnabledAndVisible()
        {
            bool bSpecifyByExpression = mSpecifyByExprCheckBox.Checked;
            NationalInstruments.TestStand.Interop.UI.ExpressionEditButton browseButton =
                mHostExprEdit.Buttons.GetItem(BROWSE_HOST_ID, NationalInstruments.TestStand.Interop.UI.SpecifyExpressionEditButton.eSE_ButtonByID);

            // Make appropriate descs visible for the host text box
            if (bSpecifyByExpression)
            {
                // In expression mode the host box edits a general expression and the browse button
                // is hidden; otherwise it holds plain text and the button is shown.
                browseButton.Visible = false;
                mHostExprEdit.TextType = NationalInstruments.TestStand.Interop.UI.TextTypes.expr_general;
            }
            else
            {
                mHostExprEdit.TextType = NationalInstruments.TestStand.Interop.UI.TextTypes.text;
                browseButton.Visible = true;
            }

            // Make the appropriate boxes active or dimmed
            if (mCreateComboBox.SelectedIndex >= 0)
            {
                // Each item's value is the ActiveXModuleCreateOptions stored with it in the
                // constructor, which is what makes this cast hold.
                NationalInstruments.TestStand.Interop.AdapterAPI.ActiveXModuleCreateOptions currCreateOptions =
                    (NationalInstruments.TestStand.Interop.AdapterAPI.ActiveXModuleCreateOptions)mCreateComboBox.SelectedItemValue;

                // Create-new enables the host but dims the path, create-from-file enables all
                // three, and attach-to-active dims all three.
                mPath.Enabled = currCreateOptions == NationalInstruments.TestStand.Interop.AdapterAPI.ActiveXModuleCreateOptions.ACTIVEXMODULECREATEOPTIONS_FROMFILE;
                mHostExprEdit.Enabled = currCreateOptions != NationalInstruments.TestStand.Interop.AdapterAPI.ActiveXModuleCreateOptions.ACTIVEXMODULECREATEOPTIONS_ACTIVE;
                mSpecifyByExprCheckBox.Enabled = currCreateOptions != NationalInstruments.TestStand.Interop.AdapterAPI.ActiveXModuleCreateOptions.ACTIVEXMODULECREATEOPTIONS_ACTIVE;
            }
            else
            {
                // With no selected item (index -1) all three controls stay enabled.
                mPath.Enabled = true;
                mHostExprEdit.Enabled = true;
                mSpecifyByExprCheckBox.Enabled = true;
            }

            // Enable/disable the specify load options
            bool bExpr = bSpecifyByExpression && mSpecifyByExprCheckBox.Enabled;
            // Dimmed only when an expression host is actually in effect: with attach-to-active and
            // the expression box checked, the check box is dimmed, so bExpr is false and this box
            // stays enabled.
            mSpecifyLifetimeCheckBox.Enabled = !bExpr;
        }

        protected override void RefreshContents(RefreshReasons refreshReason)
        {
            // The as cast gives null when the edit context is not a PropertyObject, leaving the
            // host box without a context.
            mHostExprEdit.Context = SelectedSteps.EditManager.EditContext as NationalInstruments.TestStand.Interop.API.PropertyObject;
            mCreateComboBox.RefreshControlValue();
            mHostExprEdit.RefreshControlValue();
            mSpecifyByExprCheckBox.RefreshControlValue();
            mPath.RefreshControlValue();
            mSpecifyLifetimeCheckBox.RefreshControlValue();
            // Must come after the refreshes, because it reads Checked and SelectedItemValue, which
            // would otherwise still hold stale values.
            UpdateEnabledAndVisible();
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActiveXCreateOptionsPanel));
            this.mCreateComboBox = new NationalInstruments.TestStand.SeqEdit.Support.TSComboBox();
            this.mHostExprEdit = new NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox();
            this.mRemoteHostLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mSpecifyByExprCheckBox = new NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox();
            this.mPath = new NationalInstruments.TestStand.SeqEdit.Support.PathControl();
            this.mSpecifyLifetimeCheckBox = new NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.mCreateComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mHostExprEdit)).BeginInit();
            this.SuspendLayout();
            // 
            // mCreateComboBox
            // 
            this.mCreateComboBox.CommandDescription = "CHANGE_CREATE_OPTION";
            this.mCreateComboBox.HighlightNonDefaultValues = false;
            this.mCreateComboBox.Location = new System.Drawing.Point(8, 8);
            this.mCreateComboBox.Name = "mCreateComboBox";
            this.mCreateComboBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mCreateComboBox.OcxState")));
            this.mCreateComboBox.Size = new System.Drawing.Size(250, 19);
            this.mCreateComboBox.TabIndex = 0;
            this.mCreateComboBox.CommittedValue += new System.EventHandler(this.mCreateComboBox_CommittedValue);
            // 
            // mHostExprEdit
            // 
            this.mHostExprEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.mHostExprEdit.CommandDescription = "EDIT_REMOTE_HOST";
            this.mHostExprEdit.DisplayString = "";
            this.mHostExprEdit.Label = this.mRemoteHostLabel;
            this.mHostExprEdit.Location = new System.Drawing.Point(8, 112);
            this.mHostExprEdit.Name = "mHostExprEdit";
            this.mHostExprEdit.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mHostExprEdit.OcxState")));
            this.mHostExprEdit.Size = new System.Drawing.Size(576, 19);
            this.mHostExprEdit.TabIndex = 3;
            this.mHostExprEdit.ButtonClick += new NationalInstruments.TestStand.Interop.UI.Ax._ExpressionEditEvents_ButtonClickEventHandler(this.mHostExprEdit_ButtonClick);
            // 
            // mRemoteHostLabel
            // 
            this.mRemoteHostLabel.Location = new System.Drawing.Point(8, 96);
            this.mRemoteHostLabel.Name = "mRemoteHostLabel";
            this.mRemoteHostLabel.Size = new System.Drawing.Size(89, 13);
            this.mRemoteHostLabel.TabIndex = 2;
            this.mRemoteHostLabel.Text = "REMOTE_HOST";
            // 
            // mSpecifyByExprCheckBox
            // 
            this.mSpecifyByExprCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.mSpecifyByExprCheckBox.CommandDescription = "CHANGE_SPECIFY_REMOTE_HOST_BY_EXPRESSION";
            this.mSpecifyByExprCheckBox.Location = new System.Drawing.Point(8, 136);
            this.mSpecifyByExprCheckBox.Name = "mSpecifyByExprCheckBox";
            this.mSpecifyByExprCheckBox.Size = new System.Drawing.Size(165, 17);
            this.mSpecifyByExprCheckBox.TabIndex = 4;
            this.mSpecifyByExprCheckBox.Text = "SPECIFY_BY_EXPRESSION";
            this.mSpecifyByExprCheckBox.UseVisualStyleBackColor = true;
            this.mSpecifyByExprCheckBox.CommittedValue += new System.EventHandler(this.mSpecifyByExprCheckBox_CommittedValue);
            // 
            // mPath
            // 
            this.mPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.mPath.BackColor = System.Drawing.Color.Transparent;
            this.mPath.CommandDescription = "EDIT_CREATE_FROM_FILE_PATH";
            this.mPath.Location = new System.Drawing.Point(8, 40);
            this.mPath.MRULookupString = "";
            this.mPath.Name = "mPath";
            this.mPath.ReadOnly = false;
            this.mPath.RelativePath = "";
            this.mPath.Size = new System.Drawing.Size(576, 43);
            this.mPath.TabIndex = 1;
            this.mPath.UseProcessModelMRUList = false;
            // 
            // mSpecifyLifetimeCheckBox
            // 
            this.mSpecifyLifetimeCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.mSpecifyLifetimeCheckBox.CommandDescription = "CHANGE_SPECIFY_OBJECT_LIFETIME";
            this.mSpecifyLifetimeCheckBox.Location = new System.Drawing.Point(8, 160);
            this.mSpecifyLifetimeCheckBox.Name = "mSpecifyLifetimeCheckBox";
            this.mSpecifyLifetimeCheckBox.Size = new System.Drawing.Size(124, 17);
            this.mSpecifyLifetimeCheckBox.TabIndex = 5;
            this.mSpecifyLifetimeCheckBox.Text = "SPECIFY_LIFETIME";
            this.mSpecifyLifetimeCheckBox.UseVisualStyleBackColor = true;
            // 
            // ActiveXCreateOptionsPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mSpecifyLifetimeCheckBox);
            this.Controls.Add(this.mPath);
            this.Controls.Add(this.mSpecifyByExprCheckBox);
            this.Controls.Add(this.mRemoteHostLabel);
            this.Controls.Add(this.mHostExprEdit);
            this.Controls.Add(this.mCreateComboBox);
            this.Name = "ActiveXCreateOptionsPanel";
            this.ResourceStringCategory = "ACTIVEX_CREATE_OPTIONS_PANEL";
            this.Size = new System.Drawing.Size(596, 185);
            ((System.ComponentModel.ISupportInitialize)(this.mCreateComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mHostExprEdit)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private void mHostExprEdit_ButtonClick(object sender, NationalInstruments.TestStand.Interop.UI.Ax._ExpressionEditEvents_ButtonClickEvent e)
        {
            // Reacts only when the clicked button's Kind equals BROWSE_HOST_ID; the current host
            // text seeds the browser and is replaced only when the dialog returns true.
            if (e.btn.Kind == BROWSE_HOST_ID)
            {
                string strHost = mHostExprEdit.Text;
                if (MiscUtil.DisplayBrowserForComputerDialog(this, ref strHost))
                    mHostExprEdit.SetControlValue(strHost);
            }
        }

        private void mCreateComboBox_CommittedValue(object sender, System.EventArgs e)
        {
            UpdateEnabledAndVisible();
        }

        #region IHelpSupport Members

        /// <summary>
        /// The name of the .chm help file associated with this control
        /// </summary>
        public string HelpFilePath
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// The help ID for the help topic for this control
        /// </summary>
        public int HelpID
        {
            get { return 9308; }
        }

        #endregion

        private void mSpecifyByExprCheckBox_CommittedValue(object sender, System.EventArgs e)
        {
            // Toggling expression mode changes the host text type, the browse button and the
            // lifetime box, so the state is recomputed here.
            UpdateEnabledAndVisible();
        }
    }

}
