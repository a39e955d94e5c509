/*
 * Shows and edits a selected step's run options: module load and unload, window activation, run
 * mode, precondition evaluation, result recording and two failure-handling checkboxes, plus a
 * trace setting and an ignore-termination checkbox for sequence calls. Initialize fills each combo
 * from an EnumerationInfo list and binds every control to a property specifier. RefreshContents
 * then rebuilds the load and unload warning icons and reloads each control. The warnings are
 * rebuilt again whenever the user commits a value in either of those two combos. Initialize must
 * run before any refresh, because the warnings call Replace on the error texts it translates.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.SeqEdit.Support;
using API = NationalInstruments.TestStand.Interop.API;
using AdapterAPI = NationalInstruments.TestStand.Interop.AdapterAPI;
using TSUtils = NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
	internal class StepPropRunSettingsCtrl : StepPropBaseSettingsCtrl, TSUtils.IHelpSupport
	{
		// Multithreading option of a sequence call that specifies the host by a setting evaluated when the step executes
		private const int SpecifyHostBySettingWhenStepExecutes = 0x100;

		/// <summary>
		/// Translated in Initialize, and "%1" is replaced with the display text of the sequence
		/// file's load option.
		/// </summary>
		string mSeqFileLoadOptionErrorText;
		/// <summary>
		/// Translated in Initialize, and "%1" is replaced with the display text of the sequence
		/// file's unload option.
		/// </summary>
		string mSeqFileUnloadOptionErrorText;
		/// <summary>
		/// Used without substitution when a sequence call step with a global load option takes its
		/// target or host from an expression.
		/// </summary>
		string mSeqCallLoadOptionErrorText;

		private TSCheckBox mIgnoreRuntimeErrorCheckBox;
		private TSCheckBox mStepFailCauseSeqFailCheckBox;
		private TSComboBox mResultRecordingOptionComboBox;
		private TSCheckBox mIgnoreTerminationCheckBox;
		private TSComboBox mWindowActivationComboBox;
		private TSComboBox mSeqCallTraceSettingComboBox;
		private TSComboBox mPrecondEvalComboBox;
		private TSComboBox mRunModeComboBox;
		private TSComboBox mUnloadOptionComboBox;
		private TSComboBox mLoadOptionComboBox;
		private IContainer components;
		private TSLabel mSeqCallTraceSettingLabel;
		private TSLabel mModuleLoadOptionLabel;
		private TSLabel mModuleUnloadOptionLabel;
		private TSLabel mWindowActivationLabel;
		private TSLabel mPrecondEvalLabel;
		private TSErrorProvider mErrorProvider;
		private TSLabel mRunModeLabel;
		private TSLabel mResultRecordingOptionLabel;

		public StepPropRunSettingsCtrl()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
		}


		/// <summary>
		/// The container also holds the error provider, which was constructed with it in
		/// InitializeComponent, so disposing the container releases the provider too.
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
		/// Builds and lays out the controls and loads each combo's OcxState from resources. Only
		/// the load and unload combos get CommittedValue handlers, because only their values feed
		/// the warnings.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(StepPropRunSettingsCtrl));
			this.mIgnoreRuntimeErrorCheckBox = new TSCheckBox();
			this.mStepFailCauseSeqFailCheckBox = new TSCheckBox();
			this.mResultRecordingOptionComboBox = new TSComboBox();
			this.mResultRecordingOptionLabel = new TSLabel();
			this.mIgnoreTerminationCheckBox = new TSCheckBox();
			this.mLoadOptionComboBox = new TSComboBox();
			this.mModuleLoadOptionLabel = new TSLabel();
			this.mWindowActivationComboBox = new TSComboBox();
			this.mWindowActivationLabel = new TSLabel();
			this.mSeqCallTraceSettingComboBox = new TSComboBox();
			this.mSeqCallTraceSettingLabel = new TSLabel();
			this.mPrecondEvalComboBox = new TSComboBox();
			this.mPrecondEvalLabel = new TSLabel();
			this.mRunModeComboBox = new TSComboBox();
			this.mRunModeLabel = new TSLabel();
			this.mUnloadOptionComboBox = new TSComboBox();
			this.mModuleUnloadOptionLabel = new TSLabel();
			this.mErrorProvider = new TSErrorProvider(this.components);
			((ISupportInitialize)(this.mResultRecordingOptionComboBox)).BeginInit();
			((ISupportInitialize)(this.mLoadOptionComboBox)).BeginInit();
			((ISupportInitialize)(this.mWindowActivationComboBox)).BeginInit();
			((ISupportInitialize)(this.mSeqCallTraceSettingComboBox)).BeginInit();
			((ISupportInitialize)(this.mPrecondEvalComboBox)).BeginInit();
			((ISupportInitialize)(this.mRunModeComboBox)).BeginInit();
			((ISupportInitialize)(this.mUnloadOptionComboBox)).BeginInit();
			this.SuspendLayout();
			//
			// mIgnoreRuntimeErrorCheckBox
			//
			this.mIgnoreRuntimeErrorCheckBox.CommandDescription = "CHANGE_IGNORE_RTE";
			this.mIgnoreRuntimeErrorCheckBox.Location = new Point(280, 194);
			this.mIgnoreRuntimeErrorCheckBox.Name = "mIgnoreRuntimeErrorCheckBox";
			this.mIgnoreRuntimeErrorCheckBox.Size = new Size(96, 17);
			this.mIgnoreRuntimeErrorCheckBox.TabIndex = 15;
			this.mIgnoreRuntimeErrorCheckBox.Text = "IGNORE_RTE";
			this.mIgnoreRuntimeErrorCheckBox.UseVisualStyleBackColor = true;
			//
			// mStepFailCauseSeqFailCheckBox
			//
			this.mStepFailCauseSeqFailCheckBox.CommandDescription = "CHANGE_STEP_FAIL_CAUSES_SEQ_FAIL";
			this.mStepFailCauseSeqFailCheckBox.Location = new Point(280, 177);
			this.mStepFailCauseSeqFailCheckBox.Name = "mStepFailCauseSeqFailCheckBox";
			this.mStepFailCauseSeqFailCheckBox.Size = new Size(187, 17);
			this.mStepFailCauseSeqFailCheckBox.TabIndex = 14;
			this.mStepFailCauseSeqFailCheckBox.Text = "STEP_FAIL_CAUSES_SEQ_FAIL";
			this.mStepFailCauseSeqFailCheckBox.UseVisualStyleBackColor = true;
			//
			// mResultRecordingOptionComboBox
			//
			this.mResultRecordingOptionComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.mResultRecordingOptionComboBox.CommandDescription = "CHANGE_RESULT_RECORDING_OPTION";
			this.mResultRecordingOptionComboBox.Label = this.mResultRecordingOptionLabel;
			this.mResultRecordingOptionComboBox.Location = new Point(280, 128);
			this.mResultRecordingOptionComboBox.Name = "mResultRecordingOptionComboBox";
			this.mResultRecordingOptionComboBox.OcxState = ((AxHost.State)(resources.GetObject("mResultRecordingOptionComboBox.OcxState")));
			this.mResultRecordingOptionComboBox.Size = new Size(304, 19);
			this.mResultRecordingOptionComboBox.TabIndex = 12;
			//
			// mResultRecordingOptionLabel
			//
			this.mResultRecordingOptionLabel.Location = new Point(8, 130);
			this.mResultRecordingOptionLabel.Name = "mResultRecordingOptionLabel";
			this.mResultRecordingOptionLabel.Size = new Size(168, 13);
			this.mResultRecordingOptionLabel.TabIndex = 13;
			this.mResultRecordingOptionLabel.Text = "RESULT_RECORDING_OPTION";
			//
			// mIgnoreTerminationCheckBox
			//
			this.mIgnoreTerminationCheckBox.CommandDescription = "CHANGE_IGNORE_TERMINATION";
			this.mIgnoreTerminationCheckBox.Location = new Point(280, 211);
			this.mIgnoreTerminationCheckBox.Name = "mIgnoreTerminationCheckBox";
			this.mIgnoreTerminationCheckBox.Size = new Size(149, 17);
			this.mIgnoreTerminationCheckBox.TabIndex = 16;
			this.mIgnoreTerminationCheckBox.Text = "IGNORE_TERMINATION";
			this.mIgnoreTerminationCheckBox.UseVisualStyleBackColor = true;
			//
			// mLoadOptionComboBox
			//
			this.mLoadOptionComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.mLoadOptionComboBox.CommandDescription = "CHANGE_MODULE_LOAD_OPTION";
			this.mLoadOptionComboBox.Label = this.mModuleLoadOptionLabel;
			this.mLoadOptionComboBox.Location = new Point(280, 8);
			this.mLoadOptionComboBox.Name = "mLoadOptionComboBox";
			this.mLoadOptionComboBox.OcxState = ((AxHost.State)(resources.GetObject("mLoadOptionComboBox.OcxState")));
			this.mLoadOptionComboBox.Size = new Size(304, 19);
			this.mLoadOptionComboBox.TabIndex = 2;
			this.mLoadOptionComboBox.CommittedValue += new EventHandler(this.mLoadOptionComboBox_CommittedValue);
			//
			// mModuleLoadOptionLabel
			//
			this.mModuleLoadOptionLabel.Location = new Point(8, 10);
			this.mModuleLoadOptionLabel.Name = "mModuleLoadOptionLabel";
			this.mModuleLoadOptionLabel.Size = new Size(135, 13);
			this.mModuleLoadOptionLabel.TabIndex = 0;
			this.mModuleLoadOptionLabel.Text = "MODULE_LOAD_OPTION";
			//
			// mWindowActivationComboBox
			//
			this.mWindowActivationComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.mWindowActivationComboBox.CommandDescription = "CHANGE_WINDOW_ACTIVATION";
			this.mWindowActivationComboBox.Label = this.mWindowActivationLabel;
			this.mWindowActivationComboBox.Location = new Point(280, 104);
			this.mWindowActivationComboBox.Name = "mWindowActivationComboBox";
			this.mWindowActivationComboBox.OcxState = ((AxHost.State)(resources.GetObject("mWindowActivationComboBox.OcxState")));
			this.mWindowActivationComboBox.Size = new Size(304, 19);
			this.mWindowActivationComboBox.TabIndex = 10;
			//
			// mWindowActivationLabel
			//
			this.mWindowActivationLabel.Location = new Point(8, 106);
			this.mWindowActivationLabel.Name = "mWindowActivationLabel";
			this.mWindowActivationLabel.Size = new Size(126, 13);
			this.mWindowActivationLabel.TabIndex = 9;
			this.mWindowActivationLabel.Text = "WINDOW_ACTIVATION";
			//
			// mSeqCallTraceSettingComboBox
			//
			this.mSeqCallTraceSettingComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.mSeqCallTraceSettingComboBox.CommandDescription = "CHANGE_SEQCALL_TRACE_SETTING";
			this.mSeqCallTraceSettingComboBox.Label = this.mSeqCallTraceSettingLabel;
			this.mSeqCallTraceSettingComboBox.Location = new Point(280, 152);
			this.mSeqCallTraceSettingComboBox.Name = "mSeqCallTraceSettingComboBox";
			this.mSeqCallTraceSettingComboBox.OcxState = ((AxHost.State)(resources.GetObject("mSeqCallTraceSettingComboBox.OcxState")));
			this.mSeqCallTraceSettingComboBox.Size = new Size(304, 19);
			this.mSeqCallTraceSettingComboBox.TabIndex = 13;
			//
			// mSeqCallTraceSettingLabel
			//
			this.mSeqCallTraceSettingLabel.Location = new Point(8, 154);
			this.mSeqCallTraceSettingLabel.Name = "mSeqCallTraceSettingLabel";
			this.mSeqCallTraceSettingLabel.Size = new Size(150, 13);
			this.mSeqCallTraceSettingLabel.TabIndex = 11;
			this.mSeqCallTraceSettingLabel.Text = "SEQCALL_TRACE_SETTING";
			//
			// mPrecondEvalComboBox
			//
			this.mPrecondEvalComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.mPrecondEvalComboBox.CommandDescription = "CHANGE_PRECOND_EVAL";
			this.mPrecondEvalComboBox.Label = this.mPrecondEvalLabel;
			this.mPrecondEvalComboBox.Location = new Point(280, 80);
			this.mPrecondEvalComboBox.Name = "mPrecondEvalComboBox";
			this.mPrecondEvalComboBox.OcxState = ((AxHost.State)(resources.GetObject("mPrecondEvalComboBox.OcxState")));
			this.mPrecondEvalComboBox.Size = new Size(304, 19);
			this.mPrecondEvalComboBox.TabIndex = 8;
			//
			// mPrecondEvalLabel
			//
			this.mPrecondEvalLabel.Location = new Point(8, 82);
			this.mPrecondEvalLabel.Name = "mPrecondEvalLabel";
			this.mPrecondEvalLabel.Size = new Size(93, 13);
			this.mPrecondEvalLabel.TabIndex = 7;
			this.mPrecondEvalLabel.Text = "PRECOND_EVAL";
			//
			// mRunModeComboBox
			//
			this.mRunModeComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.mRunModeComboBox.CommandDescription = "CHANGE_RUN_MODE";
			this.mRunModeComboBox.Label = this.mRunModeLabel;
			this.mRunModeComboBox.Location = new Point(280, 56);
			this.mRunModeComboBox.Name = "mRunModeComboBox";
			this.mRunModeComboBox.OcxState = ((AxHost.State)(resources.GetObject("mRunModeComboBox.OcxState")));
			this.mRunModeComboBox.Size = new Size(304, 19);
			this.mRunModeComboBox.TabIndex = 6;
			//
			// mRunModeLabel
			//
			this.mRunModeLabel.Location = new Point(8, 58);
			this.mRunModeLabel.Name = "mRunModeLabel";
			this.mRunModeLabel.Size = new Size(69, 13);
			this.mRunModeLabel.TabIndex = 5;
			this.mRunModeLabel.Text = "RUN_MODE";
			//
			// mUnloadOptionComboBox
			//
			this.mUnloadOptionComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.mUnloadOptionComboBox.CommandDescription = "CHANGE_MODULE_UNLOAD_OPTION";
			this.mUnloadOptionComboBox.Label = this.mModuleUnloadOptionLabel;
			this.mUnloadOptionComboBox.Location = new Point(280, 32);
			this.mUnloadOptionComboBox.Name = "mUnloadOptionComboBox";
			this.mUnloadOptionComboBox.OcxState = ((AxHost.State)(resources.GetObject("mUnloadOptionComboBox.OcxState")));
			this.mUnloadOptionComboBox.Size = new Size(304, 19);
			this.mUnloadOptionComboBox.TabIndex = 4;
			this.mUnloadOptionComboBox.CommittedValue += new EventHandler(this.mUnloadOptionComboBox_CommittedValue);
			//
			// mModuleUnloadOptionLabel
			//
			this.mModuleUnloadOptionLabel.Location = new Point(8, 34);
			this.mModuleUnloadOptionLabel.Name = "mModuleUnloadOptionLabel";
			this.mModuleUnloadOptionLabel.Size = new Size(151, 13);
			this.mModuleUnloadOptionLabel.TabIndex = 3;
			this.mModuleUnloadOptionLabel.Text = "MODULE_UNLOAD_OPTION";
			//
			// mErrorProvider
			//
			this.mErrorProvider.BlinkingRate = 250;
			this.mErrorProvider.ControlName = null;
			//
			// StepPropRunSettingsCtrl
			//
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.mRunModeLabel);
			this.Controls.Add(this.mPrecondEvalLabel);
			this.Controls.Add(this.mWindowActivationLabel);
			this.Controls.Add(this.mSeqCallTraceSettingLabel);
			this.Controls.Add(this.mModuleUnloadOptionLabel);
			this.Controls.Add(this.mModuleLoadOptionLabel);
			this.Controls.Add(this.mUnloadOptionComboBox);
			this.Controls.Add(this.mRunModeComboBox);
			this.Controls.Add(this.mPrecondEvalComboBox);
			this.Controls.Add(this.mSeqCallTraceSettingComboBox);
			this.Controls.Add(this.mWindowActivationComboBox);
			this.Controls.Add(this.mLoadOptionComboBox);
			this.Controls.Add(this.mIgnoreTerminationCheckBox);
			this.Controls.Add(this.mResultRecordingOptionLabel);
			this.Controls.Add(this.mResultRecordingOptionComboBox);
			this.Controls.Add(this.mStepFailCauseSeqFailCheckBox);
			this.Controls.Add(this.mIgnoreRuntimeErrorCheckBox);
			this.Name = "StepPropRunSettingsCtrl";
			this.ResourceStringCategory = "STEP_RUN_SETTINGS";
			this.Size = new Size(600, 236);
			((ISupportInitialize)(this.mResultRecordingOptionComboBox)).EndInit();
			((ISupportInitialize)(this.mLoadOptionComboBox)).EndInit();
			((ISupportInitialize)(this.mWindowActivationComboBox)).EndInit();
			((ISupportInitialize)(this.mSeqCallTraceSettingComboBox)).EndInit();
			((ISupportInitialize)(this.mPrecondEvalComboBox)).EndInit();
			((ISupportInitialize)(this.mRunModeComboBox)).EndInit();
			((ISupportInitialize)(this.mUnloadOptionComboBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}


        /// <summary>
        /// The base class is initialized first, and the error texts are translated before any
        /// refresh can use them.
        /// </summary>
        protected override void Initialize()
        {
			base.Initialize();
			
			mSeqCallLoadOptionErrorText = Translator.Translate("SEQCALL_LOAD_OPTION_ERROR_TEXT");
			mSeqFileLoadOptionErrorText = Translator.Translate("SEQFILE_LOAD_OPTION_ERROR_TEXT");
			mSeqFileUnloadOptionErrorText = Translator.Translate("SEQFILE_UNLOAD_OPTION_ERROR_TEXT");

			mErrorProvider.Initialize(Translator);
			// Both warning icons sit at the left edge of their combos, with no padding.
			mErrorProvider.SetIconAlignment(mLoadOptionComboBox, ErrorIconAlignment.MiddleLeft);
			mErrorProvider.SetIconAlignment(mUnloadOptionComboBox, ErrorIconAlignment.MiddleLeft);
			mErrorProvider.SetIconPadding(mLoadOptionComboBox, 0);
			mErrorProvider.SetIconPadding(mUnloadOptionComboBox, 0);

			// Combo names specifies the pre-translated strings to use to fill the combo			
            mLoadOptionComboBox.Initialize(EnumerationInfo.GetStepModuleLoadOptions());
			// The two module option lists are fetched again in RefreshErrorProviders to map an
			// enum value back to its display text.
			mUnloadOptionComboBox.Initialize(EnumerationInfo.GetStepModuleUnloadOptions());
			mWindowActivationComboBox.Initialize(EnumerationInfo.GetWindowActivationOptions());
			mResultRecordingOptionComboBox.Initialize(EnumerationInfo.GetResultRecordingOptions());
			mRunModeComboBox.Initialize(EnumerationInfo.GetRunModes());
			mPrecondEvalComboBox.Initialize(EnumerationInfo.GetEvalPrecondOptions());
			mSeqCallTraceSettingComboBox.Initialize(EnumerationInfo.GetSeqCallTraceSettings());

			// Every control except the trace combo and the ignore-termination checkbox is bound to
			// a StepCollection specifier. Those two are bound to SequenceCallModuleCollection
			// specifiers instead.
			mLoadOptionComboBox.PropertySpecifier = StepCollection.ModuleLoadOptionSpecifier;
			mUnloadOptionComboBox.PropertySpecifier = StepCollection.ModuleUnloadOptionSpecifier;
			mWindowActivationComboBox.PropertySpecifier = StepCollection.WindowActivationSpecifier;
			mRunModeComboBox.PropertySpecifier = StepCollection.RunModeSpecifier;
			mPrecondEvalComboBox.PropertySpecifier = StepCollection.EvalPrecondForInteractiveExecutionSpecifier;
			mResultRecordingOptionComboBox.PropertySpecifier = StepCollection.ResultRecordingOptionSpecifier;
			mStepFailCauseSeqFailCheckBox.PropertySpecifier = StepCollection.StepFailCausesSequenceFailSpecifier;
			mIgnoreRuntimeErrorCheckBox.PropertySpecifier = StepCollection.IgnoreRTESpecifier;
			mSeqCallTraceSettingComboBox.PropertySpecifier = SequenceCallModuleCollection.TraceSettingSpecifier;
			mIgnoreTerminationCheckBox.PropertySpecifier = SequenceCallModuleCollection.IgnoreTerminationSpecifier;
		}


		protected override void RegisterForGotoLocation()
		{
            // This method registers the controls on the panel that we be searchable by gosub location. This information
            // is used by the goto feature of the Step Settings window.
			RegisterControlForGotoLocation(mLoadOptionComboBox);
			RegisterControlForGotoLocation(mUnloadOptionComboBox);
			RegisterControlForGotoLocation(mWindowActivationComboBox);
			RegisterControlForGotoLocation(mRunModeComboBox);
			RegisterControlForGotoLocation(mPrecondEvalComboBox);
			RegisterControlForGotoLocation(mResultRecordingOptionComboBox);
			RegisterControlForGotoLocation(mStepFailCauseSeqFailCheckBox);
			RegisterControlForGotoLocation(mIgnoreRuntimeErrorCheckBox);
			RegisterControlForGotoLocation(mSeqCallTraceSettingComboBox);
			RegisterControlForGotoLocation(mIgnoreTerminationCheckBox);
		}


		protected override void RefreshContents(StepSettingsPanel.RefreshReasons refreshReason)
		{
            // refreshReason is a flag which indicates all the possible events that might be causing the panel to be
            // updated.

			RefreshErrorProviders();

			// Try to refresh all the controls first, regardless of what the reason is
			mLoadOptionComboBox.RefreshControlValue();
			mUnloadOptionComboBox.RefreshControlValue();
			mWindowActivationComboBox.RefreshControlValue();
			mRunModeComboBox.RefreshControlValue();
			mPrecondEvalComboBox.RefreshControlValue();
			mResultRecordingOptionComboBox.RefreshControlValue();
			mStepFailCauseSeqFailCheckBox.RefreshControlValue();
			mIgnoreRuntimeErrorCheckBox.RefreshControlValue();

			// The following two controls are only visible for SeqCall steps.
			SequenceCallModuleCollection moduleCollection = SelectedSteps.Modules as SequenceCallModuleCollection;
			// The cast yields null whenever the selected modules are not a
			// SequenceCallModuleCollection, and that hides the sequence call label, combo and
			// checkbox.
			bool areSeqCallSettingsVisible = (moduleCollection != null);
			
			mSeqCallTraceSettingLabel.Visible = areSeqCallSettingsVisible;
			mSeqCallTraceSettingComboBox.Visible = areSeqCallSettingsVisible;
			mIgnoreTerminationCheckBox.Visible = areSeqCallSettingsVisible;

			if (areSeqCallSettingsVisible) 
			{
				// Only visible sequence call controls are refreshed, so their specifiers are never
				// read for other kinds of step.
				mSeqCallTraceSettingComboBox.RefreshControlValue();
				mIgnoreTerminationCheckBox.RefreshControlValue();
			}
		}

		/// <summary>
		/// Works out the warning text for the load and unload combos and sets both on every call,
		/// so an earlier warning is overwritten. Example: if the file's load option differs from
		/// mlFileLoadOption and the steps' value is null or a different option, the load text
		/// becomes the file warning with that option's display text in place of "%1".
		/// </summary>
		private void RefreshErrorProviders()
		{
			string loadErrorText = string.Empty; 
			string unloadErrorText = string.Empty; 

			// When no step is selected, both texts stay empty.
			if( SelectedSteps.Count > 0 )
			{
				API.Sequence sequence = SelectedSteps.SequenceAccessor.Value as API.Sequence;
				API.SequenceFile sequenceFile = sequence.SequenceFile;

				// The steps are compared only when the file's option differs from
				// mlFileLoadOption, and a null steps' value counts as a mismatch.
				if (sequenceFile.ModuleLoadOption != API.ModuleLoadOptions.mlFileLoadOption)
				{
					object moduleLoadOption = SelectedSteps.ModuleLoadOptionAccessor.Value;

					if (moduleLoadOption == null || (API.ModuleLoadOptions)moduleLoadOption != sequenceFile.ModuleLoadOption)
					{
						string moduleLoadOptionString = null;


						// If no item matches, the string stays null, and Replace with a null value
						// simply removes "%1".
						foreach (EnumerationItem enumItem in EnumerationInfo.GetStepModuleLoadOptions())
						{
							if ((API.ModuleLoadOptions)enumItem.EnumValue == sequenceFile.ModuleLoadOption)
							{
								moduleLoadOptionString = enumItem.DisplayText;
								break;
							}
						}

						loadErrorText = mSeqFileLoadOptionErrorText.Replace("%1", moduleLoadOptionString);
					}
				}

				// The unload check follows the same pattern as the load check, using the unload
				// enumeration and its error text.
				if (sequenceFile.ModuleUnloadOption != API.ModuleUnloadOptions.muFileUnloadOption)
				{
					object moduleUnloadOption = SelectedSteps.ModuleUnloadOptionAccessor.Value;

					if (moduleUnloadOption == null || (API.ModuleUnloadOptions)moduleUnloadOption != sequenceFile.ModuleUnloadOption)
					{
						string moduleUnloadOptionString = null;

						foreach (EnumerationItem enumItem in EnumerationInfo.GetStepModuleUnloadOptions())
						{
							if ((API.ModuleUnloadOptions)enumItem.EnumValue == sequenceFile.ModuleUnloadOption)
							{
								moduleUnloadOptionString = enumItem.DisplayText;
								break;
							}
						}

						unloadErrorText = mSeqFileUnloadOptionErrorText.Replace("%1", moduleUnloadOptionString);
					}
				}

				//Also warn the user if load option is set to gloaball for any sequence call steps that use post expression operator.
				if (string.IsNullOrEmpty(loadErrorText))
				{
					//if any sequence call steps use post expression operator warn the user.
					//When using "post expr operator" + "Global" load option, it might lead to unexpected evaluation ordering
					bool hasSequenceCallStepsWithPostExprOperator = false;
					foreach (API.Step step in SelectedSteps)
					{
						// Only sequence call steps whose own load option is global are
						// inspected; one match is enough to warn, so the loop stops early.
						if (step.IsSequenceCall 
                            && step.ModuleLoadOption == API.ModuleLoadOptions.mlGlobalModuleLoadOption)
						{
							AdapterAPI.SequenceCallModule seqCallModule = step.Module as AdapterAPI.SequenceCallModule;
							// A step matches when its sequence is chosen by expression, or when
							// its multithreading option equals the constant and its host is chosen
							// by expression.
							if (seqCallModule.SpecifyByExpression
                                || ((int)seqCallModule.MultithreadingAndRemoteExecOption == SpecifyHostBySettingWhenStepExecutes
                                && seqCallModule.SpecifyHostByExpression) )
							{
								hasSequenceCallStepsWithPostExprOperator = true;
								break;
							}
						}
					}
					if (hasSequenceCallStepsWithPostExprOperator )
					{
						//warn about using these two settings together							
						loadErrorText = mSeqCallLoadOptionErrorText;
					}
				}
			}

			// Passing an empty text is how the warnings are cleared on these calls.
			mErrorProvider.SetError(mLoadOptionComboBox, loadErrorText, true);
			mErrorProvider.SetError(mUnloadOptionComboBox, unloadErrorText, true);
		}


		/// <summary>
		/// A newly committed load option can create or clear a mismatch, so both warnings are
		/// recomputed.
		/// </summary>
		private void mLoadOptionComboBox_CommittedValue(object sender, EventArgs e)
		{
			RefreshErrorProviders();
		}


		/// <summary>
		/// A newly committed unload option can also change the mismatch result, so both warnings
		/// are recomputed.
		/// </summary>
		private void mUnloadOptionComboBox_CommittedValue(object sender, EventArgs e)
		{
			RefreshErrorProviders();
		}


		#region IHelpSupport Members

		public string HelpFilePath
		{
			get
			{
				return string.Empty; // In SeqEdit serves to explicitly disable the help.
			}
		}

		/// <summary>
		/// A fixed help topic identifier, returned together with the empty help path.
		/// </summary>
		public int HelpID
		{
			get
			{
				return 9171;
			}
		}

		#endregion
	}
}
