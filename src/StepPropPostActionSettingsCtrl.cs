/*
 * Provides a step-settings panel for editing what a step does after it runs: a pass action and a
 * fail action, or a custom condition expression with true and false actions. Initialize binds each
 * control to a StepCollection property specifier. RefreshContents then reads the checkbox and
 * shows either the pass/fail group boxes or the custom true/false ones. DelayedRefreshContents
 * runs afterwards and shows the step-list combo box or the sequence expression box for each
 * visible action, depending on whether that action is "Goto" or "Cback". Toggling the checkbox
 * moves actions and targets between the pass/fail and custom true/false properties, and a nested
 * undo state saves all nine of them.
 */
namespace SeqEdit
{
	using NationalInstruments.TestStand.Interop.API;
	using NationalInstruments.TestStand.SeqEdit.Support;
	using NationalInstruments.TestStand.TSUtils;
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Runtime.CompilerServices;
	using System.Windows.Forms;

	internal class StepPropPostActionSettingsCtrl : StepPropBaseSettingsCtrl, IHelpSupport
	{
		/// <summary>
		/// Compared with the sequence file's protection value in InitializeSequenceExprTextBox;
		/// together with the file's Locked flag, it decides whether hidden sequences may be listed.
		/// </summary>
		private const int HiddenContentsProtectionMode = 2;

		private StepListComboBox mPassGotoTargetComboBox;
		private TSComboBox mPassActionComboBox;
		private IContainer components;
		private TSGroupBox mPassGroupBox;
		private TSGroupBox mFailGroupBox;
		private TSComboBox mFailActionComboBox;
		private TSPanel mPassActionPanel;
		private TSPanel mFailActionPanel;
		private TSCheckBox mCustomConditionCheckBox;
		private TSExprTextBox mCustomExpressionTextBox;
		private TSGroupBox mCustomFalseGroupBox;
		private TSComboBox mCustomFalseActionComboBox;
		private TSGroupBox mCustomTrueGroupBox;
		private TSComboBox mCustomTrueActionComboBox;
		private StepListComboBox mCustomTrueGotoTargetComboBox;
		private StepListComboBox mCustomFalseGotoTargetComboBox;
		private StepListComboBox mFailGotoTargetComboBox;
		private TSExprTextBox mPassGotoSequenceExprTextBox;
		private TSExprTextBox mFailGotoSequenceExprTextBox;
		private TSExprTextBox mCustomTrueGotoSequenceExprTextBox;
		private TSExprTextBox mCustomFalseGotoSequenceExprTextBox;
		private TSTableLayoutPanel mTableLayoutPanel;
		private TSPanel mCustomConditionPanel;
		/// <summary>
		/// Set from the translator in Initialize and shown by each sequence expression box while it
		/// has no value; this literal is only the value before Initialize runs.
		/// </summary>
		private string mSelectSequenceText = "<SELECT A SEQUENCE>";

		/// <summary>
		/// Layout is suspended around InitializeComponent and the font-based auto-scale update, so
		/// the controls are laid out once at the scaled size.
		/// </summary>
		public StepPropPostActionSettingsCtrl()
		{
			base.SuspendLayout();
			this.InitializeComponent();
			base.UpdateAutoScaleMode(new SizeF(6f, 13f), AutoScaleMode.Font);
			base.ResumeLayout(false);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private bool CanGotoFailGotoSequenceTarget(StepCollection selectedSteps)
		{
			return this.CanGotoPostActionGotoTarget(selectedSteps, false, selectedSteps.FailActionAccessor, "Cback");
		}

		private bool CanGotoFailGotoStepTarget(StepCollection selectedSteps)
		{
			return this.CanGotoPostActionGotoTarget(selectedSteps, false, selectedSteps.FailActionAccessor, "Goto");
		}

		private bool CanGotoFalseGotoSequenceTarget(StepCollection selectedSteps)
		{
			return this.CanGotoPostActionGotoTarget(selectedSteps, true, selectedSteps.CustomFalseActionAccessor, "Cback");
		}

		private bool CanGotoFalseGotoStepTarget(StepCollection selectedSteps)
		{
			return this.CanGotoPostActionGotoTarget(selectedSteps, true, selectedSteps.CustomFalseActionAccessor, "Goto");
		}

		private bool CanGotoPassGotoSequenceTarget(StepCollection selectedSteps)
		{
			return this.CanGotoPostActionGotoTarget(selectedSteps, false, selectedSteps.PassActionAccessor, "Cback");
		}

		private bool CanGotoPassGotoStepTarget(StepCollection selectedSteps)
		{
			return this.CanGotoPostActionGotoTarget(selectedSteps, false, selectedSteps.PassActionAccessor, "Goto");
		}

		/// <summary>
		/// Returns true only when the selection's use-custom-condition value equals custom and the
		/// given action accessor's value equals action exactly. Each wrapper above passes its own
		/// branch's accessor, so a goto-location request reaches a control only while that control
		/// can be visible.
		/// </summary>
		private bool CanGotoPostActionGotoTarget(StepCollection selectedSteps, bool custom, IPropertyValueAccessor actionAccessor, string action)
		{
			IPropertyValueAccessor accessor = selectedSteps.GetPropertyAccessor(this.mCustomConditionCheckBox.PropertySpecifier);
			bool outValue;
			accessor.TryGetValue<bool>(out outValue);
			string str = null;
			actionAccessor.TryGetValue<string>(out str);
			return ((outValue == custom) && (str == action));
		}

		private bool CanGotoTrueGotoSequenceTarget(StepCollection selectedSteps)
		{
			return this.CanGotoPostActionGotoTarget(selectedSteps, true, selectedSteps.CustomTrueActionAccessor, "Cback");
		}

		private bool CanGotoTrueGotoStepTarget(StepCollection selectedSteps)
		{
			return this.CanGotoPostActionGotoTarget(selectedSteps, true, selectedSteps.CustomTrueActionAccessor, "Goto");
		}

		/// <summary>
		/// Uses the checkbox state that RefreshContents just read, so this must run after it. It
		/// updates only the two branches whose group boxes are showing. Because both the Unchecked
		/// and the Indeterminate state count as not checked, a mixed selection falls into the
		/// pass/fail branch.
		/// </summary>
		protected override void DelayedRefreshContents(StepSettingsPanel.RefreshReasons refreshReason)
		{
			bool useCustomCondition = this.mCustomConditionCheckBox.CheckState == CheckState.Checked;
			if (useCustomCondition)
			{
				this.UpdateCustomTrueGotoTargetComboBox();
				this.UpdateCustomFalseGotoTargetComboBox();
			}
			else
			{
				this.UpdatePassGotoTargetComboBox();
				this.UpdateFailGotoTargetComboBox();
			}
		}

		/// <summary>
		/// Places each action group's combo box at y=20 and its step-list combo and sequence
		/// expression box together at y=0x30. The pass and custom-true group boxes both fill the
		/// left panel, and the fail and custom-false group boxes both fill the right panel, so
		/// visibility alone decides which control is seen. The table has a fixed 110-pixel first
		/// row for the two action panels and a second row, spanning both columns, for the custom
		/// condition.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(StepPropPostActionSettingsCtrl));
			this.mPassGotoTargetComboBox = new StepListComboBox();
			this.mPassActionComboBox = new TSComboBox();
			this.mPassGroupBox = new TSGroupBox();
			this.mPassGotoSequenceExprTextBox = new TSExprTextBox();
			this.mFailGroupBox = new TSGroupBox();
			this.mFailGotoSequenceExprTextBox = new TSExprTextBox();
			this.mFailActionComboBox = new TSComboBox();
			this.mFailGotoTargetComboBox = new StepListComboBox();
			this.mCustomConditionCheckBox = new TSCheckBox();
			this.mCustomExpressionTextBox = new TSExprTextBox();
			this.mPassActionPanel = new TSPanel();
			this.mCustomTrueGroupBox = new TSGroupBox();
			this.mCustomTrueGotoSequenceExprTextBox = new TSExprTextBox();
			this.mCustomTrueActionComboBox = new TSComboBox();
			this.mCustomTrueGotoTargetComboBox = new StepListComboBox();
			this.mFailActionPanel = new TSPanel();
			this.mCustomFalseGroupBox = new TSGroupBox();
			this.mCustomFalseGotoSequenceExprTextBox = new TSExprTextBox();
			this.mCustomFalseActionComboBox = new TSComboBox();
			this.mCustomFalseGotoTargetComboBox = new StepListComboBox();
			this.mTableLayoutPanel = new TSTableLayoutPanel();
			this.mCustomConditionPanel = new TSPanel();
			this.mPassActionComboBox.BeginInit();
			this.mPassGroupBox.SuspendLayout();
			this.mPassGotoSequenceExprTextBox.BeginInit();
			this.mFailGroupBox.SuspendLayout();
			this.mFailGotoSequenceExprTextBox.BeginInit();
			this.mFailActionComboBox.BeginInit();
			this.mCustomExpressionTextBox.BeginInit();
			this.mPassActionPanel.SuspendLayout();
			this.mCustomTrueGroupBox.SuspendLayout();
			this.mCustomTrueGotoSequenceExprTextBox.BeginInit();
			this.mCustomTrueActionComboBox.BeginInit();
			this.mFailActionPanel.SuspendLayout();
			this.mCustomFalseGroupBox.SuspendLayout();
			this.mCustomFalseGotoSequenceExprTextBox.BeginInit();
			this.mCustomFalseActionComboBox.BeginInit();
			this.mTableLayoutPanel.SuspendLayout();
			this.mCustomConditionPanel.SuspendLayout();
			base.SuspendLayout();
			this.mPassGotoTargetComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.mPassGotoTargetComboBox.BackColor = Color.Transparent;
			this.mPassGotoTargetComboBox.CommandDescription = "CHANGE_PASS_GOTO_TARGET";
			this.mPassGotoTargetComboBox.HighlightNonDefaultValues = false;
			this.mPassGotoTargetComboBox.Label = null;
			this.mPassGotoTargetComboBox.Location = new Point(8, 0x30);
			this.mPassGotoTargetComboBox.Name = "mPassGotoTargetComboBox";
			this.mPassGotoTargetComboBox.ReadOnly = false;
			this.mPassGotoTargetComboBox.Size = new Size(0x10d, 0x30);
			this.mPassGotoTargetComboBox.TabIndex = 1;
			this.mPassGotoTargetComboBox.Visible = false;
			this.mPassActionComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.mPassActionComboBox.CommandDescription = "CHANGE_PASS_ACTION";
			this.mPassActionComboBox.Location = new Point(8, 20);
			this.mPassActionComboBox.Name = "mPassActionComboBox";
			this.mPassActionComboBox.OcxState = (AxHost.State) resources.GetObject("mPassActionComboBox.OcxState");
			this.mPassActionComboBox.Size = new Size(0x10d, 0x13);
			this.mPassActionComboBox.TabIndex = 0;
			this.mPassActionComboBox.CommittedValue += new EventHandler(this.PassActionComboBox_CommittedValue);
			this.mPassActionComboBox.Leave += new EventHandler(this.mPassActionComboBox_Leave);
			this.mPassGroupBox.Controls.Add(this.mPassGotoSequenceExprTextBox);
			this.mPassGroupBox.Controls.Add(this.mPassActionComboBox);
			this.mPassGroupBox.Controls.Add(this.mPassGotoTargetComboBox);
			this.mPassGroupBox.Dock = DockStyle.Fill;
			this.mPassGroupBox.Location = new Point(6, 3);
			this.mPassGroupBox.Name = "mPassGroupBox";
			this.mPassGroupBox.Size = new Size(0x11d, 0x65);
			this.mPassGroupBox.TabIndex = 0;
			this.mPassGroupBox.TabStop = false;
			this.mPassGroupBox.Text = "PASS_ACTION";
			this.mPassGotoSequenceExprTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.mPassGotoSequenceExprTextBox.CommandDescription = "CHANGE_PASS_GOTO_TARGET";
			this.mPassGotoSequenceExprTextBox.Location = new Point(8, 0x30);
			this.mPassGotoSequenceExprTextBox.Name = "mPassGotoSequenceExprTextBox";
			this.mPassGotoSequenceExprTextBox.OcxState = (AxHost.State) resources.GetObject("mPassGotoSequenceExprTextBox.OcxState");
			this.mPassGotoSequenceExprTextBox.Size = new Size(0x10d, 0x13);
			this.mPassGotoSequenceExprTextBox.TabIndex = 2;
			this.mPassGotoSequenceExprTextBox.Visible = false;
			this.mPassGotoSequenceExprTextBox.Enter += new EventHandler(this.mPassActionSequenceExprTextBox_Enter);
			this.mFailGroupBox.Controls.Add(this.mFailGotoSequenceExprTextBox);
			this.mFailGroupBox.Controls.Add(this.mFailActionComboBox);
			this.mFailGroupBox.Controls.Add(this.mFailGotoTargetComboBox);
			this.mFailGroupBox.Dock = DockStyle.Fill;
			this.mFailGroupBox.Location = new Point(3, 3);
			this.mFailGroupBox.Name = "mFailGroupBox";
			this.mFailGroupBox.Size = new Size(0x11d, 0x65);
			this.mFailGroupBox.TabIndex = 0;
			this.mFailGroupBox.TabStop = false;
			this.mFailGroupBox.Text = "FAIL_ACTION";
			this.mFailGotoSequenceExprTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.mFailGotoSequenceExprTextBox.CommandDescription = "CHANGE_FAIL_GOTO_TARGET";
			this.mFailGotoSequenceExprTextBox.Location = new Point(8, 0x30);
			this.mFailGotoSequenceExprTextBox.Name = "mFailGotoSequenceExprTextBox";
			this.mFailGotoSequenceExprTextBox.OcxState = (AxHost.State) resources.GetObject("mFailGotoSequenceExprTextBox.OcxState");
			this.mFailGotoSequenceExprTextBox.Size = new Size(0x10d, 0x13);
			this.mFailGotoSequenceExprTextBox.TabIndex = 1;
			this.mFailGotoSequenceExprTextBox.Visible = false;
			this.mFailGotoSequenceExprTextBox.Enter += new EventHandler(this.mFailActionSequenceExprTextBox_Enter);
			this.mFailActionComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.mFailActionComboBox.CommandDescription = "CHANGE_FAIL_ACTION";
			this.mFailActionComboBox.Location = new Point(8, 20);
			this.mFailActionComboBox.Name = "mFailActionComboBox";
			this.mFailActionComboBox.OcxState = (AxHost.State) resources.GetObject("mFailActionComboBox.OcxState");
			this.mFailActionComboBox.Size = new Size(0x10d, 0x13);
			this.mFailActionComboBox.TabIndex = 0;
			this.mFailActionComboBox.CommittedValue += new EventHandler(this.FailActionComboBox_CommittedValue);
			this.mFailGotoTargetComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.mFailGotoTargetComboBox.BackColor = Color.Transparent;
			this.mFailGotoTargetComboBox.CommandDescription = "CHANGE_FAIL_GOTO_TARGET";
			this.mFailGotoTargetComboBox.HighlightNonDefaultValues = false;
			this.mFailGotoTargetComboBox.Label = null;
			this.mFailGotoTargetComboBox.Location = new Point(8, 0x30);
			this.mFailGotoTargetComboBox.Name = "mFailGotoTargetComboBox";
			this.mFailGotoTargetComboBox.ReadOnly = false;
			this.mFailGotoTargetComboBox.Size = new Size(0x10d, 0x30);
			this.mFailGotoTargetComboBox.TabIndex = 2;
			this.mFailGotoTargetComboBox.Visible = false;
			this.mCustomConditionCheckBox.CommandDescription = "CHANGE_USE_CUSTOM_CONDITION";
			this.mCustomConditionCheckBox.Location = new Point(9, 3);
			this.mCustomConditionCheckBox.Name = "mCustomConditionCheckBox";
			this.mCustomConditionCheckBox.Size = new Size(0xa6, 0x11);
			this.mCustomConditionCheckBox.TabIndex = 1;
			this.mCustomConditionCheckBox.Text = "USE_CUSTOM_CONDITION";
			this.mCustomConditionCheckBox.UseVisualStyleBackColor = true;
			this.mCustomConditionCheckBox.CommittedValue += new EventHandler(this.CustomConditionCheckBox_CommittedValue);
			this.mCustomExpressionTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.mCustomExpressionTextBox.CommandDescription = "CHANGE_CUSTOM_CONDITION";
			this.mCustomExpressionTextBox.Location = new Point(9, 0x1a);
			this.mCustomExpressionTextBox.Name = "mCustomExpressionTextBox";
			this.mCustomExpressionTextBox.OcxState = (AxHost.State) resources.GetObject("mCustomExpressionTextBox.OcxState");
			this.mCustomExpressionTextBox.Size = new Size(0x246, 0x55);
			this.mCustomExpressionTextBox.TabIndex = 2;
			this.mPassActionPanel.Controls.Add(this.mPassGroupBox);
			this.mPassActionPanel.Controls.Add(this.mCustomTrueGroupBox);
			this.mPassActionPanel.Dock = DockStyle.Fill;
			this.mPassActionPanel.Location = new Point(3, 3);
			this.mPassActionPanel.Name = "mPassActionPanel";
			this.mPassActionPanel.Padding = new Padding(6, 3, 3, 0);
			this.mPassActionPanel.Size = new Size(0x126, 0x68);
			this.mPassActionPanel.TabIndex = 0;
			this.mCustomTrueGroupBox.Controls.Add(this.mCustomTrueGotoSequenceExprTextBox);
			this.mCustomTrueGroupBox.Controls.Add(this.mCustomTrueActionComboBox);
			this.mCustomTrueGroupBox.Controls.Add(this.mCustomTrueGotoTargetComboBox);
			this.mCustomTrueGroupBox.Dock = DockStyle.Fill;
			this.mCustomTrueGroupBox.Location = new Point(6, 3);
			this.mCustomTrueGroupBox.Name = "mCustomTrueGroupBox";
			this.mCustomTrueGroupBox.Size = new Size(0x11d, 0x65);
			this.mCustomTrueGroupBox.TabIndex = 0;
			this.mCustomTrueGroupBox.TabStop = false;
			this.mCustomTrueGroupBox.Text = "TRUE_ACTION";
			this.mCustomTrueGotoSequenceExprTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.mCustomTrueGotoSequenceExprTextBox.CommandDescription = "CHANGE_TRUE_GOTO_TARGET";
			this.mCustomTrueGotoSequenceExprTextBox.Location = new Point(8, 0x30);
			this.mCustomTrueGotoSequenceExprTextBox.Name = "mCustomTrueGotoSequenceExprTextBox";
			this.mCustomTrueGotoSequenceExprTextBox.OcxState = (AxHost.State) resources.GetObject("mCustomTrueGotoSequenceExprTextBox.OcxState");
			this.mCustomTrueGotoSequenceExprTextBox.Size = new Size(0x10d, 0x13);
			this.mCustomTrueGotoSequenceExprTextBox.TabIndex = 2;
			this.mCustomTrueGotoSequenceExprTextBox.Enter += new EventHandler(this.mCustomTrueSequenceExprTextBox_Enter);
			this.mCustomTrueActionComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.mCustomTrueActionComboBox.CommandDescription = "CHANGE_TRUE_ACTION";
			this.mCustomTrueActionComboBox.Location = new Point(8, 20);
			this.mCustomTrueActionComboBox.Name = "mCustomTrueActionComboBox";
			this.mCustomTrueActionComboBox.OcxState = (AxHost.State) resources.GetObject("mCustomTrueActionComboBox.OcxState");
			this.mCustomTrueActionComboBox.Size = new Size(0x10d, 0x13);
			this.mCustomTrueActionComboBox.TabIndex = 0;
			this.mCustomTrueActionComboBox.CommittedValue += new EventHandler(this.CustomTrueActionComboBox_CommittedValue);
			this.mCustomTrueGotoTargetComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.mCustomTrueGotoTargetComboBox.BackColor = Color.Transparent;
			this.mCustomTrueGotoTargetComboBox.CommandDescription = "CHANGE_TRUE_GOTO_TARGET";
			this.mCustomTrueGotoTargetComboBox.HighlightNonDefaultValues = false;
			this.mCustomTrueGotoTargetComboBox.Label = null;
			this.mCustomTrueGotoTargetComboBox.Location = new Point(8, 0x30);
			this.mCustomTrueGotoTargetComboBox.Name = "mCustomTrueGotoTargetComboBox";
			this.mCustomTrueGotoTargetComboBox.ReadOnly = false;
			this.mCustomTrueGotoTargetComboBox.Size = new Size(0x10d, 0x30);
			this.mCustomTrueGotoTargetComboBox.TabIndex = 1;
			this.mFailActionPanel.Controls.Add(this.mFailGroupBox);
			this.mFailActionPanel.Controls.Add(this.mCustomFalseGroupBox);
			this.mFailActionPanel.Dock = DockStyle.Fill;
			this.mFailActionPanel.Location = new Point(0x12f, 3);
			this.mFailActionPanel.Name = "mFailActionPanel";
			this.mFailActionPanel.Padding = new Padding(3, 3, 6, 0);
			this.mFailActionPanel.Size = new Size(0x126, 0x68);
			this.mFailActionPanel.TabIndex = 1;
			this.mCustomFalseGroupBox.Controls.Add(this.mCustomFalseGotoSequenceExprTextBox);
			this.mCustomFalseGroupBox.Controls.Add(this.mCustomFalseActionComboBox);
			this.mCustomFalseGroupBox.Controls.Add(this.mCustomFalseGotoTargetComboBox);
			this.mCustomFalseGroupBox.Dock = DockStyle.Fill;
			this.mCustomFalseGroupBox.Location = new Point(3, 3);
			this.mCustomFalseGroupBox.Name = "mCustomFalseGroupBox";
			this.mCustomFalseGroupBox.Size = new Size(0x11d, 0x65);
			this.mCustomFalseGroupBox.TabIndex = 0;
			this.mCustomFalseGroupBox.TabStop = false;
			this.mCustomFalseGroupBox.Text = "FALSE_ACTION";
			this.mCustomFalseGotoSequenceExprTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.mCustomFalseGotoSequenceExprTextBox.CommandDescription = "CHANGE_FALSE_GOTO_TARGET";
			this.mCustomFalseGotoSequenceExprTextBox.Location = new Point(8, 0x30);
			this.mCustomFalseGotoSequenceExprTextBox.Name = "mCustomFalseGotoSequenceExprTextBox";
			this.mCustomFalseGotoSequenceExprTextBox.OcxState = (AxHost.State) resources.GetObject("mCustomFalseGotoSequenceExprTextBox.OcxState");
			this.mCustomFalseGotoSequenceExprTextBox.Size = new Size(0x10d, 0x13);
			this.mCustomFalseGotoSequenceExprTextBox.TabIndex = 3;
			this.mCustomFalseGotoSequenceExprTextBox.Enter += new EventHandler(this.mCustomFalseSequenceExprTextBox_Enter);
			this.mCustomFalseActionComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.mCustomFalseActionComboBox.CommandDescription = "CHANGE_FALSE_ACTION";
			this.mCustomFalseActionComboBox.Location = new Point(8, 20);
			this.mCustomFalseActionComboBox.Name = "mCustomFalseActionComboBox";
			this.mCustomFalseActionComboBox.OcxState = (AxHost.State) resources.GetObject("mCustomFalseActionComboBox.OcxState");
			this.mCustomFalseActionComboBox.Size = new Size(0x10d, 0x13);
			this.mCustomFalseActionComboBox.TabIndex = 0;
			this.mCustomFalseActionComboBox.CommittedValue += new EventHandler(this.CustomFalseActionComboBox_CommittedValue);
			this.mCustomFalseGotoTargetComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.mCustomFalseGotoTargetComboBox.BackColor = Color.Transparent;
			this.mCustomFalseGotoTargetComboBox.CommandDescription = "CHANGE_FALSE_GOTO_TARGET";
			this.mCustomFalseGotoTargetComboBox.HighlightNonDefaultValues = false;
			this.mCustomFalseGotoTargetComboBox.Label = null;
			this.mCustomFalseGotoTargetComboBox.Location = new Point(8, 0x30);
			this.mCustomFalseGotoTargetComboBox.Name = "mCustomFalseGotoTargetComboBox";
			this.mCustomFalseGotoTargetComboBox.ReadOnly = false;
			this.mCustomFalseGotoTargetComboBox.Size = new Size(0x10d, 0x30);
			this.mCustomFalseGotoTargetComboBox.TabIndex = 1;
			this.mTableLayoutPanel.ColumnCount = 2;
			this.mTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			this.mTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			this.mTableLayoutPanel.Controls.Add(this.mCustomConditionPanel, 0, 1);
			this.mTableLayoutPanel.Controls.Add(this.mFailActionPanel, 1, 0);
			this.mTableLayoutPanel.Controls.Add(this.mPassActionPanel, 0, 0);
			this.mTableLayoutPanel.Dock = DockStyle.Fill;
			this.mTableLayoutPanel.Location = new Point(0, 0);
			this.mTableLayoutPanel.Name = "mTableLayoutPanel";
			this.mTableLayoutPanel.RowCount = 2;
			this.mTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 110f));
			this.mTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			this.mTableLayoutPanel.Size = new Size(600, 230);
			this.mTableLayoutPanel.TabIndex = 3;
			this.mCustomConditionPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.mTableLayoutPanel.SetColumnSpan(this.mCustomConditionPanel, 2);
			this.mCustomConditionPanel.Controls.Add(this.mCustomConditionCheckBox);
			this.mCustomConditionPanel.Controls.Add(this.mCustomExpressionTextBox);
			this.mCustomConditionPanel.Location = new Point(3, 0x71);
			this.mCustomConditionPanel.Name = "mCustomConditionPanel";
			this.mCustomConditionPanel.Size = new Size(0x252, 0x72);
			this.mCustomConditionPanel.TabIndex = 4;
			base.AutoScaleMode = AutoScaleMode.Inherit;
			base.AutoScrollMinSize = new Size(600, 230);
			base.Controls.Add(this.mTableLayoutPanel);
			base.Name = "StepPropPostActionSettingsCtrl";
			this.ResourceStringCategory = "STEP_POSTACTION_SETTINGS";
			this.mPassActionComboBox.EndInit();
			this.mPassGroupBox.ResumeLayout(false);
			this.mPassGotoSequenceExprTextBox.EndInit();
			this.mFailGroupBox.ResumeLayout(false);
			this.mFailGotoSequenceExprTextBox.EndInit();
			this.mFailActionComboBox.EndInit();
			this.mCustomExpressionTextBox.EndInit();
			this.mPassActionPanel.ResumeLayout(false);
			this.mCustomTrueGroupBox.ResumeLayout(false);
			this.mCustomTrueGotoSequenceExprTextBox.EndInit();
			this.mCustomTrueActionComboBox.EndInit();
			this.mFailActionPanel.ResumeLayout(false);
			this.mCustomFalseGroupBox.ResumeLayout(false);
			this.mCustomFalseGotoSequenceExprTextBox.EndInit();
			this.mCustomFalseActionComboBox.EndInit();
			this.mTableLayoutPanel.ResumeLayout(false);
			this.mCustomConditionPanel.ResumeLayout(false);
			this.mCustomConditionPanel.PerformLayout();
			base.ResumeLayout(false);
		}

		/// <summary>
		/// Called each time a sequence expression box gains focus, so the dropdown lists the
		/// sequence file's current sequences. The list is cleared first so that repeated entries do
		/// not pile up.
		/// </summary>
		private void InitializeSequenceExprTextBox(TSExprTextBox sequenceExprTextBox)
		{
			sequenceExprTextBox.ComboBoxItems.Clear();
			SequenceFile sequenceFile = this.SelectedSteps.EditManager.EditContext.SequenceFile;
			// Both conditions must hold: the file's protection equals HiddenContentsProtectionMode
			// and the file is locked.
			bool lockedWithHiddenContents = ((int) sequenceFile.AsPropertyObjectFile().Protection == HiddenContentsProtectionMode) && sequenceFile.AsPropertyObjectFile().Locked;
			bool showHiddenProperties = MainForm.GetTSEngine().ShowHiddenProperties;
			int numSequences = sequenceFile.NumSequences;
			for (int i = 0; i < numSequences; i++)
			{
				Sequence sequence = sequenceFile.GetSequence(i);
				// Sequences with any of these lockedWithHiddenContents bits are listed only when hidden properties are
				// shown and the file is not locked with hidden contents.
				bool isHidden = (sequence.AsPropertyObject().GetFlags("", 0) & 0x18) != 0;
				if (!isHidden || (showHiddenProperties && !lockedWithHiddenContents))
				{
					string name = sequence.Name;
					// Each item is stored as the expression form of the sequence name, with the
					// plain name passed alongside it.
					string resultName = MiscUtil.ConvertStringToExpression(name);
					sequenceExprTextBox.ComboBoxItems.Insert(-1, resultName, name, null);
				}
			}
		}

		/// <summary>
		/// Every step-list combo box and its matching sequence expression box receive the same
		/// TargetByExpr specifier, so both edit one property. UpdateGotoTargetComboBox later
		/// chooses which of the two is visible. Setting RequiresDelayedRefresh makes
		/// DelayedRefreshContents run after RefreshContents.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			this.mFailGotoTargetComboBox.Initialize(TSImages.ImageList);
			this.mPassGotoTargetComboBox.Initialize(TSImages.ImageList);
			this.mCustomTrueGotoTargetComboBox.Initialize(TSImages.ImageList);
			this.mCustomFalseGotoTargetComboBox.Initialize(TSImages.ImageList);
			// Steps of these two types are excluded from every goto-target list.
			string[] textArray1 = new string[] { "NI_Flow_Else", "NI_Flow_ElseIf" };
			foreach (string str in textArray1)
			{
				this.mFailGotoTargetComboBox.ExcludeStepType(str);
				this.mPassGotoTargetComboBox.ExcludeStepType(str);
				this.mCustomTrueGotoTargetComboBox.ExcludeStepType(str);
				this.mCustomFalseGotoTargetComboBox.ExcludeStepType(str);
			}
			this.mPassActionComboBox.Initialize(EnumerationInfo.GetPostActionValues());
			this.mFailActionComboBox.Initialize(EnumerationInfo.GetPostActionValues());
			this.mCustomTrueActionComboBox.Initialize(EnumerationInfo.GetPostActionValues());
			this.mCustomFalseActionComboBox.Initialize(EnumerationInfo.GetPostActionValues());
			this.mSelectSequenceText = base.Translator.Translate("SELECT_SEQUENCE");
			this.mCustomTrueGotoSequenceExprTextBox.UnspecifiedValueText = this.mSelectSequenceText;
			this.mCustomFalseGotoSequenceExprTextBox.UnspecifiedValueText = this.mSelectSequenceText;
			this.mPassGotoSequenceExprTextBox.UnspecifiedValueText = this.mSelectSequenceText;
			this.mFailGotoSequenceExprTextBox.UnspecifiedValueText = this.mSelectSequenceText;
			this.mCustomConditionCheckBox.PropertySpecifier = new UseCustomExpressionPropertySpecifier();
			this.mCustomExpressionTextBox.PropertySpecifier = StepCollection.CustomActionExpressionSpecifier;
			this.mCustomTrueActionComboBox.PropertySpecifier = StepCollection.CustomTrueActionSpecifier;
			this.mCustomFalseActionComboBox.PropertySpecifier = StepCollection.CustomFalseActionSpecifier;
			this.mPassActionComboBox.PropertySpecifier = StepCollection.PassActionSpecifier;
			this.mFailActionComboBox.PropertySpecifier = StepCollection.FailActionSpecifier;
			this.mCustomTrueGotoTargetComboBox.PropertySpecifier = StepCollection.CustomTrueActionTargetByExprSpecifier;
			this.mCustomFalseGotoTargetComboBox.PropertySpecifier = StepCollection.CustomFalseActionTargetByExprSpecifier;
			this.mPassGotoTargetComboBox.PropertySpecifier = StepCollection.PassActionTargetByExprSpecifier;
			this.mFailGotoTargetComboBox.PropertySpecifier = StepCollection.FailActionTargetByExprSpecifier;
			this.mCustomTrueGotoSequenceExprTextBox.PropertySpecifier = StepCollection.CustomTrueActionTargetByExprSpecifier;
			this.mCustomFalseGotoSequenceExprTextBox.PropertySpecifier = StepCollection.CustomFalseActionTargetByExprSpecifier;
			this.mPassGotoSequenceExprTextBox.PropertySpecifier = StepCollection.PassActionTargetByExprSpecifier;
			this.mFailGotoSequenceExprTextBox.PropertySpecifier = StepCollection.FailActionTargetByExprSpecifier;
			this.mCustomExpressionTextBox.RequiredTypes = 1;
			this.mPassGotoSequenceExprTextBox.RequiredTypes = 4;
			this.mFailGotoSequenceExprTextBox.RequiredTypes = 4;
			this.mCustomTrueGotoSequenceExprTextBox.RequiredTypes = 4;
			this.mCustomFalseGotoSequenceExprTextBox.RequiredTypes = 4;
			base.RequiresDelayedRefresh = true;
		}

		/// <summary>
		/// The four Enter handlers each refill only the expression box that gained focus.
		/// </summary>
		private void mCustomFalseSequenceExprTextBox_Enter(object sender, EventArgs e)
		{
			this.InitializeSequenceExprTextBox(this.mCustomFalseGotoSequenceExprTextBox);
		}

		private void mCustomTrueSequenceExprTextBox_Enter(object sender, EventArgs e)
		{
			this.InitializeSequenceExprTextBox(this.mCustomTrueGotoSequenceExprTextBox);
		}

		private void mFailActionSequenceExprTextBox_Enter(object sender, EventArgs e)
		{
			this.InitializeSequenceExprTextBox(this.mFailGotoSequenceExprTextBox);
		}

		private void mPassActionComboBox_Leave(object sender, EventArgs e)
		{
		}

		private void mPassActionSequenceExprTextBox_Enter(object sender, EventArgs e)
		{
			this.InitializeSequenceExprTextBox(this.mPassGotoSequenceExprTextBox);
		}

		/// <summary>
		/// SetContents and Context are applied to every control, visible or not, so that switching
		/// branches later finds each one already bound to the current selection.
		/// </summary>
		protected override void RefreshContents(StepSettingsPanel.RefreshReasons refreshReason)
		{
			this.mCustomTrueGotoTargetComboBox.SetContents(base.SelectedSteps);
			this.mCustomFalseGotoTargetComboBox.SetContents(base.SelectedSteps);
			this.mPassGotoTargetComboBox.SetContents(base.SelectedSteps);
			this.mFailGotoTargetComboBox.SetContents(base.SelectedSteps);
			PropertyObject editContext = this.SelectedSteps.EditManager.EditContext as PropertyObject;
			this.mPassGotoSequenceExprTextBox.Context = editContext;
			this.mFailGotoSequenceExprTextBox.Context = editContext;
			this.mCustomTrueGotoSequenceExprTextBox.Context = editContext;
			this.mCustomFalseGotoSequenceExprTextBox.Context = editContext;
			this.mCustomExpressionTextBox.Context = editContext;
			this.mCustomConditionCheckBox.RefreshControlValue();
			// When the box is checked, the custom group boxes and the expression box are shown and
			// enabled. Otherwise, the pass/fail group boxes are shown.
			bool useCustomCondition = this.mCustomConditionCheckBox.CheckState == CheckState.Checked;
			this.mPassGroupBox.Visible = !useCustomCondition;
			this.mFailGroupBox.Visible = !useCustomCondition;
			this.mCustomTrueGroupBox.Visible = useCustomCondition;
			this.mCustomFalseGroupBox.Visible = useCustomCondition;
			this.mCustomExpressionTextBox.Enabled = useCustomCondition;
			this.mCustomExpressionTextBox.RefreshControlValue();
			if (useCustomCondition)
			{
				this.mCustomTrueActionComboBox.RefreshControlValue();
				this.mCustomFalseActionComboBox.RefreshControlValue();
			}
			else
			{
				this.mPassActionComboBox.RefreshControlValue();
				this.mFailActionComboBox.RefreshControlValue();
				// This branch runs for both Unchecked and Indeterminate. Only Unchecked enables
				// the pass/fail controls, so a selection that mixes custom and standard steps
				// shows them disabled.
				bool useStandardActions = this.mCustomConditionCheckBox.CheckState == CheckState.Unchecked;
				this.mPassActionComboBox.Enabled = useStandardActions;
				this.mFailActionComboBox.Enabled = useStandardActions;
				this.mPassGotoTargetComboBox.Enabled = useStandardActions;
				this.mFailGotoTargetComboBox.Enabled = useStandardActions;
				this.mPassGotoSequenceExprTextBox.Enabled = useStandardActions;
				this.mFailGotoSequenceExprTextBox.Enabled = useStandardActions;
			}
		}

		/// <summary>
		/// The five controls registered without a delegate have no predicate attached. Each
		/// goto-target control is paired with the CanGoto predicate that checks its own branch and
		/// action.
		/// </summary>
		protected override void RegisterForGotoLocation()
		{
			base.RegisterControlForGotoLocation(this.mCustomExpressionTextBox);
			base.RegisterControlForGotoLocation(this.mCustomTrueActionComboBox);
			base.RegisterControlForGotoLocation(this.mCustomFalseActionComboBox);
			base.RegisterControlForGotoLocation(this.mPassActionComboBox);
			base.RegisterControlForGotoLocation(this.mFailActionComboBox);
			base.RegisterControlForGotoLocation(this.mPassGotoTargetComboBox, new PropertyLocationTable.BoolDelegate(this.CanGotoPassGotoStepTarget));
			base.RegisterControlForGotoLocation(this.mFailGotoTargetComboBox, new PropertyLocationTable.BoolDelegate(this.CanGotoFailGotoStepTarget));
			base.RegisterControlForGotoLocation(this.mPassGotoSequenceExprTextBox, new PropertyLocationTable.BoolDelegate(this.CanGotoPassGotoSequenceTarget));
			base.RegisterControlForGotoLocation(this.mFailGotoSequenceExprTextBox, new PropertyLocationTable.BoolDelegate(this.CanGotoFailGotoSequenceTarget));
			base.RegisterControlForGotoLocation(this.mCustomTrueGotoTargetComboBox, new PropertyLocationTable.BoolDelegate(this.CanGotoTrueGotoStepTarget));
			base.RegisterControlForGotoLocation(this.mCustomFalseGotoTargetComboBox, new PropertyLocationTable.BoolDelegate(this.CanGotoFalseGotoStepTarget));
			base.RegisterControlForGotoLocation(this.mCustomTrueGotoSequenceExprTextBox, new PropertyLocationTable.BoolDelegate(this.CanGotoTrueGotoSequenceTarget));
			base.RegisterControlForGotoLocation(this.mCustomFalseGotoSequenceExprTextBox, new PropertyLocationTable.BoolDelegate(this.CanGotoFalseGotoSequenceTarget));
		}

		/// <summary>
		/// For example, an action of "Goto" shows the step list and hides the expression box, while
		/// "Cback" does the reverse. Any other value, or one that is not a string, hides both. A
		/// control is refreshed only when it becomes visible.
		/// </summary>
		private static void UpdateGotoTargetComboBox(IPropertyValueAccessor actionAccessor, StepListComboBox gotoTargetComboBox, TSExprTextBox sequenceExprTextBox)
		{
			string str = actionAccessor.Value as string;
			gotoTargetComboBox.Visible = str == "Goto";
			sequenceExprTextBox.Visible = str == "Cback";
			if (gotoTargetComboBox.Visible)
			{
				gotoTargetComboBox.RefreshControlValue();
			}
			if (sequenceExprTextBox.Visible)
			{
				sequenceExprTextBox.RefreshControlValue();
			}
		}

		private void UpdateCustomFalseGotoTargetComboBox()
		{
			UpdateGotoTargetComboBox(this.SelectedSteps.CustomFalseActionAccessor, this.mCustomFalseGotoTargetComboBox, this.mCustomFalseGotoSequenceExprTextBox);
		}

		private void UpdateCustomTrueGotoTargetComboBox()
		{
			UpdateGotoTargetComboBox(this.SelectedSteps.CustomTrueActionAccessor, this.mCustomTrueGotoTargetComboBox, this.mCustomTrueGotoSequenceExprTextBox);
		}

		private void UpdateFailGotoTargetComboBox()
		{
			UpdateGotoTargetComboBox(this.SelectedSteps.FailActionAccessor, this.mFailGotoTargetComboBox, this.mFailGotoSequenceExprTextBox);
		}

		private void UpdatePassGotoTargetComboBox()
		{
			UpdateGotoTargetComboBox(this.SelectedSteps.PassActionAccessor, this.mPassGotoTargetComboBox, this.mPassGotoSequenceExprTextBox);
		}

		/// <summary>
		/// The interface member for the help file path always returns an empty string in this
		/// class.
		/// </summary>
		public string HelpFilePath
		{
			get
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Constant help topic number this panel reports through IHelpSupport.
		/// </summary>
		public int HelpID
		{
			get
			{
				return 0x23d5;
			}
		}

		/// <summary>
		/// The goto target is cleared before the visibility update, so a target chosen for the
		/// previous action does not carry over to the new one. The other three CommittedValue
		/// handlers follow the same order for their own branches.
		/// </summary>
		private void PassActionComboBox_CommittedValue(object sender, EventArgs e)
		{
			this.SelectedSteps.PassActionTargetByExprAccessor.SetValue(string.Empty);
			this.UpdatePassGotoTargetComboBox();
		}

		private void FailActionComboBox_CommittedValue(object sender, EventArgs e)
		{
			this.SelectedSteps.FailActionTargetByExprAccessor.SetValue(string.Empty);
			this.UpdateFailGotoTargetComboBox();
		}

		private void CustomTrueActionComboBox_CommittedValue(object sender, EventArgs e)
		{
			this.SelectedSteps.CustomTrueActionTargetByExprAccessor.SetValue(string.Empty);
			this.UpdateCustomTrueGotoTargetComboBox();
		}

		private void CustomFalseActionComboBox_CommittedValue(object sender, EventArgs e)
		{
			this.SelectedSteps.CustomFalseActionTargetByExprAccessor.SetValue(string.Empty);
			this.UpdateCustomFalseGotoTargetComboBox();
		}

		/// <summary>
		/// Calls the base class's parameterless RefreshContents. Group visibility and enabled state
		/// are rebuilt from the newly committed checkbox value.
		/// </summary>
		private void CustomConditionCheckBox_CommittedValue(object sender, EventArgs e)
		{
			this.RefreshContents();
		}

		/// <summary>
		/// Stands in for a use-custom-condition property: the value is derived from whether the
		/// step's CustomActionExpression is non-empty. Setting it rewrites several step properties
		/// at once, so undo captures a full snapshot instead of a single value.
		/// </summary>
		private class UseCustomExpressionPropertySpecifier : StepPropertySpecifier, IPropertySpecifier
		{
			public UseCustomExpressionPropertySpecifier() : base("TS.CustExpr", new string[0])
			{
			}

			/// <summary>
			/// The default is true when the step type's own CustomActionExpression is non-empty.
			/// </summary>
			public object GetDefaultValue(object stepObject)
			{
				return (base.GetStepType(stepObject).CustomActionExpression.Length > 0);
			}

			private static bool GetUseCustom(Step step)
			{
				return (step.CustomActionExpression.Length > 0);
			}

			public object GetValue(object stepObject)
			{
				Step step = base.GetStep(stepObject);
				return GetUseCustom(step);
			}

			public bool IsEditable(object stepObject)
			{
				return base.IsPropertyEditable(stepObject);
			}

			/// <summary>
			/// Does nothing if the value is unchanged, so repeating the same value cannot overwrite
			/// the custom fields with "Next". Turning custom on moves pass/fail into custom
			/// true/false. For example, PassAction "Goto" with target T becomes CustomTrueAction
			/// "Goto" with target T, while PassAction becomes "Next" with an empty target. Turning
			/// custom off moves the values the other way.
			/// </summary>
			public void SetValue(object stepObject, object newValue)
			{
				Step step = base.GetStep(stepObject);
				bool useCustom = GetUseCustom(step);
				bool newUseCustom = (bool) newValue;
				if (useCustom != newUseCustom)
				{
					if (newUseCustom)
					{
						// A non-empty expression is what marks the step as using a custom
						// condition (see GetUseCustom). This expression keeps that marker set and
						// takes the true branch unless the step failed.
						step.CustomActionExpression = "Step.Result.Status != \"Failed\"";
						step.CustomTrueAction = step.PassAction;
						step.CustomFalseAction = step.FailAction;
						step.CustomTrueActionTargetByExpr = step.PassActionTargetByExpr;
						step.CustomFalseActionTargetByExpr = step.FailActionTargetByExpr;
						step.PassAction = "Next";
						step.FailAction = "Next";
						step.FailActionTargetByExpr = string.Empty;
						step.PassActionTargetByExpr = string.Empty;
					}
					else
					{
						// Emptying the expression is what GetUseCustom reads as off, so it is
						// cleared alongside the action swap.
						step.CustomActionExpression = string.Empty;
						step.PassAction = step.CustomTrueAction;
						step.FailAction = step.CustomFalseAction;
						step.PassActionTargetByExpr = step.CustomTrueActionTargetByExpr;
						step.FailActionTargetByExpr = step.CustomFalseActionTargetByExpr;
						step.CustomTrueAction = "Next";
						step.CustomFalseAction = "Next";
						step.CustomTrueActionTargetByExpr = string.Empty;
						step.CustomFalseActionTargetByExpr = string.Empty;
					}
				}
			}

			/// <summary>
			/// Snapshots all nine fields that SetValue can touch, because one toggle changes both
			/// the pass/fail and the custom sets.
			/// </summary>
			public object GetStateForUndo(object stepObject)
			{
				return new UndoState(base.GetStep(stepObject));
			}

			public void RestoreStateForUndo(object stepObject, object stateObject)
			{
				UndoState state = (UndoState) stateObject;
				state.Restore(base.GetStep(stepObject));
			}

			/// <summary>
			/// Field-for-field copy of the step's expression, actions and targets. Restore writes
			/// every field back, whatever the current state of the step is.
			/// </summary>
			private class UndoState
			{
				public string CustomExpression;
				public string PassAction;
				public string FailAction;
				public string PassActionTarget;
				public string FailActionTarget;
				public string CustomTrueAction;
				public string CustomFalseAction;
				public string CustomTrueActionTarget;
				public string CustomFalseActionTarget;

				public UndoState(Step step)
				{
					this.CustomExpression = step.CustomActionExpression;
					this.PassAction = step.PassAction;
					this.FailAction = step.FailAction;
					this.PassActionTarget = step.PassActionTargetByExpr;
					this.FailActionTarget = step.FailActionTargetByExpr;
					this.CustomTrueAction = step.CustomTrueAction;
					this.CustomFalseAction = step.CustomFalseAction;
					this.CustomTrueActionTarget = step.CustomTrueActionTargetByExpr;
					this.CustomFalseActionTarget = step.CustomFalseActionTargetByExpr;
				}

				public void Restore(Step step)
				{
					step.CustomActionExpression = this.CustomExpression;
					step.PassAction = this.PassAction;
					step.FailAction = this.FailAction;
					step.PassActionTargetByExpr = this.PassActionTarget;
					step.FailActionTargetByExpr = this.FailActionTarget;
					step.CustomTrueAction = this.CustomTrueAction;
					step.CustomFalseAction = this.CustomFalseAction;
					step.CustomTrueActionTargetByExpr = this.CustomTrueActionTarget;
					step.CustomFalseActionTargetByExpr = this.CustomFalseActionTarget;
				}
			}
		}
	}
}
