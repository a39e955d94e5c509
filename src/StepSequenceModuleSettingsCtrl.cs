/*
 * Edits the sequence-call settings of the selected steps: which sequence file, model and sequence
 * are called, how the call runs (an execution option plus a modeless advanced settings form),
 * whether a parameter prototype is used, and a grid of the call's parameters. Child controls
 * commit their values into the selection's module accessors, and their handlers then invoke
 * LoadPrototypeInvoker and refresh. RefreshContents clears cached accessor data, may resolve files
 * on a background worker, and ends in UpdatePanel and UpdateParameters, which set the single error
 * icon next to the sequence box. The static ModuleUtilities holds the engine given in Initialize
 * and resolves client and model files, which it exposes as read-only computed specifiers. Nested
 * classes bind the parameter rows and map lookup strings under TS.SData.ActualArgs back to grid
 * rows.
 */
using System;
using System.Windows.Forms;
using System.Reflection;

using DragonNet;

using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using NationalInstruments.TestStand.SeqEdit.Support;
using ModuleUI;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.Interop.UI;
using System.ComponentModel;

namespace SeqEdit
{
	/// <summary>
	/// Summary description for StepSequenceModuleSettingsCtrl.
	/// </summary>
	internal class StepSequenceModuleSettingsCtrl : StepModuleSettingsCtrlBase, IHelpSupport
	{
		private NationalInstruments.TestStand.SeqEdit.Support.TSPanel mTopPanel;
		private SeqCallSequenceControl mSequenceControl;
		private SeqCallModelControl mModelControl;
		private SeqCallFileControl mSeqFileControl;
		private TSPanel mOptionsPanel;
		private TSCheckBox mSpecifyByExprCheckBox;
		private TSCheckBox mUseCurrentFileCheckBox;
		private TSLabel mExecutionOptionsLabel;
		private NationalInstruments.TestStand.SeqEdit.Support.TSComboBox mExecutionOptionsComboBox;
		private PropertyPanelControl mParametersPropertyPanelControl;
		/// <summary>
		/// Created in InitializeParameterPanel. It owns the cell binders for every ColumnId and
		/// fills mParametersPropertyPanelControl from Modules.Parameters.
		/// </summary>
		private SeqCallPropertyPanelManager mParameterPanelManager;
		private TSCheckBox mUsePrototypeCheckBox;
		/// <summary>
		/// Drives the one error icon beside the sequence combo box. UpdateParameters sets its text,
		/// and mErrorProvider_Press reacts when the icon is pressed.
		/// </summary>
		private TSErrorProvider mErrorProvider;
		private TSButton mLoadPrototypeButton;
		private TSButton mExecutionOptionsButton;
		/// <summary>
		/// Handle returned by NewModelessForm in Initialize and passed to ShowForm and
		/// RefreshModelessForm, so it only has meaning after Initialize has run.
		/// </summary>
		private int mExecutionOptionsFormId;
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Ids shared by the grid columns and the cell binders. InitializeParameterPanel adds seven
		/// of them as visible columns; DefaultValue and Empty are registered only as cells, and
		/// SeqCallRowData swaps DefaultValue in for Value on rows that use the default.
		/// </summary>
		public enum ColumnId
		{
			Name,
			Type,
			Default,
			Value,
			Pass,
			DefaultValue,
			Log,
			Comment,
			Empty
		}

		/// <summary>
		/// The three sub-control subscriptions must come after InitializeComponent, which creates
		/// those controls. The other child controls get their handlers inside InitializeComponent
		/// itself.
		/// </summary>
		public StepSequenceModuleSettingsCtrl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			mSeqFileControl.PathControl.CommittedValue += new EventHandler( this.SeqFilePathControl_CommittedValue );
			mModelControl.PathControl.CommittedValue += new EventHandler( this.ModelPathControl_CommittedValue );
			mSequenceControl.ComboBox.CommittedValue += new EventHandler( this.SequenceComboBox_CommittedValue );
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer container is released here; the child controls are disposed
			// through base.Dispose.
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Builds the layout. A top panel docked Top holds the file, model and sequence rows
		/// (stacked by Dock order) and a right-docked options panel, and the parameter grid fills
		/// the remaining space below.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StepSequenceModuleSettingsCtrl));
			this.mParametersPropertyPanelControl = new NationalInstruments.TestStand.SeqEdit.Support.PropertyPanelControl();
			this.mTopPanel = new NationalInstruments.TestStand.SeqEdit.Support.TSPanel();
			this.mSequenceControl = new SeqCallSequenceControl();
			this.mModelControl = new SeqCallModelControl();
			this.mSeqFileControl = new SeqCallFileControl();
			this.mOptionsPanel = new NationalInstruments.TestStand.SeqEdit.Support.TSPanel();
			this.mLoadPrototypeButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
			this.mExecutionOptionsButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
			this.mUsePrototypeCheckBox = new NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox();
			this.mExecutionOptionsComboBox = new NationalInstruments.TestStand.SeqEdit.Support.TSComboBox();
			this.mExecutionOptionsLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
			this.mUseCurrentFileCheckBox = new NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox();
			this.mSpecifyByExprCheckBox = new NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox();
			this.mErrorProvider = new NationalInstruments.TestStand.SeqEdit.Support.TSErrorProvider(this.components);
			this.mTopPanel.SuspendLayout();
			this.mOptionsPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.mExecutionOptionsComboBox)).BeginInit();
			this.SuspendLayout();
			// 
			// mParametersPropertyPanelControl
			// 
			this.mParametersPropertyPanelControl.BackColor = System.Drawing.SystemColors.Window;
			this.mParametersPropertyPanelControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mParametersPropertyPanelControl.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.mParametersPropertyPanelControl.Location = new System.Drawing.Point(0, 104);
			this.mParametersPropertyPanelControl.Name = "mParametersPropertyPanelControl";
			this.mParametersPropertyPanelControl.ScrollPosition = new System.Drawing.Point(0, 0);
			this.mParametersPropertyPanelControl.Size = new System.Drawing.Size(752, 126);
			this.mParametersPropertyPanelControl.TabIndex = 6;
			// 
			// mTopPanel
			// 
			this.mTopPanel.Controls.Add(this.mSequenceControl);
			this.mTopPanel.Controls.Add(this.mModelControl);
			this.mTopPanel.Controls.Add(this.mSeqFileControl);
			this.mTopPanel.Controls.Add(this.mOptionsPanel);
			this.mTopPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.mTopPanel.Location = new System.Drawing.Point(0, 0);
			this.mTopPanel.Name = "mTopPanel";
			this.mTopPanel.Size = new System.Drawing.Size(735, 104);
			this.mTopPanel.TabIndex = 5;
			// 
			// mSequenceControl
			// 
			this.mSequenceControl.BackColor = System.Drawing.Color.Transparent;
			this.mSequenceControl.Dock = System.Windows.Forms.DockStyle.Top;
			this.mSequenceControl.Location = new System.Drawing.Point(0, 72);
			this.mSequenceControl.Name = "mSequenceControl";
			this.mSequenceControl.Size = new System.Drawing.Size(493, 30);
			this.mSequenceControl.TabIndex = 7;
			// 
			// mModelControl
			// 
			this.mModelControl.BackColor = System.Drawing.Color.Transparent;
			this.mModelControl.Dock = System.Windows.Forms.DockStyle.Top;
			this.mModelControl.Location = new System.Drawing.Point(0, 48);
			this.mModelControl.Name = "mModelControl";
			this.mModelControl.Size = new System.Drawing.Size(493, 24);
			this.mModelControl.TabIndex = 6;
			// 
			// mSeqFileControl
			// 
			this.mSeqFileControl.BackColor = System.Drawing.Color.Transparent;
			this.mSeqFileControl.Dock = System.Windows.Forms.DockStyle.Top;
			this.mSeqFileControl.Location = new System.Drawing.Point(0, 0);
			this.mSeqFileControl.Name = "mSeqFileControl";
			this.mSeqFileControl.Size = new System.Drawing.Size(493, 48);
			this.mSeqFileControl.TabIndex = 5;
			// 
			// mOptionsPanel
			// 
			this.mOptionsPanel.BackColor = System.Drawing.Color.Transparent;
			this.mOptionsPanel.Controls.Add(this.mLoadPrototypeButton);
			this.mOptionsPanel.Controls.Add(this.mExecutionOptionsButton);
			this.mOptionsPanel.Controls.Add(this.mUsePrototypeCheckBox);
			this.mOptionsPanel.Controls.Add(this.mExecutionOptionsComboBox);
			this.mOptionsPanel.Controls.Add(this.mExecutionOptionsLabel);
			this.mOptionsPanel.Controls.Add(this.mUseCurrentFileCheckBox);
			this.mOptionsPanel.Controls.Add(this.mSpecifyByExprCheckBox);
			this.mOptionsPanel.Dock = System.Windows.Forms.DockStyle.Right;
			this.mOptionsPanel.Location = new System.Drawing.Point(493, 0);
			this.mOptionsPanel.Name = "mOptionsPanel";
			this.mOptionsPanel.Size = new System.Drawing.Size(242, 104);
			this.mOptionsPanel.TabIndex = 8;
			// 
			// mLoadPrototypeButton
			// 
			this.mLoadPrototypeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mLoadPrototypeButton.CommandDescription = "CHANGE_LOAD_PROTOTYPE";
			this.mLoadPrototypeButton.ImageIndex = 1;
			this.mLoadPrototypeButton.Location = new System.Drawing.Point(212, 78);
			this.mLoadPrototypeButton.MaximumSize = new System.Drawing.Size(24, 24);
			this.mLoadPrototypeButton.MinimumSize = new System.Drawing.Size(24, 24);
			this.mLoadPrototypeButton.Name = "mLoadPrototypeButton";
			this.mLoadPrototypeButton.Size = new System.Drawing.Size(24, 24);
			this.mLoadPrototypeButton.TabIndex = 7;
			this.mLoadPrototypeButton.Text = "L";
			this.mLoadPrototypeButton.ToolTipText = "TOOLTIP_LOAD_PROTOTYPE";
			this.mLoadPrototypeButton.UseVisualStyleBackColor = true;
			this.mLoadPrototypeButton.Click += new System.EventHandler(this.mLoadPrototypeButton_Click);
			// 
			// mExecutionOptionsButton
			// 
			this.mExecutionOptionsButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mExecutionOptionsButton.CommandDescription = "CHANGE_EXECUTION_OPTIONS";
			this.mExecutionOptionsButton.ImageIndex = 0;
			this.mExecutionOptionsButton.Location = new System.Drawing.Point(212, 53);
			this.mExecutionOptionsButton.MaximumSize = new System.Drawing.Size(24, 24);
			this.mExecutionOptionsButton.MinimumSize = new System.Drawing.Size(24, 24);
			this.mExecutionOptionsButton.Name = "mExecutionOptionsButton";
			this.mExecutionOptionsButton.Size = new System.Drawing.Size(24, 24);
			this.mExecutionOptionsButton.TabIndex = 4;
			this.mExecutionOptionsButton.Text = "S";
			this.mExecutionOptionsButton.ToolTipText = "TOOLTIP_CONFIGURE_EXECUTION_OPTIONS";
			this.mExecutionOptionsButton.UseVisualStyleBackColor = true;
			this.mExecutionOptionsButton.Click += new System.EventHandler(this.mExecutionOptionsButton_Click);
			// 
			// mUsePrototypeCheckBox
			// 
			this.mUsePrototypeCheckBox.CommandDescription = "CHANGE_USE_PROTOTYPE";
			this.mUsePrototypeCheckBox.Location = new System.Drawing.Point(8, 83);
			this.mUsePrototypeCheckBox.Name = "mUsePrototypeCheckBox";
			this.mUsePrototypeCheckBox.Size = new System.Drawing.Size(120, 17);
			this.mUsePrototypeCheckBox.TabIndex = 5;
			this.mUsePrototypeCheckBox.Text = "USE_PROTOTYPE";
			this.mUsePrototypeCheckBox.UseVisualStyleBackColor = true;
			this.mUsePrototypeCheckBox.CommittedValue += new System.EventHandler(this.mUsePrototypeCheckBox_CommittedValue);
			// 
			// mExecutionOptionsComboBox
			// 
			this.mExecutionOptionsComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
							| System.Windows.Forms.AnchorStyles.Right)));
			this.mExecutionOptionsComboBox.CommandDescription = "CHANGE_EXECUTION_OPTIONS";
			this.mExecutionOptionsComboBox.Label = this.mExecutionOptionsLabel;
			this.mExecutionOptionsComboBox.Location = new System.Drawing.Point(8, 58);
			this.mExecutionOptionsComboBox.Name = "mExecutionOptionsComboBox";
			this.mExecutionOptionsComboBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mExecutionOptionsComboBox.OcxState")));
			this.mExecutionOptionsComboBox.Size = new System.Drawing.Size(198, 19);
			this.mExecutionOptionsComboBox.TabIndex = 3;
			this.mExecutionOptionsComboBox.CommittedValue += new System.EventHandler(this.mExecutionOptionsComboBox_CommittedValue);
			// 
			// mExecutionOptionsLabel
			// 
			this.mExecutionOptionsLabel.Location = new System.Drawing.Point(6, 43);
			this.mExecutionOptionsLabel.Name = "mExecutionOptionsLabel";
			this.mExecutionOptionsLabel.Size = new System.Drawing.Size(123, 13);
			this.mExecutionOptionsLabel.TabIndex = 2;
			this.mExecutionOptionsLabel.Text = "EXECUTION_OPTIONS";
			// 
			// mUseCurrentFileCheckBox
			// 
			this.mUseCurrentFileCheckBox.CommandDescription = "CHANGE_USE_CURRENT_FILE";
			this.mUseCurrentFileCheckBox.Location = new System.Drawing.Point(8, 24);
			this.mUseCurrentFileCheckBox.Name = "mUseCurrentFileCheckBox";
			this.mUseCurrentFileCheckBox.Size = new System.Drawing.Size(135, 17);
			this.mUseCurrentFileCheckBox.TabIndex = 1;
			this.mUseCurrentFileCheckBox.Text = "USE_CURRENT_FILE";
			this.mUseCurrentFileCheckBox.UseVisualStyleBackColor = true;
			this.mUseCurrentFileCheckBox.CommittingValue += new System.ComponentModel.CancelEventHandler(this.mUseCurrentFileCheckBox_CommittingValue);
			this.mUseCurrentFileCheckBox.CommittedValue += new System.EventHandler(this.UseCurrentFileCheckBox_CommittedValue);
			// 
			// mSpecifyByExprCheckBox
			// 
			this.mSpecifyByExprCheckBox.CommandDescription = "CHANGE_SPECIFY_BY_EXPR";
			this.mSpecifyByExprCheckBox.Location = new System.Drawing.Point(8, 4);
			this.mSpecifyByExprCheckBox.Name = "mSpecifyByExprCheckBox";
			this.mSpecifyByExprCheckBox.Size = new System.Drawing.Size(172, 17);
			this.mSpecifyByExprCheckBox.TabIndex = 0;
			this.mSpecifyByExprCheckBox.Text = "SPECIFY_BY_EXPRESSIONS";
			this.mSpecifyByExprCheckBox.UseVisualStyleBackColor = true;
			this.mSpecifyByExprCheckBox.CommittedValue += new System.EventHandler(this.SpecifyByExprCheckBox_CommittedValue);
			// 
			// mErrorProvider
			// 
			this.mErrorProvider.BlinkingRate = 250;
			this.mErrorProvider.CommandDescription = "CHANGE_RESOLVE_PROTOTYPE";
			this.mErrorProvider.ControlName = "mErrorProvider";
			this.mErrorProvider.Press += new System.EventHandler(this.mErrorProvider_Press);
			// 
			// StepSequenceModuleSettingsCtrl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScrollMinSize = new System.Drawing.Size(565, 174);
			this.Controls.Add(this.mParametersPropertyPanelControl);
			this.Controls.Add(this.mTopPanel);
			this.Name = "StepSequenceModuleSettingsCtrl";
			this.ResourceStringCategory = "STEP_MODULE_SEQUENCE_SETTINGS";
			this.Size = new System.Drawing.Size(735, 230);
			this.mTopPanel.ResumeLayout(false);
			this.mOptionsPanel.ResumeLayout(false);
			this.mOptionsPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.mExecutionOptionsComboBox)).EndInit();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Order matters here. ModuleUtilities receives the engine before any sub-control or
		/// refresh can resolve files through it, and InitializeParameterPanel creates
		/// mParameterPanelManager, which RefreshContents later uses. The button captions set in the
		/// designer are cleared and replaced by images.
		/// </summary>
		protected override void Initialize()
		{
			mModelControl.PathControl.UseProcessModelMRUList = true;
			mExecutionOptionsButton.Text = "";
			mExecutionOptionsButton.Image = TSImages.ImageList.Images[@"NI_SequenceEditor\StepSettings\ni_advance.ico"];
			mLoadPrototypeButton.Text = "";
			mLoadPrototypeButton.Image = TSImages.ImageList.Images[@"NI_SequenceEditor\StepSettings\ni_Load.ico"];
			base.Initialize();
			ModuleUtilities.Initialize(Engine);
			mErrorProvider.Initialize(Translator);
			mErrorProvider.SetIconAlignment(mSequenceControl.ComboBox, ErrorIconAlignment.MiddleLeft);
			mErrorProvider.SetIconPadding(mSequenceControl.ComboBox, 0);

			// The advanced settings form is created once. Its delegate decides per selection
			// whether the form applies, and AdvanceSettingsPanelAppliesToSelectedSteps limits that
			// to steps whose execution option is something other than none.
			mExecutionOptionsFormId = NewModelessForm("SEQUENCE_CALL_ADVANCE_SETTINGS", typeof(SeqAdvanceSettingsPanel),
				new PropertyLocationTable.BoolDelegate(AdvanceSettingsPanelAppliesToSelectedSteps));

			InitializeParameterPanel();
			mSeqFileControl.Initialize(this);
			mModelControl.Initialize(this);
			mSequenceControl.Initialize(this);
			mExecutionOptionsComboBox.Initialize(EnumerationInfo.GetSeqCallMultithreadOptions());
			// These specifiers tie each option control to a module property. RefreshContents later
			// calls RefreshControlValue on each control to reload its value from the selection.
			mUseCurrentFileCheckBox.PropertySpecifier = SequenceCallModuleCollection.UseCurrentFileSpecifier;
			mSpecifyByExprCheckBox.PropertySpecifier = SequenceCallModuleCollection.SpecifyByExpressionSpecifier;
			mExecutionOptionsComboBox.PropertySpecifier = SequenceCallModuleCollection.MultithreadingAndRemoteExecOptionSpecifier;
			mUsePrototypeCheckBox.PropertySpecifier = SequenceCallModuleCollection.UseSequenceParameterPrototypeSpecifier;
		}

		/// <summary>
		/// Goto filter for the sequence combo box. It is true only when specify-by-expression reads
		/// as a single bool for the whole selection and that bool is false; if TryGetValue fails,
		/// neither this filter nor CanGotoSequenceExpr matches.
		/// </summary>
		private bool CanGotoSequence(StepCollection selectedSteps)
		{
			bool v;
			IPropertyValueAccessor accessor;

			accessor = selectedSteps.GetPropertyAccessor(mSpecifyByExprCheckBox.PropertySpecifier);

			return (accessor.TryGetValue(out v) && !v);
		}


		/// <summary>
		/// Mirror of CanGotoSequence for the expression text box. It is true only when
		/// specify-by-expression reads as true.
		/// </summary>
		private bool CanGotoSequenceExpr(StepCollection selectedSteps)
		{
			bool v;
			IPropertyValueAccessor accessor;

			accessor = selectedSteps.GetPropertyAccessor(mSpecifyByExprCheckBox.PropertySpecifier);

			return (accessor.TryGetValue(out v) && v);
		}

		/// <summary>
		/// Maps each bound control to its property so that a find or goto request can select it.
		/// The combo box and the expression box for the sequence are gated by the two CanGoto
		/// delegates, so only the one that matches the current mode is chosen. The execution
		/// options combo box is registered by an explicit lookup string.
		/// </summary>
		protected override void RegisterForGotoLocation()
		{
			RegisterControlForGotoLocation(mSeqFileControl.PathControl as IPropertyBindable);
			RegisterControlForGotoLocation(mSeqFileControl.ExprTextBox as IPropertyBindable);
			RegisterControlForGotoLocation(mModelControl.PathControl as IPropertyBindable);
			RegisterControlForGotoLocation(mModelControl.ExprTextBox as IPropertyBindable);
			RegisterControlForGotoLocation(mSequenceControl.ComboBox as IPropertyBindable, new PropertyLocationTable.BoolDelegate(CanGotoSequence));
			RegisterControlForGotoLocation(mSequenceControl.ExprTextBox as IPropertyBindable, new PropertyLocationTable.BoolDelegate(CanGotoSequenceExpr));
			RegisterControlForGotoLocation(mParameterPanelManager as ISupportsFindLocation);
			RegisterControlForGotoLocation(mUseCurrentFileCheckBox as IPropertyBindable);
			RegisterControlForGotoLocation(mSpecifyByExprCheckBox as IPropertyBindable);
			RegisterControlForGotoLocation("TS.SData.ThreadOpt", PropertyObjectElements.PropObj_Value, mExecutionOptionsComboBox);
			RegisterControlForGotoLocation(mUsePrototypeCheckBox as IPropertyBindable);
		}

		/// <summary>
		/// Reloads the whole panel from the selection. Steps in order: drop cached file lookups,
		/// point the grid at the edit context, drop parameter caches, possibly start the background
		/// file load, reload the option controls, then UpdatePanel.
		/// </summary>
		protected override void RefreshContents(StepSettingsPanel.RefreshReasons refreshReason)
		{
            // NOTE: A workaround to refresh the 'sequence file' & 'file path to  model' later.
            //This property (SeqFile, Model) is cached & it will not be refreshed even if the underlying SeqFile OR 'model sequnce file'
            //is changed. We request to clear for fetching the latest value.
            SelectedSteps.GetPropertyAccessor(ModuleUtilities.ClientSequenceFilePropertySpecifier).ClearCachedData();
            SelectedSteps.GetPropertyAccessor(ModuleUtilities.ModelSequenceFilePropertySpecifier).ClearCachedData();

            mParametersPropertyPanelControl.Context = SelectedSteps.EditManager.EditContext as PropertyObject;

			bool usePrototype;
			// When the prototype flag can't be read or is true, the incompatibility flag and the
			// parameter list are both cleared so they are rebuilt. Otherwise only each parameter's
			// Log cell value is cleared, and the rows are kept.
			if (!Modules.UseSequenceParameterPrototypeAccessor.TryGetValue(out usePrototype) || usePrototype)
			{
				Modules.IsPrototypeIncompatibleAccessor.ClearCachedData();
				Modules.Parameters.ClearCachedData();
			}
			else
			{
				PropertyPanelCellBinder logBinder = mParameterPanelManager.GetPropertyPanelCell(ColumnId.Log) as PropertyPanelCellBinder;

				for (int i = 0; i < Modules.Parameters.Count; i++)
					Modules.Parameters[i].GetPropertyAccessor(logBinder.PropertySpecifier).ClearCachedData();
			}

			// Only a newly loaded selection triggers the background load, and only when
			// NeedToLoadSequenceFileInSeparateThread finds a literal, non-empty path. The grid is
			// emptied and the controls disabled until OnBackgroundWorkCompleted or
			// OnBackgroundWorkException re-enables them; the worker gets a copy of the selected
			// objects.
			if ((refreshReason & (StepSettingsPanel.RefreshReasons)(RefreshReasons.LoadedNewSelectedSteps)) != 0
				&& NeedToLoadSequenceFileInSeparateThread)
			{
				mParameterPanelManager.ClearContents();
				EnableControls(false);
				StartBackgroundWorker(SelectedSteps.SelectedObjects.GetCopy());
			}
			else
				EnableControls(true);

			// These run after the possible disable above. UpdatePrototypeControls comes after
			// them, so its Enabled value for mUsePrototypeCheckBox replaces the one EnableControls
			// gave it.
			mUseCurrentFileCheckBox.RefreshControlValue();
			mExecutionOptionsComboBox.RefreshControlValue();
			mSpecifyByExprCheckBox.RefreshControlValue();
			mUsePrototypeCheckBox.RefreshControlValue();
			UpdatePrototypeControls();
			UpdateOptionSettingsButton();

			UpdatePanel();
		}

		/// <summary>
		/// No refresh is started while the edit manager's IsConfirmingIsEditable is true.
		/// </summary>
		public override void RefreshAppearance()
		{
			if (!SelectedSteps.EditManager.IsConfirmingIsEditable)
				RefreshContents();
		}

		/// <summary>
		/// The top panel's height is the larger of the options column and the three stacked rows.
		/// Example with the designer sizes: prototype check box bottom 83+17=100 gives a minimum of
		/// 108, and the rows 48+30+24+8 give 110, so the height becomes 110.
		/// </summary>
		private void ResizePanel()
		{
			int minimumTopPanelHeight = mUsePrototypeCheckBox.Bottom + 8;

			mTopPanel.Height = Math.Max(minimumTopPanelHeight, mSeqFileControl.Height
				+ mSequenceControl.Height + mModelControl.Height + 8);
		}

		/// <summary>
		/// Toggles every input that depends on the loaded file. The two buttons are left to
		/// UpdatePrototypeControls and UpdateOptionSettingsButton, and the grid's ReadOnly is set
		/// to false in both cases.
		/// </summary>
		private void EnableControls(bool enabled)
		{
			mSeqFileControl.EnableControls(enabled);
			mModelControl.EnableControls(enabled);
			mSequenceControl.EnableControls(enabled);
			mSpecifyByExprCheckBox.Enabled = enabled;
			mUsePrototypeCheckBox.Enabled = enabled;
			mExecutionOptionsComboBox.Enabled = enabled;
			mUseCurrentFileCheckBox.Enabled = enabled;
			mParametersPropertyPanelControl.Enabled = enabled;
			mParametersPropertyPanelControl.ReadOnly = false;
		}

		/// <summary>
		/// The advanced settings button is enabled when remote execution, a new thread or a new
		/// execution is selected. A none or null option value disables it. The modeless form is
		/// refreshed each time so that it follows the option.
		/// </summary>
		private void UpdateOptionSettingsButton()
		{
			bool enabled = (UsesRemoteExecution || UsesNewThread || UsesNewExecution);
			mExecutionOptionsButton.Enabled = enabled;
			RefreshModelessForm(mExecutionOptionsFormId);
		}
		public string HelpFilePath
		{
			get { return string.Empty; }
		}

		public int HelpID
		{
			get { return 9306; }
		}

		/// <summary>
		/// The option is read through the collection cast. If the modules are not a
		/// SequenceCallModuleCollection, or the option can't be read, the form does not apply.
		/// </summary>
		private bool AdvanceSettingsPanelAppliesToSelectedSteps(StepCollection selectedSteps)
		{
			bool advanceSettingsApplies = false;

			SequenceCallModuleCollection moduleCollection = selectedSteps.Modules
				as SequenceCallModuleCollection;

			SeqCallMultithreadOptions option;

			if (moduleCollection != null)
			{
				if (moduleCollection.MultithreadingAndRemoteExecOptionAccessor.TryGetValue(out option))
					advanceSettingsApplies = (option != SeqCallMultithreadOptions.seqCallMultithreadNone);
			}

			return advanceSettingsApplies;
		}

		/// <summary>
		/// Returns the negation of the stored prototype flag, and false when the flag can't be
		/// read. Example: a stored false gives true, which UpdatePrototypeControls uses when it
		/// enables the load-prototype button.
		/// </summary>
		private bool UseParameterPrototype
		{
			get
			{
				bool usePrototype;

				if (Modules.UseSequenceParameterPrototypeAccessor.TryGetValue(out usePrototype))
					return !usePrototype;
				else
					return false;
			}
		}

		/// <summary>
		/// Load button needs TS.CanEditModulePrototype, a writable selection, and either an
		/// expression-specified call or a true UseParameterPrototype. Check box needs the same edit
		/// rights and a call not specified by expression. If TS.CanEditModulePrototype can't be
		/// read, it counts as false and both controls are disabled.
		/// </summary>
		private void UpdatePrototypeControls()
		{
			bool isSpecifiedByExpression = this.IsSpecifiedByExpression;
			bool useParameterPrototype = this.UseParameterPrototype;
			bool canEditModulePrototype;

			if (!SelectedSteps.GetPropertyAccessor("TS.CanEditModulePrototype").TryGetValue(out canEditModulePrototype))
				canEditModulePrototype = false;

			mLoadPrototypeButton.Enabled = canEditModulePrototype && (isSpecifiedByExpression || useParameterPrototype)
				&& !SelectedSteps.EditManager.ReadOnly;
			mUsePrototypeCheckBox.Enabled = canEditModulePrototype && !isSpecifiedByExpression
				&& !SelectedSteps.EditManager.ReadOnly;
		}

		/// <summary>
		/// Refreshes the three selector rows first. Then it rebuilds the parameter grid, unless the
		/// worker is still resolving files, and finally resizes the top panel to the rows' new
		/// heights.
		/// </summary>
		private void UpdatePanel()
		{
            mSeqFileControl.RefreshContents();
			mModelControl.RefreshContents();
			mSequenceControl.RefreshContents();

			if (!BackgroundWorkerIsRunning)
				UpdateParameters();

			ResizePanel();
		}

        // ---------------   Background worker functions ------ starts here  -------------------------------
		/// <summary>
		/// Note that this function is called from another thread.
		/// </summary>
		protected override void DoBackgroundWork(StepSettingsPanel.BackgroundWorkArgs workerArgument)
		{
            // Runs on the worker thread with the selection copy made in RefreshContents. For each
            // step it resolves the model file when ModuleUtilities.UsesModel says the call goes
            // through a model, and the client file otherwise, so these lookups run off the UI
            // thread. Cancellation is checked after each step, and the first pending cancel
            // returns at once.
            ISelectedObjects selObjects = workerArgument.Argument as ISelectedObjects;

			foreach (Step step_tmp in selObjects)
			{
				SequenceCallModule scModule = step_tmp.Module as SequenceCallModule;
				SequenceFile file;

				if (ModuleUtilities.UsesModel(scModule)) // indirect call, through file
					file = ModuleUtilities.GetModelSequenceFile(scModule);
				else
					file = ModuleUtilities.GetClientSequenceFile(scModule); // direct call

				if (workerArgument.CancellationPending)
					return;
			}
		}

		/// <summary>
		/// Completion and failure both re-enable the controls and run UpdatePanel. At that point
		/// the worker is no longer running, so UpdatePanel rebuilds the parameters.
		/// </summary>
		protected override void OnBackgroundWorkCompleted(object workerResult)
		{
			EnableControls(true);
			UpdatePanel();
		}

		/// <summary>
		/// A cancelled load leaves the controls in the state they were in.
		/// </summary>
		protected override void OnBackgroundWorkCancelled(object workerResult)
		{
		}

		protected override void OnBackgroundWorkException(Exception exception, object workerResult)
		{
			EnableControls(true);
			UpdatePanel();
		}

		/// <summary>
		/// Exposes the base flag as public. UpdatePanel and UpdateParameters check it to skip
		/// parameter work while files are still loading.
		/// </summary>
		new public bool BackgroundWorkerIsRunning
		{
			get { return base.BackgroundWorkerIsRunning; }
		}
        // ---------------   Background worker functions ------ ends here  -------------------------------

		#region Internal Properties

		private static class ModuleUtilities
		{
			// Members:
			static Engine sEngine;

			/// <summary>
			/// Backing fields for the three specifier properties below. Each is created on first
			/// read and reused after that.
			/// </summary>
			static ClientSequenceFilePropertySpecifierType sClientSequenceFilePropertySpecifier;
			static ModelSequenceFilePropertySpecifierType sModelSequenceFilePropertySpecifier;
			static UsesModelPropertySpecifierType sUsesModelPropertySpecifier;

			/// <summary>
			/// Must run before GetClientSequenceFile or GetModelSequenceFile search for a path,
			/// because both call FindFile on sEngine. A use-current-file call never reaches the
			/// engine.
			/// </summary>
			public static void Initialize(Engine engine)
			{
				sEngine = engine;
			}

			#region Specifier Types
			#region ClientSequenceFilePropertySpecifier Type

			/// <summary>
			/// Read-only computed property whose value for a step is the client sequence file
			/// resolved by ModuleUtilities. Accessors cache that value, which is why
			/// RefreshContents clears their cached data. IsEditable is false, and the write and
			/// undo members throw.
			/// </summary>
			class ClientSequenceFilePropertySpecifierType : SequenceCallModulePropertySpecifier, IPropertySpecifier
			{
				public ClientSequenceFilePropertySpecifierType()
					: base("")
				{
				}

				#region IPropertySpecifier Members

				public object GetValue(object stepObject)
				{
					return ModuleUtilities.GetClientSequenceFile(GetSequenceCallModule(stepObject));
				}

				public object GetDefaultValue(object stepObject)
				{
					return null;
				}

				public bool IsEditable(object stepObject)
				{
					return false;
				}

				public void SetValue(object stepObject, object newValue)
				{
					throw new System.Exception("The method or operation is not implemented.");
				}

				public object GetStateForUndo(object stepObject)
				{
					throw new System.Exception("The method or operation is not implemented.");
				}

				public void RestoreStateForUndo(object stepObject, object stateObject)
				{
					throw new System.Exception("The method or operation is not implemented.");
				}
				#endregion
			}

			#endregion
			#region ModelSequenceFilePropertySpecifier Type

			/// <summary>
			/// Same pattern as the client file specifier, with the value taken from
			/// GetModelSequenceFile.
			/// </summary>
			class ModelSequenceFilePropertySpecifierType : SequenceCallModulePropertySpecifier, IPropertySpecifier
			{
				public ModelSequenceFilePropertySpecifierType()
					: base("")
				{
				}

				#region IPropertySpecifier Members

				public object GetValue(object stepObject)
				{
					return ModuleUtilities.GetModelSequenceFile(GetSequenceCallModule(stepObject));
				}

				public object GetDefaultValue(object stepObject)
				{
					return null;
				}

				public bool IsEditable(object stepObject)
				{
					return false;
				}

				public void SetValue(object stepObject, object newValue)
				{
					throw new System.Exception("The method or operation is not implemented.");
				}

				public object GetStateForUndo(object stepObject)
				{
					throw new System.Exception("The method or operation is not implemented.");
				}

				public void RestoreStateForUndo(object stepObject, object stateObject)
				{
					throw new System.Exception("The method or operation is not implemented.");
				}
				#endregion
			}

			#endregion
			#region UsesModelPropertySpecifier Type

			/// <summary>
			/// Same pattern again, for the bool from UsesModel. The panel's UsesModel and
			/// DoesNotUseModel read this value through the selection.
			/// </summary>
			class UsesModelPropertySpecifierType : SequenceCallModulePropertySpecifier, IPropertySpecifier
			{
				public UsesModelPropertySpecifierType()
					: base("")
				{
				}

				#region IPropertySpecifier Members

				public object GetValue(object stepObject)
				{
					return ModuleUtilities.UsesModel(GetSequenceCallModule(stepObject));
				}

				public object GetDefaultValue(object stepObject)
				{
					return null;
				}

				public bool IsEditable(object stepObject)
				{
					return false;
				}

				public void SetValue(object stepObject, object newValue)
				{
					throw new System.Exception("The method or operation is not implemented.");
				}

				public object GetStateForUndo(object stepObject)
				{
					throw new System.Exception("The method or operation is not implemented.");
				}

				public void RestoreStateForUndo(object stepObject, object stateObject)
				{
					throw new System.Exception("The method or operation is not implemented.");
				}
				#endregion
			}

			#endregion
			#endregion


			// Properties:
			public static IPropertySpecifier ClientSequenceFilePropertySpecifier
			{
				get
				{
					if (sClientSequenceFilePropertySpecifier == null)
						sClientSequenceFilePropertySpecifier = new ClientSequenceFilePropertySpecifierType();

					return sClientSequenceFilePropertySpecifier;
				}
			}

			public static IPropertySpecifier ModelSequenceFilePropertySpecifier
			{
				get
				{
					if (sModelSequenceFilePropertySpecifier == null)
						sModelSequenceFilePropertySpecifier = new ModelSequenceFilePropertySpecifierType();

					return sModelSequenceFilePropertySpecifier;
				}
			}

			public static IPropertySpecifier UsesModelPropertySpecifier
			{
				get
				{
					if (sUsesModelPropertySpecifier == null)
						sUsesModelPropertySpecifier = new UsesModelPropertySpecifierType();

					return sUsesModelPropertySpecifier;
				}
			}

			// Methods:
			public static SequenceFile GetClientSequenceFile(SequenceCallModule module)
			{
				// Resolution rules: UseCurrentFile returns the step's own sequence file, and a
				// call specified by expression returns null. Otherwise the path is searched
				// relative to the containing file with prompting disabled, and a failed search
				// returns null.
				SequenceAdapter adapter = module.AsModule().Adapter as SequenceAdapter;
				SequenceFile containingSequenceFile = module.AsModule().Step.Sequence.SequenceFile;
				SequenceFile file = null;

				if (module.UseCurrentFile)
				{
					file = containingSequenceFile;
				}
				else
				{
					string lSequenceFilePath;
					bool lSequenceFileFound;
					if ( ! module.SpecifyByExpression)
					{
						// The bool that FindFile returns decides whether the found path is loaded
						// through the sequence adapter.
						if (sEngine.FindFile(module.SequenceFilePath, out lSequenceFilePath, out lSequenceFileFound,
							FindFilePromptOptions.FindFile_PromptDisable, FindFileSearchListOptions.FindFile_AddDirToSrchList_Ask,
							false, containingSequenceFile))
						{
							file = adapter.GetSequenceFile(lSequenceFilePath);
						}
					}
				}

				return file;
			}

			public static SequenceFile GetModelSequenceFile(SequenceCallModule module)
			{
				// For the use-current-file option the model path comes from the client file's own
				// model setting; for the specify-model option it comes from a FindFile search of
				// NewExecutionModelPath. searchedForCaller carries the success flag from either
				// source. If it stays false (an unresolved client file, an expression-specified
				// model or any other option) the result is null.
				SequenceAdapter adapter = module.AsModule().Adapter as SequenceAdapter;
				SequenceFile containingSequenceFile = module.AsModule().Step.Sequence.SequenceFile;
				string modelSequenceFilePath = null;
				bool searchedForCaller = false;

				switch (module.NewExecutionModelOption)
				{
					case SeqCallNewExecModelOptions.seqCallNewExecUseCurrentFile:
						{
							SequenceFile clientFile = GetClientSequenceFile(module);

							if (clientFile != null)
								modelSequenceFilePath = clientFile.GetModelAbsolutePath(out searchedForCaller);

						}
						break;
					case SeqCallNewExecModelOptions.seqCallNewExecSpecifyModel:
						{
							if (!module.SpecifyByExpression)
							{
								bool lSequenceFileFound;

								searchedForCaller = sEngine.FindFile(
									module.NewExecutionModelPath, out modelSequenceFilePath, out lSequenceFileFound,
									FindFilePromptOptions.FindFile_PromptDisable, FindFileSearchListOptions.FindFile_AddDirToSrchList_Ask,
									false, containingSequenceFile);
							}
						}
						break;
				}

				if (!searchedForCaller)
					return null;

				return adapter.GetSequenceFile(modelSequenceFilePath);
			}

			/// <summary>
			/// Only a call that starts a new execution can use a model. With the use-current-file
			/// model option, an unresolved client file counts as using a model, and a resolved one
			/// does only if it is a normal file whose model option is not NoModel. The
			/// specify-model option always uses one.
			/// </summary>
			public static bool UsesModel(SequenceCallModule module)
			{
				bool usesModel = false;

				if (module.MultithreadingAndRemoteExecOption == SeqCallMultithreadOptions.seqCallMultithreadNewExecution)
				{
					switch (module.NewExecutionModelOption)
					{
						case SeqCallNewExecModelOptions.seqCallNewExecUseCurrentFile:
							{
								SequenceFile file = GetClientSequenceFile(module);
								if (file == null)
									usesModel = true;
								else
									usesModel = (file.SequenceFileType == SequenceFileTypes.SeqFileType_Normal && file.ModelOption != ModelOptions.ModelOption_NoModel);
							}
							break;
						case SeqCallNewExecModelOptions.seqCallNewExecSpecifyModel:
							{
								usesModel = true;
							}
							break;
					}
				}
				return usesModel;
			}
		}

		/// <summary>
		/// The cast gives null when the selection's modules are of another collection type.
		/// </summary>
		private SequenceCallModuleCollection Modules
		{
			get { return this.SelectedSteps.Modules as SequenceCallModuleCollection; }
		}

		/// <summary>
		/// True only when the file is named by a literal path, not by expression or
		/// use-current-file. Example: path "a.seq" with both flags false gives true, while an empty
		/// or null path gives false. Flags that can't be read count as false here.
		/// </summary>
		private bool NeedToLoadSequenceFileInSeparateThread
		{
			get
			{
				bool loadFile = false;
				if (!this.IsSpecifiedByExpression && !this.UsesCurrentFile)
					loadFile = (this.SequenceFileRelativePath != null)
						&& (this.SequenceFileRelativePath.Length > 0);
				return loadFile;
			}
		}

		/// <summary>
		/// Raw path text from the accessor; null when the value is not a string.
		/// </summary>
		private string SequenceFileRelativePath
		{
			get
			{
				string sequenceFilePath = Modules.SequenceFilePathAccessor.Value as string;
				
				return sequenceFilePath;
			}
		}

		private string NewExecutionModelRelativePath
		{
			get { return Modules.NewExecutionModelPathAccessor.Value as string; }
		}
		#endregion

		/// <summary>
		/// Each of these properties compares the selection's single execution option. A null value
		/// makes every one of them false, DoesNotUseRemoteExecution included.
		/// </summary>
		public bool UsesNone
		{
			get
			{
                object value = Modules.MultithreadingAndRemoteExecOptionAccessor.Value;

                return value != null && (SeqCallMultithreadOptions)value == SeqCallMultithreadOptions.seqCallMultithreadNone;
            }
		}
		public bool UsesNewExecution
		{
			get
			{
                object value = Modules.MultithreadingAndRemoteExecOptionAccessor.Value;

                return value != null && (SeqCallMultithreadOptions)value == SeqCallMultithreadOptions.seqCallMultithreadNewExecution;
            }
		}
		public bool UsesNewThread
		{
			get
			{
				object value = Modules.MultithreadingAndRemoteExecOptionAccessor.Value;

				return (
					value != null && (SeqCallMultithreadOptions)value == SeqCallMultithreadOptions.seqCallMultithreadNewThread
					);
			}
		}
		public bool UsesRemoteExecution
		{
			get
			{
				object value = Modules.MultithreadingAndRemoteExecOptionAccessor.Value;

				return (
					value != null && (SeqCallMultithreadOptions)value == SeqCallMultithreadOptions.seqCallRemoteExecution
					);
			}
		}
		/// <summary>
		/// This is not simply !UsesRemoteExecution. A null option gives false here too, and
		/// SequenceFileIsNotAmbiguous depends on that result.
		/// </summary>
		public bool DoesNotUseRemoteExecution
		{
			get
			{
				object value = Modules.MultithreadingAndRemoteExecOptionAccessor.Value;

				return (value != null && !((SeqCallMultithreadOptions)value == SeqCallMultithreadOptions.seqCallRemoteExecution)
					);
			}
		}
		public bool UsesSpecificModel
		{
			get
			{
				object value = Modules.NewExecutionModelOptionAccessor.Value;

				return (value != null && (SeqCallNewExecModelOptions)value == SeqCallNewExecModelOptions.seqCallNewExecSpecifyModel
					);
			}
		}
		public bool UsesModelOfCurrentFile
		{
			get
			{
				object value = Modules.NewExecutionModelOptionAccessor.Value;

				return (value != null && (SeqCallNewExecModelOptions)value == SeqCallNewExecModelOptions.seqCallNewExecUseCurrentFile
					);
			}
		}

		/// <summary>
		/// IsSpecifiedByExpression and IsNotSpecifiedByExpression are both false when the flag
		/// can't be read as one bool, so neither can be derived from the other. The current-file
		/// pair below works the same way.
		/// </summary>
		public bool IsSpecifiedByExpression
		{
			get
			{
                bool value;

                return (Modules.SpecifyByExpressionAccessor.TryGetValue(out value) && value == true);
			}
		}


		public bool IsNotSpecifiedByExpression
		{
			get
			{
				bool value;

				return (Modules.SpecifyByExpressionAccessor.TryGetValue(out value) && value == false);
			}
		}

		public bool UsesCurrentFile
		{
			get
			{
                bool value;

                return (Modules.UseCurrentFileAccessor.TryGetValue(out value) && value == true);
			}
		}
		public bool DoesNotUseCurrentFile
		{
			get
			{
                bool value;

                return (Modules.UseCurrentFileAccessor.TryGetValue(out value) && value == false);
			}
		}

		public bool SpecifyHostByExpression
		{
			get
			{
				object value = Modules.SpecifyHostByExpressionAccessor.Value;
				return (value != null && (bool)value == true);
			}
		}
		/// <summary>
		/// True for a new execution whose model comes from the client file's setting.
		/// </summary>
		public bool UsesClientModel
		{
			get
			{
                bool value = UsesNewExecution && UsesModelOfCurrentFile;

                return value;
			}
		}
		/// <summary>
		/// Reads ModuleUtilities.UsesModel through the selection's accessor and is true only when
		/// that value reads as true. DoesNotUseModel needs the value to read as false, so both are
		/// false when it can't be read.
		/// </summary>
		public bool UsesModel
		{
			get
			{
                bool value;

                return ((SelectedSteps.GetPropertyAccessor(ModuleUtilities.UsesModelPropertySpecifier).TryGetValue(out value)) && (value == true));
			}
		}
		public bool DoesNotUseModel
		{
			get
			{
				bool value;

				return ((SelectedSteps.GetPropertyAccessor(ModuleUtilities.UsesModelPropertySpecifier).
					TryGetValue(out value) &&
					value == false));
			}
		}

		/// <summary>
		/// Read through the cached accessor, with null when the value is not a SequenceFile.
		/// RefreshContents clears that cache, so the next read resolves the file again.
		/// </summary>
		public SequenceFile GetSequenceFile()
		{
            SequenceFile value = SelectedSteps.GetPropertyAccessor(ModuleUtilities.ClientSequenceFilePropertySpecifier).Value as SequenceFile;

            return value;
		}
		public SequenceFile GetModelSequenceFile()
		{
            SequenceFile value = SelectedSteps.GetPropertyAccessor(ModuleUtilities.ModelSequenceFilePropertySpecifier).Value as SequenceFile;

            return value;
		}
		public string SequenceName
		{
			get
			{
                string value = Modules.SequenceNameAccessor.Value as string;

                return value;
			}
		}

		/// <summary>
		/// Shared by the two handlers that keep use-current-file and remote execution from being
		/// combined.
		/// </summary>
		private void RemoteExecutionWarning()
		{
			MessageBox.Show(Translator.Translate("USE_CURRENT_FILE_AND_REMOTE"),
				Translator.Translate("ENGINE_WARNING_DLG_TITLE", "ENGINE"));
		}

		/// <summary>
		/// Picks the first sequence in the combo box when the stored name is an empty string or
		/// when SequenceNotFound reports it missing. Example: name "" with items MainSeq and Setup
		/// selects index 0 and stores MainSeq. A null name alone does not trigger this, and an
		/// empty list leaves everything unchanged.
		/// </summary>
		private void ChangeSequence()
		{
			bool changeSequence = false;
			object seqName = Modules.SequenceNameAccessor.Value as string;

			if ((seqName != null) && ((string)seqName).Length == 0)
				changeSequence = true;

			if (SequenceNotFound() || changeSequence)
			{
                if (mSequenceControl.ComboBox.Items.Count > 0)
				{
					mSequenceControl.ComboBox.SelectedIndex = 0;
					TSComboBoxItem item = mSequenceControl.ComboBox.Items[0] as TSComboBoxItem;
					Modules.SequenceNameAccessor.SetValue(item.Text);
				}
			}
		}

		private void SetDefaultValuesForNewThread()
		{
			Modules.AutomaticallyWaitForCompletionAccessor.SetValue(true);
			Modules.InitiallySuspendedAccessor.SetValue(false);
			Modules.UseSingleThreadedApartmentAccessor.SetValue(false);
			Modules.StoreActiveXReferenceExprAccessor.SetValue(string.Empty);
		}

		private void SetDefaultValuesForNewExecution()
		{
			Modules.CreateAsInitiallySuspendedAccessor.SetValue(false);
			Modules.InitiallyHiddenAndDisableTracingAccessor.SetValue(false);
			Modules.RestartableAccessor.SetValue(true);
			Modules.CloseWindowWhenDoneAccessor.SetValue(false);
			Modules.UseSingleThreadedApartmentAccessor.SetValue(false);
			Modules.NewExecutionWaitForCompletionAccessor.SetValue(SeqCallWaitForExecOptions.seqCallNewExecWaitAsyncOnExecutionDone);
			Modules.NewExecutionModelOptionAccessor.SetValue(SeqCallNewExecModelOptions.seqCallNewExecUseCurrentFile);
			Modules.NewExecutionTypeMaskExprAccessor.SetValue(string.Empty);
			Modules.StoreActiveXReferenceExprAccessor.SetValue(string.Empty);
			// This setting is an expression string, so the text False is stored rather than a
			// bool.
			Modules.NewExecutionBreakOnEntryExprAccessor.SetValue("False");
		}

		private void SetDefaultValuesForRemoteExecution()
		{
			Modules.SpecifyHostByExpressionAccessor.SetValue(false);
			Modules.RemoteHostAccessor.SetValue(string.Empty);
			Modules.RemoteHostExprAccessor.SetValue(string.Empty);
		}

		/// <summary>
		/// Resets the settings of all three advanced modes together, whatever option was chosen.
		/// mExecutionOptionsComboBox_CommittedValue calls it on every option change, so switching
		/// modes replaces earlier advanced settings with these defaults.
		/// </summary>
		private void SetDefaultValuesForAdvanceSettings()
		{
			SetDefaultValuesForNewThread();
			SetDefaultValuesForNewExecution();
			SetDefaultValuesForRemoteExecution();
		}

		/// <summary>
		/// A new file can change what the model and sequence rows show, so those refresh first.
		/// ChangeSequence then checks the name against the refreshed list before the prototype load
		/// reads it.
		/// </summary>
		private void SeqFilePathControl_CommittedValue(object sender, System.EventArgs e)
		{
			mModelControl.RefreshContents();
			mSequenceControl.RefreshContents();
			ChangeSequence();
			Modules.LoadPrototypeInvoker.Invoke(mSeqFileControl.PathControl, true);
			UpdateParameters();
		}

		/// <summary>
		/// Same steps as the file handler, without the model row refresh.
		/// </summary>
		private void ModelPathControl_CommittedValue(object sender, System.EventArgs e)
		{
			mSequenceControl.RefreshContents();
			ChangeSequence();
			Modules.LoadPrototypeInvoker.Invoke(mModelControl.PathControl, true);
			UpdateParameters();
		}

		private void SequenceComboBox_CommittedValue(object sender, System.EventArgs e)
		{
			Modules.LoadPrototypeInvoker.Invoke(mSequenceControl.ComboBox, true);
			UpdateParameters();
		}

		/// <summary>
		/// Runs before the check box commits, while UsesCurrentFile still holds the old value.
		/// Turning use-current-file on while remote execution is selected shows the warning and
		/// cancels the change.
		/// </summary>
		private void mUseCurrentFileCheckBox_CommittingValue(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (!UsesCurrentFile && UsesRemoteExecution)
			{
				RemoteExecutionWarning();
				e.Cancel = true;
			}
		}

		/// <summary>
		/// The file source has changed, so the prototype is reloaded and the whole panel rebuilt.
		/// </summary>
		private void UseCurrentFileCheckBox_CommittedValue(object sender, System.EventArgs e)
		{
			Modules.LoadPrototypeInvoker.Invoke(mUseCurrentFileCheckBox);
			RefreshContents();
		}

		private void SpecifyByExprCheckBox_CommittedValue(object sender, System.EventArgs e)
		{
			Modules.LoadPrototypeInvoker.Invoke(mSpecifyByExprCheckBox);
			RefreshContents();
		}
		private void mUsePrototypeCheckBox_CommittedValue(object sender, System.EventArgs e)
		{
			Modules.LoadPrototypeInvoker.Invoke(mUsePrototypeCheckBox);
			RefreshContents();
		}

		/// <summary>
		/// Runs after the option is committed. If the new option is remote execution while
		/// use-current-file is on, the warning is shown and use-current-file is turned off rather
		/// than the option being cancelled. The advanced settings are then reset to defaults before
		/// the prototype is reloaded.
		/// </summary>
		private void mExecutionOptionsComboBox_CommittedValue(object sender, System.EventArgs e)
		{
			if (UsesCurrentFile && UsesRemoteExecution)
			{
				RemoteExecutionWarning();
				Modules.UseCurrentFileAccessor.SetValue(false);
			}

			SetDefaultValuesForAdvanceSettings();
			Modules.LoadPrototypeInvoker.Invoke(mExecutionOptionsComboBox);
			RefreshContents();
		}

		private void mExecutionOptionsButton_Click(object sender, System.EventArgs e)
		{
			ShowForm(mExecutionOptionsFormId);
		}

		/// <summary>
		/// The dialog's sequence becomes the prototype. If no sequence name is stored yet, that
		/// sequence's name is stored too, wrapped in double quotes in expression mode: MainSeq
		/// becomes "MainSeq" with the quotes, otherwise plain MainSeq. ReleaseSequenceFile runs
		/// whether or not the dialog ended with OK, before the using block disposes it.
		/// </summary>
		private void mLoadPrototypeButton_Click(object sender, System.EventArgs e)
		{
			using (SeqCallLoadPrototypeDlg dlg = new SeqCallLoadPrototypeDlg())
			{
				dlg.UseCurrentFile = this.UsesCurrentFile;
				dlg.Initialize(Translator, SelectedSteps.EditManager.EditContext.SequenceFile, Engine);
				dlg.ShowDialog(this);

				if (dlg.Ok)
				{
					Modules.LoadPrototypeFromSequenceInvoker.Invoke(mLoadPrototypeButton, dlg.GetSequence());
					UpdateParameters();

					if ((Modules.SequenceNameAccessor.Value as string) == "")
					{
						string seqName = IsSpecifiedByExpression
							? '"' + dlg.GetSequence().Name + '"'
							: dlg.GetSequence().Name;
						Modules.SequenceNameAccessor.SetValue(seqName, mLoadPrototypeButton);
						mSequenceControl.RefreshContents();
					}
				}

				dlg.ReleaseSequenceFile();
			}
		}

		private void mClearUnmappedParametersButton_Click(object sender, System.EventArgs e)
		{
			Modules.ClearUnmappedArgumentsInvoker.Invoke();
			Modules.ClearCachedData();
			UpdateParameters();
		}

		/// <summary>
		/// Pressing the error icon reloads the prototype through the control the provider reports
		/// as blinking. UpdateParameters then rebuilds the grid and the error text.
		/// </summary>
		private void mErrorProvider_Press(object sender, System.EventArgs e)
		{
			Modules.LoadPrototypeInvoker.Invoke(mErrorProvider.GetBlinkingControl(mSequenceControl.ComboBox));
			UpdateParameters();
		}

		/// <summary>
		/// Sizes each new modeless form from the size its SeqAdvanceSettingsPanel reports.
		/// </summary>
		protected override void OnCreatedModelessForm(int formIndex, StepSettingsForm form)
		{
			SeqAdvanceSettingsPanel panel = form.SettingsPanel as SeqAdvanceSettingsPanel;
			form.SettingsPanelSize = panel.GetSettingsPanelSize();
		}

		/// <summary>
		/// Captures the current column widths. SetLayout applies them back by ColumnId.
		/// </summary>
		public SequenceModuleLayout GetLayout()
		{
			return new SequenceModuleLayout(mParametersPropertyPanelControl.Columns);
		}

		/// <summary>
		/// Widths are applied by ColumnId, so the order in which the columns were added does not
		/// matter. The advanced settings form is refreshed afterwards.
		/// </summary>
		public void SetLayout(SequenceModuleLayout layout)
		{
			mParametersPropertyPanelControl.Columns.GetColumnById(ColumnId.Name).Width = layout.mNameColumnWidth;
			mParametersPropertyPanelControl.Columns.GetColumnById(ColumnId.Type).Width = layout.mTypeColumnWidth;
			mParametersPropertyPanelControl.Columns.GetColumnById(ColumnId.Log).Width = layout.mLogColumnWidth;
			mParametersPropertyPanelControl.Columns.GetColumnById(ColumnId.Default).Width = layout.mDefaultColumnWidth;
			mParametersPropertyPanelControl.Columns.GetColumnById(ColumnId.Value).Width = layout.mValueColumnWidth;
			mParametersPropertyPanelControl.Columns.GetColumnById(ColumnId.Pass).Width = layout.mHowPassedColumnWidth;
			mParametersPropertyPanelControl.Columns.GetColumnById(ColumnId.Comment).Width = layout.mCommentColumnWidth;

			RefreshModelessForm(mExecutionOptionsFormId);
		}



		/// <summary>
		/// Columns are added in the order Name, Type, Log, Default, Value, Pass, Comment, using the
		/// default widths of a fresh SequenceModuleLayout. Each ColumnId then gets a binder or a
		/// fixed cell. The manager reads its rows from TS.SData.ActualArgs, the same prefix that
		/// find-location parsing looks for.
		/// </summary>
		private void InitializeParameterPanel()
		{
			SequenceModuleLayout layout = new SequenceModuleLayout();

			mParametersPropertyPanelControl.Columns.Add(Translator.Translate("NAME_COLUMN"),
				layout.mNameColumnWidth, true, (int)ColumnId.Name);

			mParametersPropertyPanelControl.Columns.Add(Translator.Translate("TYPE_COLUMN"),
				layout.mTypeColumnWidth, false, (int)ColumnId.Type);

			mParametersPropertyPanelControl.Columns.Add(Translator.Translate("LOG_COLUMN"),
				layout.mLogColumnWidth, true, (int)ColumnId.Log);

			mParametersPropertyPanelControl.Columns.Add(Translator.Translate("DEFAULT_COLUMN"),
				layout.mDefaultColumnWidth, true, (int)ColumnId.Default);

			mParametersPropertyPanelControl.Columns.Add(Translator.Translate("VALUE_COLUMN"),
				layout.mValueColumnWidth, true, (int)ColumnId.Value);

			mParametersPropertyPanelControl.Columns.Add(Translator.Translate("PASS_COLUMN"),
				layout.mHowPassedColumnWidth, false, (int)ColumnId.Pass);

			mParametersPropertyPanelControl.Columns.Add(Translator.Translate("COMMENT_COLUMN"),
				layout.mCommentColumnWidth, false, (int)ColumnId.Comment);

			//
			// Name Column
			//
			ParameterNameCellBinder nameCellBinder = new ParameterNameCellBinder(mParametersPropertyPanelControl,
				new ParameterNamePropertySpecifier(), null);
			nameCellBinder.TextBoxProperties.IsLabel = true;
			
			//
			// Type Column
			//
			TextBoxPropertyPanelCellBinder typeCellBinder = new TextBoxPropertyPanelCellBinder(
				SequenceCallParameterAccessor.TypeDisplayStringSpecifier, null);
			typeCellBinder.TextBoxProperties.IsLabel = true;

			//
			// Use Default Column
			// 
			CheckBoxPropertyPanelCellBinder defaultCellBinder = new CheckBoxPropertyPanelCellBinder(
				SequenceCallParameterAccessor.UseDefaultValueSpecifier, "CHANGE_DEFAULT");
			// The check box only exists once ControlCreated fires, so its commit handler is
			// attached there. The Log column below follows the same pattern.
			defaultCellBinder.ControlCreated += new PropertyPanelCellBinder.ControlCreatedEventHandler(defaultCellBinder_ControlCreated);

			//
			// Log Column
			//
			LogCellBinder logCellBinder = new LogCellBinder();
			logCellBinder.ControlCreated += new PropertyPanelCellBinder.ControlCreatedEventHandler(logCellBinder_ControlCreated);

			//
			// Value Column
			//
			ExprTextBoxPropertyPanelCellBinder valueCellBinder = new ExprTextBoxPropertyPanelCellBinder(
				SequenceCallParameterAccessor.ValueExprSpecifier, "CHANGE_VALUE");
			// The evaluation rules for each value cell come from
			// valueCellBinder_GetEvaluationArgs.
			valueCellBinder.GetEvaluationArgs += new ExprTextBoxPropertyPanelCellBinder.GetEvaluationArgsEventHandler(valueCellBinder_GetEvaluationArgs);

			//
			// Pass Column
			// 
			TextBoxPropertyPanelCellBinder passCellBinder = new TextBoxPropertyPanelCellBinder(
				new ParameterPassPropertySpecifier(Translator), null);
			passCellBinder.TextBoxProperties.IsLabel = true;

			//
			// DefaultValue Cell
			//
			LabelPropertyPanelCell defaultValueCell = new LabelPropertyPanelCell();
			// Shown instead of the value editor on rows that use the default value. SeqCallRowData
			// makes that substitution.
			defaultValueCell.Label = Translator.Translate("USE_DEFAULT_VALUE");
			defaultValueCell.Enabled = false;

			//
			// Empty Cell
			//
			LabelPropertyPanelCell emptyCell = new LabelPropertyPanelCell();
			emptyCell.Label = "";

			//
			// Comment Column
			//
			TextBoxPropertyPanelCellBinder commentCellBinder = new TextBoxPropertyPanelCellBinder(
			SequenceCallParameterAccessor.CommentSpecifier, null);
			commentCellBinder.TextBoxProperties.IsLabel = true;

			mParameterPanelManager = new SeqCallPropertyPanelManager(mParametersPropertyPanelControl);
			mParameterPanelManager.AddColumn(ColumnId.Name, nameCellBinder);
			mParameterPanelManager.AddColumn(ColumnId.Type, typeCellBinder);
			mParameterPanelManager.AddColumn(ColumnId.Log, logCellBinder);
			mParameterPanelManager.AddColumn(ColumnId.Default, defaultCellBinder);
			mParameterPanelManager.AddColumn(ColumnId.Value, valueCellBinder);
			mParameterPanelManager.AddColumn(ColumnId.Pass, passCellBinder);
			mParameterPanelManager.AddColumn(ColumnId.Comment, commentCellBinder);
			mParameterPanelManager.AddColumn(ColumnId.DefaultValue, defaultValueCell);
			mParameterPanelManager.AddColumn(ColumnId.Empty, emptyCell);
			//
			// This PropertyPanelManager is for displaying all the parameters for this
			// SequenceCallModule.
			//

			mParameterPanelManager.RootData = new SeqCallParameterRootData(mParameterPanelManager);
			// The same prefix that GetParameterName strips when a find location points into a
			// parameter.
			mParameterPanelManager.ArrayLookupString = "TS.SData.ActualArgs";
			
			// mParametersPropertyPanelControl_PrepareContextMenu removes the context menu on the
			// Value column.
			mParametersPropertyPanelControl.PrepareContextMenu += new DragonNet.PrepareContextMenuEventHandler(mParametersPropertyPanelControl_PrepareContextMenu);
		}

		private void logCellBinder_ControlCreated(object sender, ControlCreatedEventArgs e)
		{
			TSCheckBox control = e.Control as TSCheckBox;
			control.CommittedValue += new EventHandler(checkBox_CommittedValue);
		}



		/// <summary>
		/// A Log check box commit reloads the prototype, passing the check box as the undo control.
		/// </summary>
		private void checkBox_CommittedValue(object sender, System.EventArgs e)
		{
			Modules.LoadPrototypeInvoker.Invoke(sender as IUndoControl);
		}

		private void mParametersPropertyPanelControl_PrepareContextMenu(object sender, DragonNet.PrepareContextMenuEventArgs e)
		{
			if (e.EventColumnId == (int)ColumnId.Value)
				e.ContextMenu = null;
		}

		/// <summary>
		/// When the default value is in use, an empty expression is allowed and is not checked.
		/// Otherwise the expression is evaluated and must yield one of the types the parameter
		/// accepts.
		/// </summary>
		private void valueCellBinder_GetEvaluationArgs(object sender, GetEvaluationArgsEventArgs e)
		{
			SequenceCallParameterAccessor accessor = e.PropertySource as SequenceCallParameterAccessor;

			object value = accessor.UseDefaultValueAccessor.Value;
			bool useDefaultValue = (value != null && (bool)value);

			e.EvaluationArgs.AllowEmpty = useDefaultValue;
			e.EvaluationArgs.ErrorCheck = useDefaultValue ? ErrorCheck.ErrorCheck_None : ErrorCheck.ErrorCheck_Evaluate;
			e.EvaluationArgs.ValidEvaluationTypes = accessor.ValidEvaluationTypesAccessor.Value as EvaluationTypes;
		}

		private void defaultCellBinder_ControlCreated(object sender, ControlCreatedEventArgs e)
		{
			TSCheckBox control = e.Control as TSCheckBox;
			control.CommittedValue += new EventHandler(DefaultCheckBox_CommittedValue);
		}

		/// <summary>
		/// Toggling the default flag decides whether SeqCallRowData shows the value editor or the
		/// default label. DelayRefresh is requested here so the row is redrawn with the right cell.
		/// </summary>
		private void DefaultCheckBox_CommittedValue(object sender, System.EventArgs e)
		{
			mParameterPanelManager.DelayRefresh();
		}

		/// <summary>
		/// The file is known without evaluating an expression either when use-current-file is on,
		/// or when a literal path is used with a non-remote option. If these flags can't be read,
		/// the file counts as ambiguous.
		/// </summary>
		private bool SequenceFileIsNotAmbiguous()
		{
			return UsesCurrentFile || (IsNotSpecifiedByExpression && DoesNotUseRemoteExecution);
		}

		/// <summary>
		/// An ambiguous file is reported as not found, and no lookup is made.
		/// </summary>
		private bool SequenceFileFound()
		{
			bool found = false;

			if (SequenceFileIsNotAmbiguous())
				found = (GetSequenceFile() != null);

			return found;
		}

		private bool ModelFileFound()
		{
			return (GetModelSequenceFile() != null);
		}

		/// <summary>
		/// Reports an error only for a literal, non-empty path that fails to resolve. A
		/// use-current-file selection never counts as invalid.
		/// </summary>
		private bool SequenceFileIsInvalid()
		{
			return DoesNotUseCurrentFile && SequenceFileIsNotAmbiguous()
				&& SequenceFileRelativePath != null && SequenceFileRelativePath.Length > 0
				&& GetSequenceFile() == null;
		}

		/// <summary>
		/// Checked per model mode: the client model needs an unambiguous file, a single selected
		/// step and a resolvable model file; the model of the current file checks the resolved
		/// model; a specific model uses the path control's FileNotFound. When UsesClientModel holds
		/// but the file is ambiguous, the result is false without trying the other branches.
		/// </summary>
		private bool ModelFileIsInvalid()
		{
			if (UsesModel)
			{
				if (UsesClientModel)
				{
					if (SequenceFileIsNotAmbiguous())
						return (SelectedSteps.Count == 1) && (GetModelSequenceFile() == null);
				}
				else if (UsesModelOfCurrentFile)
					return (GetModelSequenceFile() == null);
				else if (UsesSpecificModel)
					return mModelControl.PathControl.FileNotFound;
			}

			return false;
		}

		/// <summary>
		/// The modules are asked whether the prototype uses containers only for remote calls. Every
		/// other option gives false without calling the invoker.
		/// </summary>
		private bool UsingContainersInRemoteCall()
		{
			bool usingContainers = false;

			if (UsesRemoteExecution)
				usingContainers = (bool)Modules.IsPrototypeUsingContainersInvoker.Invoke();

			return usingContainers;
		}

		/// <summary>
		/// A name given by expression, or a null or empty name, counts as found. Any other name
		/// must match the text of a combo box item according to StringEqualsIgnoreCase.
		/// </summary>
		internal bool SequenceNotFound()
		{
			bool found = true;

			if (!IsSpecifiedByExpression && SequenceName != null && SequenceName.Length > 0)
			{
				found = false;

				foreach (TSComboBoxItem item in mSequenceControl.ComboBox.Items)
				{
					if (MiscUtil.StringEqualsIgnoreCase(SequenceName, item.Text))
					{
						found = true;
						break;
					}
				}
			}

			return !found;
		}

		/// <summary>
		/// Rebuilds the grid and disables it on a prototype mismatch, where an unreadable mismatch
		/// flag also counts as one. Then it picks at most one message, in this order: bad file, bad
		/// model, and, only when the name is not empty, a missing sequence, a parameter mismatch or
		/// containers in a remote call. An empty message is still passed to SetError.
		/// </summary>
		private void UpdateParameters()
		{
			mParameterPanelManager.RefreshContents(Modules.Parameters);

			bool isIncompatible;
			bool prototypeMismatch = !Modules.IsPrototypeIncompatibleAccessor.TryGetValue(out isIncompatible) || isIncompatible;
			bool readOnly = SelectedSteps.EditManager.ReadOnly;
			bool cannotResolve = true;
			string errorText = string.Empty;

			mParametersPropertyPanelControl.Enabled = !prototypeMismatch;

			if (!BackgroundWorkerIsRunning)
			{
				string sequenceName = SequenceName;

				if (SequenceFileIsInvalid())
					errorText = Translator.Translate("ERROR_LOADING_SEQUENCE_FILE");
				else if (ModelFileIsInvalid())
					errorText = Translator.Translate("ERROR_LOADING_MODEL_FILE");
				else if (sequenceName == null || sequenceName.Length != 0)
				{
					// A missing sequence is reported only for a single selected step, and only
					// when the file that should hold it was actually found. The message names the
					// entry point when a model is used.
					if (SequenceNotFound() && SelectedSteps.Count == 1)
					{
						if (UsesModel)
						{
							if (ModelFileFound())
								errorText = Translator.Translate("ENTRY_POINT_NOT_FOUND");
						}
						else if (SequenceFileFound())
						{
							string messageId = UsesCurrentFile ? "SEQUENCE_NOT_FOUND_IN_CURRENT_FILE" : "SEQUENCE_NOT_FOUND";
							errorText = Translator.Translate(messageId);
						}
					}
					else if (prototypeMismatch)
					{
						string messageId = readOnly ? "PARAMETER_MISMATCH_TOOLTIP_READONLY" : "PARAMETER_MISMATCH_TOOLTIP";
						errorText = Translator.Translate(messageId);
						// cannotResolve is false only for a mismatch on a writable selection.
						// Pressing that icon reaches mErrorProvider_Press, which reloads the
						// prototype.
						cannotResolve = readOnly;
					}
					else if (UsingContainersInRemoteCall())
						errorText = Translator.Translate("TEST_OBJ_PARAMETER_OF_REMOTE_CALL_MSG", "SEQUENCING ADAPTER");
				}
			}

			mErrorProvider.SetError(mSequenceControl.ComboBox, errorText, cannotResolve);
		}

		private static IPropertySpecifier SequenceFilePropertySpecifier
		{
			get { return ModuleUtilities.ClientSequenceFilePropertySpecifier; }
		}

		private static IPropertySpecifier ModelSequenceFilePropertySpecifier
		{
			get { return ModuleUtilities.ModelSequenceFilePropertySpecifier; }
		}

		/// <summary>
		/// Read-only specifier that gives the name of a parameter's actual argument object.
		/// GetParameterIndex uses it to match find locations to rows, and writes and undo throw
		/// NotSupportedException.
		/// </summary>
		public class ActualArgumentNamePropertySpecifier : SequenceCallParameterPropertySpecifier, IPropertySpecifier
		{
			public ActualArgumentNamePropertySpecifier()
				: base("")
			{
			}

			#region IPropertySpecifier Members

			public object GetValue(object paramObject)
			{
				SequenceCallParameterDescriptor scParameter = paramObject as SequenceCallParameterDescriptor;
				PropertyObject paramDef = scParameter.ActualArgObject;
				return paramDef.Name;
			}

			public object GetDefaultValue(object rootProperty)
			{
				return null;
			}

			public bool IsEditable(object rootProperty)
			{
				return false;
			}

			public void SetValue(object rootProperty, object newValue)
			{
				throw new NotSupportedException("The method or operation is not implemented.");
			}

			public object GetStateForUndo(object rootProperty)
			{
				throw new NotSupportedException("The method or operation is not implemented.");
			}

			public void RestoreStateForUndo(object rootProperty, object stateObject)
			{
				throw new NotSupportedException("The method or operation is not implemented.");
			}

			#endregion
		}

		/// <summary>
		/// Grid manager with Name, Type and Value passed to the base as its columns. It claims find
		/// locations that fall under its ArrayLookupString.
		/// </summary>
		public class SeqCallPropertyPanelManager : ParameterArrayPropertyPanelManager
		{
			public SeqCallPropertyPanelManager(PropertyPanelControl propertyPanelControl)
				: base(propertyPanelControl, ColumnId.Name, ColumnId.Type, ColumnId.Value)
			{
			}

			/// <summary>
			/// Any lookup that starts with the array prefix is claimed, and the parameter name and
			/// its dots are stripped into remainingLookupString. Example:
			/// TS.SData.ActualArgs.Arg1.Value leaves Value. Other lookups go to the base class.
			/// </summary>
			public override bool ParseLocationForFind(string lookupString, out string remainingLookupString)
			{
				if (MiscUtil.LookupStringStartsWith(lookupString, this.ArrayLookupString))
				{
					SeqCallParameterRootData.GetParameterName(lookupString, out remainingLookupString);
					return true;
				}

				return base.ParseLocationForFind(lookupString, out remainingLookupString);
			}
		}

		public class SeqCallParameterRootData : ParameterArrayRootData
		{
			#region Constructors

			public SeqCallParameterRootData(SeqCallPropertyPanelManager propertyPanelManager)
				: base(propertyPanelManager)
			{
			}
			#endregion

			protected override DragonNet.Data CreateRowData(IPropertyObjectAccessor rowAccessor)
			{
				return new SeqCallRowData(rowAccessor, this);
			}
			/// <summary>
			/// Splits a lookup under TS.SData.ActualArgs into a parameter name and the rest.
			/// Example: TS.SData.ActualArgs.Arg1.Value gives Arg1 and leaves Value, while the bare
			/// prefix gives an empty name and an empty rest. A lookup without the prefix returns
			/// null and is left unchanged.
			/// </summary>
			public static string GetParameterName(string propertyLookupString, out string remainingLookupString)
			{
				string paramName = null;

				string actualArgsLookupString = "TS.SData.ActualArgs";

				remainingLookupString = propertyLookupString;

				if (MiscUtil.LookupStringStartsWith(remainingLookupString, actualArgsLookupString))
				{
					remainingLookupString = remainingLookupString.Substring(actualArgsLookupString.Length);

					if (remainingLookupString.StartsWith(".", StringComparison.Ordinal))
						remainingLookupString = remainingLookupString.Substring(1);

					int dotOffset = remainingLookupString.IndexOf('.');

					if (dotOffset == -1)
					{
						paramName = remainingLookupString;
						remainingLookupString = string.Empty;
					}
					else
					{
						paramName = remainingLookupString.Substring(0, dotOffset);
						remainingLookupString = remainingLookupString.Substring(dotOffset + 1);
					}
				}

				return paramName;
			}

			/// <summary>
			/// Linear scan that compares each row's actual argument name case-insensitively,
			/// skipping rows whose name is null. It returns the first matching index, or -1 when no
			/// row matches.
			/// </summary>
			private int GetParameterIndex(string parameterNameToFind)
			{
				int index = -1;

				for (int i = 0; i < this.CollectionAccessor.Count; i++)
				{
					SequenceCallParameterAccessor accessor = this.CollectionAccessor[i] as SequenceCallParameterAccessor;

					string parameterName = accessor.GetPropertyAccessor(
						new StepSequenceModuleSettingsCtrl.ActualArgumentNamePropertySpecifier()).Value as string;

					if (parameterName != null && MiscUtil.StringEqualsIgnoreCase(parameterName, parameterNameToFind))
					{
						index = i;
						break;
					}
				}

				return index;
			}

			/// <summary>
			/// Row index for a find location. It returns -1 when the manager has no array lookup
			/// string or no parameter matches, and remainingLookupString comes from
			/// GetParameterName.
			/// </summary>
			protected override int ParseLocation(string propertyLookupString,
				out string remainingLookupString)
			{
				string arrayLookupString = this.PropertyPanelManager.ArrayLookupString;
				int index = -1;

				remainingLookupString = propertyLookupString;

				if (arrayLookupString != null)
				{
					string parameterName = SeqCallParameterRootData.GetParameterName(
						propertyLookupString, out remainingLookupString);

					index = GetParameterIndex(parameterName);
				}

				return index;
			}
		}

		public class SeqCallRowData : ParameterArrayRowData
		{
			public SeqCallRowData(IPropertyObjectAccessor rowAccessor, Data parentData)
				: base(rowAccessor, parentData)
			{
			}

			/// <summary>
			/// A Value cell on a row that uses the default value is served by the DefaultValue
			/// label cell instead. Every other column passes through unchanged.
			/// </summary>
			protected override PropertyPanelCell GetPropertyCellBinder(int columnId)
			{
				if (columnId == (int)ColumnId.Value)
				{
					SequenceCallParameterAccessor accessor = PropertyObjectAccessor as SequenceCallParameterAccessor;

					object value = accessor.UseDefaultValueAccessor.Value;

					if (value != null && ((bool)value))
						columnId = (int)ColumnId.DefaultValue;
				}

				return base.GetPropertyCellBinder(columnId);
			}
		}

		class ParameterNamePropertySpecifier : SequenceCallParameterNamePropertySpecifier
		{
			public ParameterNamePropertySpecifier()
				: base()
			{
				// Adds a part descriptor with an empty path and the name element to what the base
				// specifier sets up.
				PropertyObjectPartDescriptors.Add(new PropertyObjectPartDescriptor("", PropertyObjectElements.PropObj_Name));
			}
		}

		class ParameterPassPropertySpecifier : SequenceCallParameterPassByReferencePropertySpecifier
		{
			private ITranslator mTranslator;
			public ParameterPassPropertySpecifier(ITranslator translator)
			{
				this.mTranslator = translator;
			}

			/// <summary>
			/// Turns the base pass-by-reference bool into translated text for the Pass column:
			/// PASS_BYVALUE for false and PASS_BYREFERENCE for true.
			/// </summary>
			public override object GetValue(object paramObject)
			{
				bool passByReference = (bool)base.GetValue(paramObject);

				if (!passByReference)
					return mTranslator.Translate("PASS_BYVALUE", "SEQUENCING ADAPTER");
				else
					return mTranslator.Translate("PASS_BYREFERENCE", "SEQUENCING ADAPTER");
			}
		}
	}
}
