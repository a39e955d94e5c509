/*
 * Provides the settings panel for choosing the remote host of a sequence call that runs on another
 * computer. The host is entered either as plain text with a computer-browse button or as an
 * expression. Both editors sit at the same spot, and UpdateHostControl shows one of them according
 * to the parent panel's SpecifyHostByExpression. Initialize saves the panel and binds the controls
 * to module property specifiers, and it must run before RefreshContents. When the check box
 * commits, its handler moves the host value into the newly active representation if that one is
 * empty, quoting plain text as a string expression. The browse button writes the chosen computer
 * name straight into the module.
 */
using System;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.Interop.UI;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;

namespace SeqEdit
{
	/// <summary>
	/// Summary description for SeqCallRemoteComputerControl.
	/// </summary>
	public class SeqCallRemoteComputerControl : UserControl
	{
		private StepSequenceModuleSettingsCtrl mSettingsPanel;		
		/// <summary>
		/// Records which of the two host editors is shown; it is only read inside
		/// UpdateHostControl.
		/// </summary>
		private Control								   mVisibleControl;
		private TSLabel mSeqRemoteHostExprLbl;
		private TSLabel mSeqRemoteSettingsDescriptionLbl;
		private TSLabel mSeqRemoteHostLbl;
		private TSExprTextBox mSeqRemoteHostExprEdit;
		private TSCheckBox mSeqSpecifyExpressionForHostChk;
		private TSTextBox mSeqRemoteHostPath;
		/// <summary>
		/// Wraps mSeqRemoteHostPath as its ChildControl, with the same location, size and tab
		/// index.
		/// </summary>
		private TSTextBoxContainer mSeqRemoteHostPathContainer;
		private TSButton mRemoteHostBrowser;
		private System.ComponentModel.IContainer components = null;
        
        #region Properties

		public TSCheckBox SpecifyExpressionForHostChk
		{
			get { return mSeqSpecifyExpressionForHostChk; }
		}
		public TSTextBox RemoteHostPath
		{
			get { return mSeqRemoteHostPath; }
		}
		public TSExprTextBox RemoteHostExprEdit
		{
			get { return mSeqRemoteHostExprEdit; }
		}

		#endregion

		#region  Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public SeqCallRemoteComputerControl()
		{
			InitializeComponent();
		}
		#endregion // Constructor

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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SeqCallRemoteComputerControl));
			this.mSeqRemoteHostExprLbl = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
			this.mSeqRemoteSettingsDescriptionLbl = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
			this.mSeqRemoteHostLbl = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
			this.mSeqRemoteHostExprEdit = new NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox();
			this.mSeqSpecifyExpressionForHostChk = new NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox();
			this.mSeqRemoteHostPath = new NationalInstruments.TestStand.SeqEdit.Support.TSTextBox();
			this.mSeqRemoteHostPathContainer = new NationalInstruments.TestStand.SeqEdit.Support.TSTextBoxContainer();
			this.mRemoteHostBrowser = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
			((System.ComponentModel.ISupportInitialize)(this.mSeqRemoteHostExprEdit)).BeginInit();
			this.SuspendLayout();
			// 
			// mSeqRemoteHostExprLbl
			// 
			this.mSeqRemoteHostExprLbl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mSeqRemoteHostExprLbl.Location = new System.Drawing.Point(104, 32);
			this.mSeqRemoteHostExprLbl.Name = "mSeqRemoteHostExprLbl";
			this.mSeqRemoteHostExprLbl.Size = new System.Drawing.Size(124, 13);
			this.mSeqRemoteHostExprLbl.TabIndex = 2;
			this.mSeqRemoteHostExprLbl.Text = "REMOTE_HOST_EXPR";
			// 
			// mSeqRemoteSettingsDescriptionLbl
			// 
			this.mSeqRemoteSettingsDescriptionLbl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mSeqRemoteSettingsDescriptionLbl.AutoSize = false;
			this.mSeqRemoteSettingsDescriptionLbl.Location = new System.Drawing.Point(8, 104);
			this.mSeqRemoteSettingsDescriptionLbl.Name = "mSeqRemoteSettingsDescriptionLbl";
			this.mSeqRemoteSettingsDescriptionLbl.Size = new System.Drawing.Size(492, 40);
			this.mSeqRemoteSettingsDescriptionLbl.TabIndex = 6;
			this.mSeqRemoteSettingsDescriptionLbl.Text = "REMOTE_SETTINGS_DESCRIPTION";
			// 
			// mSeqRemoteHostLbl
			// 
			this.mSeqRemoteHostLbl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mSeqRemoteHostLbl.Location = new System.Drawing.Point(8, 32);
			this.mSeqRemoteHostLbl.Name = "mSeqRemoteHostLbl";
			this.mSeqRemoteHostLbl.Size = new System.Drawing.Size(89, 13);
			this.mSeqRemoteHostLbl.TabIndex = 1;
			this.mSeqRemoteHostLbl.Text = "REMOTE_HOST";
			// 
			// mSeqRemoteHostExprEdit
			// 
			this.mSeqRemoteHostExprEdit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mSeqRemoteHostExprEdit.CommandDescription = "CHANGE_REMOTE_HOST";
			this.mSeqRemoteHostExprEdit.Location = new System.Drawing.Point(8, 76);
			this.mSeqRemoteHostExprEdit.Name = "mSeqRemoteHostExprEdit";
			this.mSeqRemoteHostExprEdit.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mSeqRemoteHostExprEdit.OcxState")));
			this.mSeqRemoteHostExprEdit.Size = new System.Drawing.Size(492, 19);
			this.mSeqRemoteHostExprEdit.TabIndex = 5;
			// 
			// mSeqSpecifyExpressionForHostChk
			// 
			this.mSeqSpecifyExpressionForHostChk.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mSeqSpecifyExpressionForHostChk.CommandDescription = "CHANGE_SPECIFY_EXPRESSION_FOR_HOST";
			this.mSeqSpecifyExpressionForHostChk.Location = new System.Drawing.Point(8, 8);
			this.mSeqSpecifyExpressionForHostChk.Name = "mSeqSpecifyExpressionForHostChk";
			this.mSeqSpecifyExpressionForHostChk.Size = new System.Drawing.Size(209, 17);
			this.mSeqSpecifyExpressionForHostChk.TabIndex = 0;
			this.mSeqSpecifyExpressionForHostChk.Text = "SPECIFY_EXPRESSION_FOR_HOST";
			this.mSeqSpecifyExpressionForHostChk.UseVisualStyleBackColor = true;
			this.mSeqSpecifyExpressionForHostChk.CommittedValue += new System.EventHandler(this.mSeqSpecifyExpressionForHostChk_CommittedValue);
			// 
			// mSeqRemoteHostPath
			// 
			this.mSeqRemoteHostPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mSeqRemoteHostPath.CommandDescription = "CHANGE_REMOTE_HOST";
			this.mSeqRemoteHostPath.DisplayString = "";
			this.mSeqRemoteHostPath.HighlightNonDefaultValues = false;
			this.mSeqRemoteHostPath.Location = new System.Drawing.Point(8, 52);
			this.mSeqRemoteHostPath.MaxLength = 0;
			this.mSeqRemoteHostPath.Name = "mSeqRemoteHostPath";
			this.mSeqRemoteHostPath.Size = new System.Drawing.Size(464, 20);
			this.mSeqRemoteHostPath.TabIndex = 3;
			// 
			// mSeqRemoteHostPathContainer
			// 
			this.mSeqRemoteHostPathContainer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mSeqRemoteHostPathContainer.Location = new System.Drawing.Point(8, 52);
			this.mSeqRemoteHostPathContainer.Name = "mSeqRemoteHostPathContainer";
			this.mSeqRemoteHostPathContainer.Size = new System.Drawing.Size(464, 20);
			this.mSeqRemoteHostPathContainer.TabIndex = 3;
			this.mSeqRemoteHostPathContainer.ChildControl = this.mSeqRemoteHostPath;
			// 
			// mRemoteHostBrowser
			// 
			this.mRemoteHostBrowser.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mRemoteHostBrowser.CommandDescription = "CHANGE_REMOTE_HOST";
			this.mRemoteHostBrowser.ImageIndex = 0;
			this.mRemoteHostBrowser.Location = new System.Drawing.Point(476, 49);
			this.mRemoteHostBrowser.MaximumSize = new System.Drawing.Size(24, 24);
			this.mRemoteHostBrowser.MinimumSize = new System.Drawing.Size(24, 24);
			this.mRemoteHostBrowser.Name = "mRemoteHostBrowser";
			this.mRemoteHostBrowser.Size = new System.Drawing.Size(24, 24);
			this.mRemoteHostBrowser.TabIndex = 4;
			this.mRemoteHostBrowser.Text = "H";
			this.mRemoteHostBrowser.ToolTipText = "TOOLTIP_REMOTE_HOST";
			this.mRemoteHostBrowser.UseVisualStyleBackColor = true;
			this.mRemoteHostBrowser.Click += new System.EventHandler(this.mRemoteHostBrowser_Click);
			// 
			// SeqCallRemoteComputerControl
			// 
			this.Controls.Add(this.mRemoteHostBrowser);
			this.Controls.Add(this.mSeqRemoteHostPathContainer);
			this.Controls.Add(this.mSeqRemoteHostExprLbl);
			this.Controls.Add(this.mSeqRemoteSettingsDescriptionLbl);
			this.Controls.Add(this.mSeqRemoteHostLbl);
			this.Controls.Add(this.mSeqRemoteHostExprEdit);
			this.Controls.Add(this.mSeqSpecifyExpressionForHostChk);
			this.Name = "SeqCallRemoteComputerControl";
			this.Size = new System.Drawing.Size(508, 152);
			((System.ComponentModel.ISupportInitialize)(this.mSeqRemoteHostExprEdit)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

        #region Internal Methods

        /// <summary>
        /// Re-initialize the panel
        /// </summary>
        /// <param name="panel">The parent settings panel</param> 
        internal void Initialize(StepSequenceModuleSettingsCtrl panel)
        {
            // Save panel pointer
            mSettingsPanel = panel;

            // Clears the designer's "H" text so the button shows only the icon from the image
            // list.
            mRemoteHostBrowser.Text = "";
            mRemoteHostBrowser.Image = TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_hostbrowse.ico"];			
            mSeqRemoteHostExprEdit.AllowEmpty       = false;
            mSeqRemoteHostExprEdit.ErrorCheck       = ErrorCheck.KeepLast; 
            mSeqRemoteHostExprEdit.RequiredTypes    = 4;
            
            // Store the same position of the drop down control in the visible control
            mSeqRemoteHostExprLbl.Location = mSeqRemoteHostLbl.Location;
            // Moves the expression editor and its label onto the text box and the host label, so
            // swapping visibility keeps the layout unchanged.
            mSeqRemoteHostExprEdit.Location = mSeqRemoteHostPath.Location;

            // Initialize properties
			mSeqSpecifyExpressionForHostChk.PropertySpecifier = SequenceCallModuleCollection.SpecifyHostByExpressionSpecifier;
            // The RemoteHostPath property returns the same object as mSeqRemoteHostPath.
            RemoteHostPath.PropertySpecifier = SequenceCallModuleCollection.RemoteHostSpecifier;
			mSeqRemoteHostExprEdit.PropertySpecifier = SequenceCallModuleCollection.RemoteHostExprSpecifier;
        }

        /// <summary>
        /// Refreshes the display based upon settings in the module
        /// </summary>
        public void RefreshContents()
        {
            // Visibility is set before the early return so that the control still hides when
            // remote execution is off.
            this.Visible = mSettingsPanel.UsesRemoteExecution;
            if (!this.mSettingsPanel.UsesRemoteExecution)
            {
                return;
            }
            mSeqRemoteHostExprEdit.Context = ((PropertySource)mSettingsPanel.SelectedSteps).EditManager.EditContext as PropertyObject;

            // Picks the visible editor before the values are reloaded.
            UpdateHostControl();

            // Refresh controls
			mSeqSpecifyExpressionForHostChk.RefreshControlValue();
            RemoteHostPath.RefreshControlValue();
			mSeqRemoteHostExprEdit.RefreshControlValue();
		}
        #endregion // Interal Methods

		#region Private Methods

        /// <summary>
        /// Converts the range string value (dotted string) to an expression string
        /// </summary>
        private static void ConvertToExpression(ref string str)
        {
            // Replace backslashes with backslashes embedded in an exporession
            str = str.Replace("\\", "\\\\");
            // Backslashes are doubled before quotes are escaped; in the reverse order, the
            // backslash added for each quote would be doubled again.
            str = str.Replace("\"", "\\\"");

            // add beginning and ending quotation marks
            str = "\"" + str;
            // For example, a\b"c becomes a\\b"c, then a\\b\"c, and finally "a\\b\"c" with the
            // outer quotes; empty input becomes two quote characters.
            str = str + "\"";
        }

		/// <summary>
		/// Reads SpecifyHostByExpression to decide which way to copy, and copies only when the
		/// newly active property is empty, so an existing value is never overwritten.
		/// </summary>
		private void mSeqSpecifyExpressionForHostChk_CommittedValue(object sender, System.EventArgs e)
		{
            // Get required references
            SequenceCallModuleCollection smc = mSettingsPanel.SelectedSteps.Modules as SequenceCallModuleCollection;

			// Convert value of the new control to the value of the old
            string exprStr;
            string osValue;
            if (mSettingsPanel.SpecifyHostByExpression)
            {   // Expression editor now active - copy value from old control
                // If the expression editor stil contains an empty string, 
                // then convert the control contents to an expression and save it.
                if (smc.RemoteHostExprAccessor.TryGetValue(out exprStr) && exprStr.Length == 0
                      && smc.RemoteHostAccessor.TryGetValue(out osValue))
                {
                    ConvertToExpression(ref osValue);
                    // An empty plain host converts to two quote characters; skipping that case
                    // leaves the expression empty instead of storing an empty string literal.
                    if (osValue != "\"\"")
                    {
                        // The editor is passed as the source control of the change, and its
                        // refresh then displays the new value.
                        smc.RemoteHostExprAccessor.SetValue(osValue, this.mSeqRemoteHostExprEdit);
                        mSeqRemoteHostExprEdit.RefreshControlValue();
                    }
                }
            }
            else 
            {   // Visual control now active - copy value from expression editor control
                // If the visual control still contains an empty string, 
                // then copy the expression value and save it.
                if (smc.RemoteHostAccessor.TryGetValue(out osValue) && osValue.Length == 0
                      && smc.RemoteHostExprAccessor.TryGetValue(out exprStr))
                {
                    // Copies the expression text as it stands, without unquoting, so an expression
                    // such as "host" is stored with its quotes.
                    smc.RemoteHostAccessor.SetValue(exprStr, this.RemoteHostPath);
                    RemoteHostPath.RefreshControlValue();
                } 
            }

            // Now update the control
            UpdateHostControl();
        }

		/// <summary>
		/// Update the visible host control according to what the module settings.
		/// </summary>
		private void UpdateHostControl()
		{
			// Set the visible control
			if (mSettingsPanel.SpecifyHostByExpression)
			{  // Show the editor using the expression editor
				// The shared label switches its translated text to match the editor currently
				// shown.
				mSeqRemoteHostExprLbl.Text = mSettingsPanel.Translator.Translate("REMOTE_HOST_EXPR");
				mVisibleControl = mSeqRemoteHostExprEdit;
			}
			else
			{ // Show the editor using the simple text control
				mSeqRemoteHostExprLbl.Text = mSettingsPanel.Translator.Translate("REMOTE_HOST");
				mVisibleControl = mSeqRemoteHostPath;
			}

			// Update visibility of host controls
			mSeqRemoteHostExprEdit.Visible = (mVisibleControl == mSeqRemoteHostExprEdit);
            mSeqRemoteHostPath.Visible = (mVisibleControl == mSeqRemoteHostPath);
            // The browse button is shown only with the plain text box, because the dialog writes a
            // literal computer name to RemoteHostAccessor.
            mRemoteHostBrowser.Visible = (mVisibleControl == mSeqRemoteHostPath);
        }


		private void mRemoteHostBrowser_Click(object sender, System.EventArgs e)
		{
			// Starts empty, is filled through the ref argument, and is used only when the dialog
			// returns true.
			String	computer  = "";
            if (MiscUtil.DisplayBrowserForComputerDialog(this, ref computer))
			{
                // Get required references
                SequenceCallModuleCollection smc = mSettingsPanel.SelectedSteps.Modules as SequenceCallModuleCollection;

				// Update the module
				smc.RemoteHostAccessor.SetValue(computer, this.mSeqRemoteHostPath);
				// Reloads the text box so it shows the name just written to the module.
				mSeqRemoteHostPath.RefreshControlValue();
			}
		}

		#endregion // Private Methods


	}
}
