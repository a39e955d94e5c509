/*
 * Edits the precondition expression of the selected steps and shows a read-only text preview of it
 * beside the editor. Initialize binds the expression box to the precondition property and adds a
 * custom icon button that opens the preconditions builder. RefreshContents reloads the box, gives
 * it the current edit context and rebuilds the preview. Committing an edit in the box rebuilds the
 * preview as well. The preview comes from evaluating a Str call on the precondition in the edit
 * context, and any COM error from that evaluation is shown as text instead.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI.Ax;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
	internal class StepPropPrecondSettingsCtrl : StepPropBaseSettingsCtrl, IHelpSupport
	{
		/// <summary>
		/// Button kind given to SetCustomIcon; the ButtonClick handler compares e.btn.Kind against
		/// it to recognize clicks on that icon.
		/// </summary>
		private const int ID_PRECONDITION = 1000;

		private TSLabel mPrecondLabel;
		private TSExprTextBox mPrecondExprTextBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
        private TSTextBox tsTextBox1;
        private TSTextBoxContainer tsTextBox1Container;
        /// <summary>
        /// Holds the expression editor in Panel1 and the preview box in Panel2; Panel2 is the fixed
        /// panel, so resizing changes the editor's width.
        /// </summary>
        private TSSplitContainer tsSplitContainer1;

		public StepPropPrecondSettingsCtrl()
		{
			// This call is required by the Windows.Forms Designer.
            SuspendLayout();
			// Layout stays suspended across InitializeComponent and the rescale, so the controls
			// are laid out once when ResumeLayout runs.
			InitializeComponent();

            // calculate sizes based on this (dialog) font, not font of main form
            UpdateAutoScaleMode(new System.Drawing.SizeF(6, 13), System.Windows.Forms.AutoScaleMode.Font);

            ResumeLayout(false);
		}

		protected override void Dispose(bool disposing)
		{
            // free managed resources
			if (disposing)
			{
				if (components != null) 
					components.Dispose();
			}
            base.Dispose(disposing);
		}

		#region Windows Forms Designer generated code

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StepPropPrecondSettingsCtrl));
            this.mPrecondExprTextBox = new NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox();
            this.mPrecondLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.tsTextBox1 = new NationalInstruments.TestStand.SeqEdit.Support.TSTextBox();
            this.tsTextBox1Container = new NationalInstruments.TestStand.SeqEdit.Support.TSTextBoxContainer();
            this.tsSplitContainer1 = new NationalInstruments.TestStand.SeqEdit.Support.TSSplitContainer();
            ((System.ComponentModel.ISupportInitialize)(this.mPrecondExprTextBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tsSplitContainer1)).BeginInit();
            this.tsSplitContainer1.Panel1.SuspendLayout();
            this.tsSplitContainer1.Panel2.SuspendLayout();
            this.tsSplitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // mPrecondExprTextBox
            // 
            this.mPrecondExprTextBox.CommandDescription = "CHANGE_PRECONDITIONS";
            this.mPrecondExprTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mPrecondExprTextBox.Label = this.mPrecondLabel;
            this.mPrecondExprTextBox.Location = new System.Drawing.Point(0, 0);
            this.mPrecondExprTextBox.Name = "mPrecondExprTextBox";
            this.mPrecondExprTextBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mPrecondExprTextBox.OcxState")));
            this.mPrecondExprTextBox.Size = new System.Drawing.Size(371, 191);
            this.mPrecondExprTextBox.TabIndex = 0;
            this.mPrecondExprTextBox.CommittedValue += new System.EventHandler(this.mPrecondExprTextBox_CommittedValue);
            this.mPrecondExprTextBox.ButtonClick += new NationalInstruments.TestStand.Interop.UI.Ax._ExpressionEditEvents_ButtonClickEventHandler(this.mPrecondExprTextBox_ButtonClick);
            // 
            // mPrecondLabel
            // 
            this.mPrecondLabel.Location = new System.Drawing.Point(8, 8);
            this.mPrecondLabel.Name = "mPrecondLabel";
            this.mPrecondLabel.Size = new System.Drawing.Size(96, 13);
            this.mPrecondLabel.TabIndex = 1;
            this.mPrecondLabel.Text = "PRECONDITIONS";
            // 
            // tsTextBox1
            // 
            this.tsTextBox1.DisplayString = "";
            this.tsTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tsTextBox1.Location = new System.Drawing.Point(0, 0);
            this.tsTextBox1.MaxLength = 0;
            this.tsTextBox1.Multiline = true;
            this.tsTextBox1.Name = "tsTextBox1";
            this.tsTextBox1.ReadOnly = true;
            this.tsTextBox1.Size = new System.Drawing.Size(201, 191);
            this.tsTextBox1.TabIndex = 2;
            this.tsTextBox1.Text = "tsTextBox1";
            // 
            // tsTextBox1Container
            // 
            this.tsTextBox1Container.ChildControl = this.tsTextBox1;
            this.tsTextBox1Container.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tsTextBox1Container.Location = new System.Drawing.Point(0, 0);
            this.tsTextBox1Container.Name = "tsTextBox1Container";
            this.tsTextBox1Container.Size = new System.Drawing.Size(201, 191);
            this.tsTextBox1Container.TabIndex = 2;
            // 
            // tsSplitContainer1
            // 
            this.tsSplitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tsSplitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.tsSplitContainer1.Location = new System.Drawing.Point(11, 24);
            this.tsSplitContainer1.Name = "tsSplitContainer1";
            // 
            // tsSplitContainer1.Panel1
            // 
            this.tsSplitContainer1.Panel1.Controls.Add(this.mPrecondExprTextBox);
            // 
            // tsSplitContainer1.Panel2
            // 
            this.tsSplitContainer1.Panel2.Controls.Add(this.tsTextBox1Container);
            this.tsSplitContainer1.Size = new System.Drawing.Size(576, 191);
            this.tsSplitContainer1.SplitterDistance = 371;
            this.tsSplitContainer1.TabIndex = 3;
            // 
            // StepPropPrecondSettingsCtrl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.AutoScrollMinSize = new System.Drawing.Size(451, 230);
            this.Controls.Add(this.tsSplitContainer1);
            this.Controls.Add(this.mPrecondLabel);
            this.Name = "StepPropPrecondSettingsCtrl";
            this.ResourceStringCategory = "STEP_PRECOND_SETTINGS";
            ((System.ComponentModel.ISupportInitialize)(this.mPrecondExprTextBox)).EndInit();
            this.tsSplitContainer1.Panel1.ResumeLayout(false);
            this.tsSplitContainer1.Panel2.ResumeLayout(false);
            this.tsSplitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tsSplitContainer1)).EndInit();
            this.tsSplitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion

		// override from SelectedStepsPanel.SelectedStepsControl
		protected override void Initialize()
		{
			base.Initialize();

			// the edit icon on the right of the expression edit control
			mPrecondExprTextBox.SetCustomIcon("NI_SequenceEditor\\StepSettings\\ni_ConditionBuilder.ico", ID_PRECONDITION);

			// Define the preconditions property.
			mPrecondExprTextBox.PropertySpecifier = StepCollection.PreconditionSpecifier;
			mPrecondExprTextBox.RequiredTypes = 1;
		}

		// override from StepPropBaseSettingsCtrl
		protected override void RegisterForGotoLocation()
		{
			RegisterControlForGotoLocation(mPrecondExprTextBox);
		}

		private void RefreshPreconditionDescription()
		{
			// This cast only serves as a null check below; the evaluation calls AsPropertyObject
			// on the edit context again.
			PropertyObject objContext = SelectedSteps.EditManager.EditContext as PropertyObject;

			String precondition = SelectedSteps.PreconditionAccessor.Value as String;
			// A missing, non-string or empty precondition, or an edit context that is not a
			// PropertyObject, clears the preview and evaluates nothing.
			if ((precondition != null) && (precondition.Length > 0) && (objContext != null))
			{
				// Get the preconditions as an expression so that variables
				// and/or expressions are not evaluated.
				String precondExpr = MiscUtil.ConvertStringToExpression(precondition);

				// Get the current precondition description.
				String descriptionExpr = "Str(" + precondExpr + ", \"%expr\", 0x7)";
				// Evaluation failures that surface as COMException are written into the preview,
				// so a bad expression does not throw out of a refresh.
				try
				{
					PropertyObject obj = SelectedSteps.EditManager.EditContext.AsPropertyObject().EvaluateEx(descriptionExpr, 0);
					String desc = obj.GetValString("", 0);
					// The multiline text box breaks lines only on CRLF, so bare newlines from the
					// evaluated string are expanded.
					tsTextBox1.Text = desc.Replace("\n", "\r\n");
				}
				catch (System.Runtime.InteropServices.COMException ex)
				{
					// Get the rich error description to display in the text box.
					tsTextBox1.Text = MiscUtil.GetExceptionMessage(Engine, ex);
				}
			}
			else
			{
				tsTextBox1.Text = String.Empty;
			}
		}

		// override from StepPropBaseSettingsCtrl
		protected override void RefreshContents(StepSettingsPanel.RefreshReasons refreshReason)
		{
			// Order matters: the box reloads its own value, then gets its context, and then the
			// preview is rebuilt. The preview reads the precondition through PreconditionAccessor,
			// not from the box.
			mPrecondExprTextBox.RefreshControlValue();

			// Need to set the context for the expression editor so that expression autocompletion works.
			PropertyObject objContext = SelectedSteps.EditManager.EditContext as PropertyObject;
			mPrecondExprTextBox.Context = objContext;

			// and also for preview purposes
			RefreshPreconditionDescription();
		}

		private void mPrecondExprTextBox_ButtonClick(object sender, NationalInstruments.TestStand.Interop.UI.Ax._ExpressionEditEvents_ButtonClickEvent e)
		{
			// Only the custom precondition icon opens the builder; other button kinds are ignored
			// here.
			if (e.btn.Kind == ID_PRECONDITION)
			{
				mPrecondExprTextBox.DisplayPreconditionsBuilderDialog(Translator.Translate("PRECOND_BUILDER_TITLE"));
			}
		}

		/// <summary>
		/// Keeps the preview in step with a newly committed expression without waiting for a full
		/// RefreshContents.
		/// </summary>
		private void mPrecondExprTextBox_CommittedValue(object sender, EventArgs e)
		{
			RefreshPreconditionDescription();
		}

		#region IHelpSupport Members

		/// <summary>
		/// Gets the help file path.
		/// </summary>
		/// <value></value>
		public string HelpFilePath
		{
			get
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Gets the help ID for this control.
		/// </summary>
		/// <value></value>
		public int HelpID
		{
			get
			{
				return 9177;
			}
		}
		#endregion IHelpSupport Members
	}
}
