/*
 * Settings panel that edits a step's pre, post and status expressions in three expression editors,
 * stacked in a one-column table with a label above each. InitializeComponent builds the layout.
 * Initialize binds each editor to its label and step property specifier. RefreshContents reloads
 * the values and sets the shared edit context.
 */
using System.ComponentModel;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI.Ax;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
	internal class StepPropExprSettingsCtrl : StepPropBaseSettingsCtrl, IHelpSupport
	{
		private TSExprTextBox mPreExprTextBox;

		private TSLabel mPostExprLabel;

		private TSExprTextBox mPostExprTextBox;

		private TSLabel mStatusExprLabel;

		private TSExprTextBox mStatusExprTextBox;

		private TSTableLayoutPanel mTableLayoutPanel;

		private TSLabel mPreExprLabel;

		private IContainer components;

		public StepPropExprSettingsCtrl()
		{
			SuspendLayout();
			InitializeComponent();
			UpdateAutoScaleMode(new System.Drawing.SizeF(6f, 13f), AutoScaleMode.Font);
			ResumeLayout(performLayout: false);
			
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Label rows are a fixed 16 pixels, and the editor rows split the remaining height
		/// 33.33/33.33/33.34 percent, so the three editors grow evenly on resize.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StepPropExprSettingsCtrl));
			mPreExprTextBox = new NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox();
			mPostExprLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
			mPostExprTextBox = new NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox();
			mStatusExprLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
			mStatusExprTextBox = new NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox();
			mTableLayoutPanel = new NationalInstruments.TestStand.SeqEdit.Support.TSTableLayoutPanel();
			mPreExprLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
			((System.ComponentModel.ISupportInitialize)(mPreExprTextBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(mPostExprTextBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(mStatusExprTextBox)).BeginInit();
			mTableLayoutPanel.SuspendLayout();
			SuspendLayout();
			// 
			// mPreExprTextBox
			// 
			mPreExprTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			mPreExprTextBox.CommandDescription = "CHANGE_PRE_EXPR";
			mPreExprTextBox.Location = new System.Drawing.Point(6, 19);
			mPreExprTextBox.Margin = new System.Windows.Forms.Padding(6, 3, 6, 3);
			mPreExprTextBox.Name = "mPreExprTextBox";
			mPreExprTextBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mPreExprTextBox.OcxState")));
			mPreExprTextBox.Size = new System.Drawing.Size(588, 54);
			mPreExprTextBox.TabIndex = 0;
			// 
			// mPostExprLabel
			// 
			mPostExprLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			mPostExprLabel.Location = new System.Drawing.Point(3, 79);
			mPostExprLabel.Name = "mPostExprLabel";
			mPostExprLabel.Size = new System.Drawing.Size(71, 13);
			mPostExprLabel.TabIndex = 3;
			mPostExprLabel.Text = "POST_EXPR";
			// 
			// mPostExprTextBox
			// 
			mPostExprTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			mPostExprTextBox.CommandDescription = "CHANGE_POST_EXPR";
			mPostExprTextBox.Label = ((System.Windows.Forms.Control)mPostExprLabel);
			mPostExprTextBox.Location = new System.Drawing.Point(6, 95);
			mPostExprTextBox.Margin = new System.Windows.Forms.Padding(6, 3, 6, 3);
			mPostExprTextBox.Name = "mPostExprTextBox";
			mPostExprTextBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mPostExprTextBox.OcxState")));
			mPostExprTextBox.Size = new System.Drawing.Size(588, 54);
			mPostExprTextBox.TabIndex = 2;
			// 
			// mStatusExprLabel
			// 
			mStatusExprLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			mStatusExprLabel.Location = new System.Drawing.Point(3, 155);
			mStatusExprLabel.Name = "mStatusExprLabel";
			mStatusExprLabel.Size = new System.Drawing.Size(85, 13);
			mStatusExprLabel.TabIndex = 5;
			mStatusExprLabel.Text = "STATUS_EXPR";
			// 
			// mStatusExprTextBox
			// 
			mStatusExprTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			mStatusExprTextBox.CommandDescription = "CHANGE_STATUS_EXPR";
			mStatusExprTextBox.Label = ((System.Windows.Forms.Control)mStatusExprLabel);
			mStatusExprTextBox.Location = new System.Drawing.Point(6, 171);
			mStatusExprTextBox.Margin = new System.Windows.Forms.Padding(6, 3, 6, 3);
			mStatusExprTextBox.Name = "mStatusExprTextBox";
			mStatusExprTextBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mStatusExprTextBox.OcxState")));
			mStatusExprTextBox.Size = new System.Drawing.Size(588, 56);
			mStatusExprTextBox.TabIndex = 4;
			// 
			// mTableLayoutPanel
			// 
			mTableLayoutPanel.ColumnCount = 1;
			mTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			mTableLayoutPanel.Controls.Add(mPreExprLabel, 0, 0);
			mTableLayoutPanel.Controls.Add(mPostExprLabel, 0, 2);
			mTableLayoutPanel.Controls.Add(mPreExprTextBox, 0, 1);
			mTableLayoutPanel.Controls.Add(mStatusExprLabel, 0, 4);
			mTableLayoutPanel.Controls.Add(mPostExprTextBox, 0, 3);
			mTableLayoutPanel.Controls.Add(mStatusExprTextBox, 0, 5);
			mTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			mTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			mTableLayoutPanel.Name = "mTableLayoutPanel";
			mTableLayoutPanel.RowCount = 6;
			mTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
			mTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33F));
			mTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
			mTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33F));
			mTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
			mTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.34F));
			mTableLayoutPanel.Size = new System.Drawing.Size(600, 230);
			mTableLayoutPanel.TabIndex = 6;
			// 
			// mPreExprLabel
			// 
			mPreExprLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			mPreExprLabel.Location = new System.Drawing.Point(3, 3);
			mPreExprLabel.Name = "mPreExprLabel";
			mPreExprLabel.Size = new System.Drawing.Size(64, 13);
			mPreExprLabel.TabIndex = 6;
			mPreExprLabel.Text = "PRE_EXPR";
			// 
			// StepPropExprSettingsCtrl
			// 
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			AutoScrollMinSize = new System.Drawing.Size(241, 152);
			Controls.Add(mTableLayoutPanel);
			Name = "StepPropExprSettingsCtrl";
			ResourceStringCategory = "STEP_EXPR_SETTINGS";
			((System.ComponentModel.ISupportInitialize)(mPreExprTextBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(mPostExprTextBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(mStatusExprTextBox)).EndInit();
			mTableLayoutPanel.ResumeLayout(false);
			mTableLayoutPanel.PerformLayout();
			ResumeLayout(performLayout: false);

		}

		protected override void Initialize()
		{

			base.Initialize();
			mPreExprTextBox.Label = mPreExprLabel;
			mPostExprTextBox.Label = mPostExprLabel;
			mStatusExprTextBox.Label = mStatusExprLabel;
			mPreExprTextBox.PropertySpecifier = StepCollection.PreExpressionSpecifier;
			mPostExprTextBox.PropertySpecifier = StepCollection.PostExpressionSpecifier;
			mStatusExprTextBox.PropertySpecifier = StepCollection.StatusExpressionSpecifier;
			// Only the status editor gets a RequiredTypes value here; the pre and post editors
			// keep their defaults.
			mStatusExprTextBox.RequiredTypes = 4;
		}

		protected override void RegisterForGotoLocation()
		{

			RegisterControlForGotoLocation(mPreExprTextBox);
			RegisterControlForGotoLocation(mPostExprTextBox);
			RegisterControlForGotoLocation(mStatusExprTextBox);
		}

		protected override void RefreshContents(StepSettingsPanel.RefreshReasons refreshReason)
		{

			mPreExprTextBox.RefreshControlValue();
			mPostExprTextBox.RefreshControlValue();
			mStatusExprTextBox.RefreshControlValue();
			// The as-cast yields null when EditContext is not a PropertyObject, and all three
			// editors then receive a null Context.
			PropertyObject propertyObject = SelectedSteps.EditManager.EditContext as PropertyObject;
			mPreExprTextBox.Context = propertyObject;
			mPostExprTextBox.Context = propertyObject;
			mStatusExprTextBox.Context = propertyObject;
		}

		public string HelpFilePath
		{
			get
			{
				return string.Empty;
			}
		}

		public int HelpID
		{
			get
			{
				return 9176;
			}
		}
	}
}
