/*
 * A user control in the sequence-call step settings lets the user choose a CPU affinity option for
 * a new thread and enter an expression for the custom option. Initialize must be called after
 * construction to fill the combo, bind both controls to property specifiers and restrict the
 * expression's type. RefreshContents then reloads both values from the selected steps' edit
 * context. The expression box is visible only when the combo holds a single value equal to the
 * custom option, checked on refresh and on each committed combo change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.Controls.Ax;
using NationalInstruments.TestStand.Interop.UI.Ax;
using NationalInstruments.TestStand.SeqEdit.Support;

namespace SeqEdit.StepSettings.Module
{
    public class SeqCallThreadAffinityControl : UserControl
    {
        private StepSequenceModuleSettingsCtrl mSettingsPanel;
        private IContainer components;
        private TSExprTextBox mCustomCpuAffinityExprEdit;
        private TSLabel mCpuAffinityForNewThreadLabel;
        private TSComboBox mCpuAffinityOptionCombo;

        public SeqCallThreadAffinityControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each call appends the four options, so it is meant to run once per control.
        /// </summary>
        internal void Initialize(StepSequenceModuleSettingsCtrl panel)
        {
            mSettingsPanel = panel;

            {
                // Index -1 appends in order. The strings are resource keys that Localize resolves
                // under the given section.
                mCpuAffinityOptionCombo.Items.InsertItem(-1, new TSComboBoxItem("USE_STATION_OPTION", CPUAffinityForNewThreadOptions.CPUAffinityForNewThreadOptions_UseStationOption));
                mCpuAffinityOptionCombo.Items.InsertItem(-1, new TSComboBoxItem("USE_CALLER_AFFINITY", CPUAffinityForNewThreadOptions.CPUAffinityForNewThreadOptions_UseCallerAffinity));
                mCpuAffinityOptionCombo.Items.InsertItem(-1, new TSComboBoxItem("USE_ALL_CPUS", CPUAffinityForNewThreadOptions.CPUAffinityForNewThreadOptions_UseAllCPUs));
                mCpuAffinityOptionCombo.Items.InsertItem(-1, new TSComboBoxItem("USE_CUSTOM", CPUAffinityForNewThreadOptions.CPUAffinityForNewThreadOptions_UseCustom));
                mCpuAffinityOptionCombo.Localize("STEP_MODULE_SEQUENCE_SETTINGS");
            }

            mCpuAffinityOptionCombo.PropertySpecifier = SequenceCallModuleCollection.CPUAffinityForNewThreadOptionSpecifier;
            mCustomCpuAffinityExprEdit.PropertySpecifier = SequenceCallModuleCollection.CustomCPUAffinityForNewThreadSpecifier;

            {
                EvaluationTypes evaluationTypes = MainForm.GetTSEngine().NewEvaluationTypes(2);
                // The expression must evaluate to an unsigned integer whose width follows the
                // process: ULong in a 64-bit process, UInt in a 32-bit one.
                PropertyRepresentations uintValue = Environment.Is64BitProcess ? PropertyRepresentations.PropertyRepresentations_ULong : PropertyRepresentations.PropertyRepresentations_UInt;
                evaluationTypes.AllowedRepresentations = new[] { uintValue };
                mCustomCpuAffinityExprEdit.SetValidEvaluationTypes(evaluationTypes);
            }
        }

        public void RefreshContents()
        {
            // The `as` cast yields null when the edit context is not a PropertyObject.
            PropertyObject binding = ((PropertySource) mSettingsPanel.SelectedSteps).EditManager.EditContext as PropertyObject;
            
            // The combo is refreshed before UpdateControlsState reads its selection.
            mCpuAffinityOptionCombo.RefreshControlValue();

            mCustomCpuAffinityExprEdit.Context = binding;
            mCustomCpuAffinityExprEdit.RefreshControlValue();

            UpdateControlsState();
        }

        public string CpuAffinityForNewThreadLabelText
        {
            get { return mCpuAffinityForNewThreadLabel.Text; }
            set { mCpuAffinityForNewThreadLabel.Text = value; }
        }

        public void RegisterControlsForGotoLocation(StepSettingsPanel panel, PropertyLocationTable.BoolDelegate boolDelegate)
        {
            panel.RegisterControlForGotoLocation(mCpuAffinityOptionCombo, boolDelegate);
            panel.RegisterControlForGotoLocation(mCustomCpuAffinityExprEdit, boolDelegate);
        }

        private void UpdateControlsState()
        {
            // When the selected steps disagree, HasMultipleValues hides the box even if some steps
            // use the custom option.
            mCustomCpuAffinityExprEdit.Visible =
                !mCpuAffinityOptionCombo.HasMultipleValues && (CPUAffinityForNewThreadOptions) mCpuAffinityOptionCombo.SelectedValue == CPUAffinityForNewThreadOptions.CPUAffinityForNewThreadOptions_UseCustom;
        }

        /// <summary>
        /// Wired to CommittedValue in InitializeComponent, so visibility follows each committed
        /// choice.
        /// </summary>
        private void mCpuAffinityOptionCombo_CommittedValue(object sender, EventArgs e)
        {
            UpdateControlsState();
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SeqCallThreadAffinityControl));
            this.mCustomCpuAffinityExprEdit = new TSExprTextBox();
            this.mCpuAffinityForNewThreadLabel = new TSLabel();
            this.mCpuAffinityOptionCombo = new TSComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.mCustomCpuAffinityExprEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mCpuAffinityOptionCombo)).BeginInit();
            this.SuspendLayout();
            // 
            // mCustomCpuAffinityExprEdit
            // 
            this.mCustomCpuAffinityExprEdit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.mCustomCpuAffinityExprEdit.CommandDescription = "CHANGE_PROCESSOR_AFFINITY_FOR_NEW_THREAD";
            this.mCustomCpuAffinityExprEdit.DisplayString = "";
            this.mCustomCpuAffinityExprEdit.Location = new System.Drawing.Point(0, 41);
            this.mCustomCpuAffinityExprEdit.Name = "mCustomCpuAffinityExprEdit";
            this.mCustomCpuAffinityExprEdit.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mCustomCpuAffinityExprEdit.OcxState")));
            this.mCustomCpuAffinityExprEdit.Size = new System.Drawing.Size(464, 19);
            this.mCustomCpuAffinityExprEdit.TabIndex = 2;
            // 
            // mCpuAffinityForNewThreadLabel
            // 
            this.mCpuAffinityForNewThreadLabel.Location = new System.Drawing.Point(0, 0);
            this.mCpuAffinityForNewThreadLabel.Name = "mCpuAffinityForNewThreadLabel";
            this.mCpuAffinityForNewThreadLabel.Size = new System.Drawing.Size(193, 13);
            this.mCpuAffinityForNewThreadLabel.TabIndex = 0;
            this.mCpuAffinityForNewThreadLabel.Text = "CPU_AFFINITY_FOR_NEW_THREAD";
            // 
            // mCpuAffinityOptionCombo
            // 
            this.mCpuAffinityOptionCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.mCpuAffinityOptionCombo.CommandDescription = "CHANGE_PROCESSOR_AFFINITY_FOR_NEW_THREAD";
            this.mCpuAffinityOptionCombo.Label = this.mCpuAffinityForNewThreadLabel;
            this.mCpuAffinityOptionCombo.Location = new System.Drawing.Point(0, 16);
            this.mCpuAffinityOptionCombo.Name = "mCpuAffinityOptionCombo";
            this.mCpuAffinityOptionCombo.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mCpuAffinityOptionCombo.OcxState")));
            this.mCpuAffinityOptionCombo.Size = new System.Drawing.Size(464, 19);
            this.mCpuAffinityOptionCombo.TabIndex = 1;
            this.mCpuAffinityOptionCombo.CommittedValue += new System.EventHandler(this.mCpuAffinityOptionCombo_CommittedValue);
            // 
            // SeqCallThreadAffinityControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mCpuAffinityOptionCombo);
            this.Controls.Add(this.mCpuAffinityForNewThreadLabel);
            this.Controls.Add(this.mCustomCpuAffinityExprEdit);
            this.Name = "SeqCallThreadAffinityControl";
            this.Size = new System.Drawing.Size(464, 62);
            ((System.ComponentModel.ISupportInitialize)(this.mCustomCpuAffinityExprEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mCpuAffinityOptionCombo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
