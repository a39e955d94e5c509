/*
 * A WinForms control for editing the model path of a sequence-call step. It offers three editors
 * stacked at one spot: a file path picker, an expression box, or a read-only message panel.
 * Initialize must run first with the owning settings panel. It sets up the file dialog, moves the
 * editors to a shared location and binds each editor to its property. RefreshContents then reads
 * that panel's state to set the enabled state, choose the single visible editor, size the control
 * to it and reload the editors' values.
 */
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.SeqEdit.Support;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SeqEdit
{
    public class SeqCallModelControl : System.Windows.Forms.UserControl
    {
	    /// <summary>
	    /// Stays null until Initialize runs; RefreshContents dereferences it without a check.
	    /// </summary>
	    private StepSequenceModuleSettingsCtrl mSettingsPanel;
        /// <summary>
        /// Editor picked by the last RefreshContents; its height decides this control's height.
        /// </summary>
        private System.Windows.Forms.Control mVisibleControl;
		private TSLabel mPathExprLabel;
		private System.Windows.Forms.Panel mMessageFilePanel;
		private TSTextBox mMessageFileAbsPathTextBox;
		private TSTextBoxContainer mMessageFileAbsPathTextBoxContainer;
		private TSTextBox mMessageFileTextBox;
		private TSTextBoxContainer mMessageFileTextBoxContainer;
		private TSLabel mPathLabel;
		private TSExprTextBox mExprTextBox;
		private PathControl mPathControl;
		private System.ComponentModel.Container components;

		public SeqCallModelControl() : base()
		{
			InitializeComponent();
		}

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
			System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(SeqCallModelControl));
			this.mPathExprLabel = new TSLabel();
			this.mMessageFilePanel = new System.Windows.Forms.Panel();
			this.mMessageFileAbsPathTextBox = new TSTextBox();
			this.mMessageFileAbsPathTextBoxContainer = new TSTextBoxContainer();
			this.mMessageFileTextBox = new TSTextBox();
			this.mMessageFileTextBoxContainer = new TSTextBoxContainer();
			this.mPathLabel = new TSLabel();
			this.mExprTextBox = new TSExprTextBox();
			this.mPathControl = new PathControl();
			this.mMessageFilePanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.mExprTextBox)).BeginInit();
			this.SuspendLayout();
			// 
			// mPathExprLabel
			// 
			this.mPathExprLabel.Location = new System.Drawing.Point(4, 60);
			this.mPathExprLabel.Name = "mPathExprLabel";
			this.mPathExprLabel.Size = new System.Drawing.Size(145, 13);
			this.mPathExprLabel.TabIndex = 9;
			this.mPathExprLabel.Text = "MODEL_PATHREFERENCE";
			// 
			// mMessageFilePanel
			// 
			this.mMessageFilePanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
																				   | System.Windows.Forms.AnchorStyles.Right)));
			this.mMessageFilePanel.Controls.Add(this.mMessageFileAbsPathTextBoxContainer);
			this.mMessageFilePanel.Controls.Add(this.mMessageFileTextBoxContainer);
			this.mMessageFilePanel.Location = new System.Drawing.Point(140, 88);
			this.mMessageFilePanel.Name = "mMessageFilePanel";
			this.mMessageFilePanel.Size = new System.Drawing.Size(364, 43);
			this.mMessageFilePanel.TabIndex = 7;
			// 
			// mMessageFileAbsPathTextBox
			// 
			this.mMessageFileAbsPathTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
																							| System.Windows.Forms.AnchorStyles.Right)));
			this.mMessageFileAbsPathTextBox.Location = new System.Drawing.Point(0, 21);
			this.mMessageFileAbsPathTextBox.MaxLength = 0;
			this.mMessageFileAbsPathTextBox.Name = "mMessageFileAbsPathTextBox";
			this.mMessageFileAbsPathTextBox.ReadOnly = true;
			this.mMessageFileAbsPathTextBox.Size = new System.Drawing.Size(364, 20);
			this.mMessageFileAbsPathTextBox.TabIndex = 1;
			// 
			// mMessageFileAbsPathTextBoxContainer
			// 
			this.mMessageFileAbsPathTextBoxContainer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
																									| System.Windows.Forms.AnchorStyles.Right)));
			this.mMessageFileAbsPathTextBoxContainer.ChildControl = this.mMessageFileAbsPathTextBox;
			this.mMessageFileAbsPathTextBoxContainer.Location = new System.Drawing.Point(0, 21);
			this.mMessageFileAbsPathTextBoxContainer.Name = "mMessageFileAbsPathTextBoxContainer";
			this.mMessageFileAbsPathTextBoxContainer.Size = new System.Drawing.Size(364, 20);
			this.mMessageFileAbsPathTextBoxContainer.TabIndex = 1;
			// 
			// mMessageFileTextBox
			// 
			this.mMessageFileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
																					  | System.Windows.Forms.AnchorStyles.Right)));
			this.mMessageFileTextBox.DisplayString = "";
			this.mMessageFileTextBox.Location = new System.Drawing.Point(0, 0);
			this.mMessageFileTextBox.MaxLength = 0;
			this.mMessageFileTextBox.Name = "mMessageFileTextBox";
			this.mMessageFileTextBox.ReadOnly = true;
			this.mMessageFileTextBox.Size = new System.Drawing.Size(364, 20);
			this.mMessageFileTextBox.TabIndex = 0;
			this.mMessageFileTextBox.Text = "USING_CLIENT_FILE_MODEL";
			// 
			// mMessageFileTextBoxContainer
			// 
			this.mMessageFileTextBoxContainer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
																							  | System.Windows.Forms.AnchorStyles.Right)));
			this.mMessageFileTextBoxContainer.ChildControl = this.mMessageFileTextBox;
			this.mMessageFileTextBoxContainer.Location = new System.Drawing.Point(0, 0);
			this.mMessageFileTextBoxContainer.Name = "mMessageFileTextBoxContainer";
			this.mMessageFileTextBoxContainer.Size = new System.Drawing.Size(364, 20);
			this.mMessageFileTextBoxContainer.TabIndex = 0;
			// 
			// mPathLabel
			// 
			this.mPathLabel.Location = new System.Drawing.Point(4, 7);
			this.mPathLabel.Name = "mPathLabel";
			this.mPathLabel.Size = new System.Drawing.Size(111, 13);
			this.mPathLabel.TabIndex = 8;
			this.mPathLabel.Text = "MODEL_PATHNAME";
			// 
			// mExprTextBox
			// 
			this.mExprTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
																				| System.Windows.Forms.AnchorStyles.Right)));
			this.mExprTextBox.DisplayString = "";
			this.mExprTextBox.CommandDescription = "CHANGE_MODEL_FILE";
			this.mExprTextBox.Location = new System.Drawing.Point(140, 56);
			this.mExprTextBox.Name = "mExprTextBox";
			this.mExprTextBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mExprTextBox.OcxState")));
			this.mExprTextBox.Size = new System.Drawing.Size(364, 19);
			this.mExprTextBox.TabIndex = 6;
			// 
			// mPathControl
			// 
			this.mPathControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
																				| System.Windows.Forms.AnchorStyles.Right)));
			this.mPathControl.BackColor = System.Drawing.Color.Transparent;
			this.mPathControl.CommandDescription = "CHANGE_MODEL_FILE";
			this.mPathControl.HighlightNonDefaultValues = false;
			this.mPathControl.Location = new System.Drawing.Point(140, 5);
			this.mPathControl.MRULookupString = "";
			this.mPathControl.Name = "mPathControl";
			this.mPathControl.ReadOnly = false;
			this.mPathControl.RelativePath = "";
			this.mPathControl.Size = new System.Drawing.Size(364, 43);
			this.mPathControl.TabIndex = 5;
			this.mPathControl.UseProcessModelMRUList = false;
			// 
			// SeqCallModelControl
			// 
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.mPathExprLabel);
			this.Controls.Add(this.mMessageFilePanel);
			this.Controls.Add(this.mPathLabel);
			this.Controls.Add(this.mExprTextBox);
			this.Controls.Add(this.mPathControl);
			this.DoubleBuffered = true;
			this.Name = "SeqCallModelControl";
			this.Size = new System.Drawing.Size(508, 136);
			this.mMessageFilePanel.ResumeLayout(false);
			this.mMessageFilePanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.mExprTextBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		
		[Browsable(false)]
		public PathControl PathControl
		{
			get
			{
				return mPathControl;
			}
		}
		
		[Browsable(false)]
		public TSExprTextBox ExprTextBox
		{
			get
			{
				return mExprTextBox;
			}
		}

		/// <summary>
		/// Only the path and expression editors are toggled; the message panel keeps its state.
		/// </summary>
		public void EnableControls(bool enabled)
		{
			PathControl.Enabled = enabled;
			ExprTextBox.Enabled = enabled;
		}
		
		internal void Initialize(StepSequenceModuleSettingsCtrl panel)
		{
			mSettingsPanel = panel;

			// Two filter entries with translated labels: sequence files (*.seq) and all files
			// (*.*).
			string filterStr = mSettingsPanel.Translator.Translate("SEQUENCE_FILES", "COMMON_DLG") + " (*.seq)|*.seq|" + mSettingsPanel.Translator.Translate("ALL_FILES", "COMMON_DLG") + " (*.*)|*.*||";
			this.PathControl.BrowseButtonToolTip = mSettingsPanel.Translator.Translate("BROWSE_BUTTON_TOOLTIP");
			this.PathControl.FileDialogOptions.Title = mSettingsPanel.Translator.Translate("SELECT_FILE_DLG_TITLE", "SEQUENCING ADAPTER");
			this.PathControl.FileDialogOptions.DefaultExt = "seq";
			this.PathControl.FileDialogOptions.Filter = filterStr;
			this.PathControl.FileDialogOptions.FileMustExist = true;
			this.PathControl.AddWorkspaceFiles = false;

			this.mExprTextBox.ErrorCheck = ErrorCheck.ErrorCheckNow;
			this.mExprTextBox.RequiredTypes = 28;

			// Set locations.
			mExprTextBox.Location = mPathControl.Location;
			// All three editors share the path control's origin; RefreshContents shows only one,
			// so they never overlap on screen.
			mMessageFilePanel.Location = mPathControl.Location;
			mPathExprLabel.Location = mPathLabel.Location;

			// Set height.
			this.Height = this.mPathControl.Height + 5;
            mPathControl.PropertySpecifier = SequenceCallModuleCollection.NewExecutionModelPathSpecifier;
            mExprTextBox.PropertySpecifier = SequenceCallModuleCollection.NewExecutionModelPathExprSpecifier;
		}

        
        /// <summary>
        /// While the background worker runs, UsesModel is not consulted; the control is enabled if
        /// either the client-model or the specific-model flag is set. When disabled, the height
        /// collapses to 0 and it returns before touching the edit context.
        /// </summary>
        public void RefreshContents()
        {
	        // Update the enabled state
	        if (!mSettingsPanel.BackgroundWorkerIsRunning)
		        this.Enabled = mSettingsPanel.UsesModel;
	        else
				this.Enabled = mSettingsPanel.UsesClientModel || mSettingsPanel.UsesSpecificModel;

	        if (!this.Enabled)
	        {
				this.Height = 0;
		        return;
	        }

	        SequenceFile seqFile = mSettingsPanel.SelectedSteps.EditManager.EditContext.SequenceFile;
	        this.mPathControl.CurrentSequenceFile = seqFile;
	        this.mExprTextBox.Context = mSettingsPanel.SelectedSteps.EditManager.EditContext as PropertyObject;

	        // Determine which control to make visible
			if (mSettingsPanel.UsesClientModel)
	        {
		        mVisibleControl = this.mMessageFilePanel;
		        mMessageFileTextBox.Text = mSettingsPanel.Translator.Translate("USING_CLIENT_FILE_MODEL");
		        string modelPath = "";
		        // The model file is looked up only when no background work is running; otherwise,
		        // or if the lookup returns null, the absolute path box is blanked.
		        if (!mSettingsPanel.BackgroundWorkerIsRunning)
		        {
			        SequenceFile modelseqFile = mSettingsPanel.GetModelSequenceFile();
			        if (modelseqFile != null)
				        modelPath = modelseqFile.Path;
		        }
				mMessageFileAbsPathTextBox.Text = modelPath;
	        }
			else if (mSettingsPanel.UsesSpecificModel)
	        {
		        // The two expression flags are checked separately; when neither holds, the third
		        // branch shows the multiple-values message.
		        if (mSettingsPanel.IsSpecifiedByExpression)
		        {
			        mVisibleControl = mExprTextBox;
		        }
		        else if (mSettingsPanel.IsNotSpecifiedByExpression)
		        {
			        mVisibleControl = mPathControl;
		        }
		        else
		        {
			        mVisibleControl = mMessageFilePanel;
			        mMessageFileTextBox.Text = mSettingsPanel.Translator.Translate("MULTIPLE_VALUES");
					mMessageFileAbsPathTextBox.Text = "";
				}
	        }
			else
	        {
		        mVisibleControl = mMessageFilePanel;
		        mMessageFileTextBox.Text = mSettingsPanel.Translator.Translate("MULTIPLE_VALUES");
				mMessageFileAbsPathTextBox.Text = "";
			}
			// For example, the 43-pixel path control gives 48, and the 19-pixel expression box
			// gives 24.
			this.Height = mVisibleControl.Height + 5;

	        // Set visiblity
	        this.mPathControl.Visible = (mVisibleControl == mPathControl);
	        this.mExprTextBox.Visible = (mVisibleControl == mExprTextBox);
	        this.mMessageFilePanel.Visible = (mVisibleControl == mMessageFilePanel);

			// The label follows the expression flag, not the visible editor, so in the
			// multiple-values cases the path label shows.
			this.mPathExprLabel.Visible = mSettingsPanel.IsSpecifiedByExpression;
	        this.mPathLabel.Visible = !(mPathExprLabel.Visible);

	        // Both editors reload their values even when hidden.
	        mPathControl.RefreshControlValue();
	        mExprTextBox.RefreshControlValue();
        }
    }
}
