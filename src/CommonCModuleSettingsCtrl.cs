using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI.Support;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{

	internal class CommonCModuleSettingsCtrl : ModuleUI.StepModuleSettingsCtrlBase
	{
		bool mReadOnlyState;
		protected ParameterDoubleDragon mParametersControl;
		TSLabel mFunctionCallLabel;
		protected TSLabel mFunctionNameLabel;
		TSLabel mModulePathLabel;
		protected PathControl mModulePathControl;
		protected TSComboBox mFunctionNameComboBox;
		private System.ComponentModel.IContainer components;
		TSExprTextBox mFunctionCallExprEdit;
		TSButton mRevertButton;
		TSButton mAcceptButton;
		protected TSButton mSourceCodeButton;
		TSButton mReloadPrototypeButton;
		TSButton mFunctionHelpButton;
		TSComboBox mCodeTemplateComboBox;
		TSLabel mCodeTemplateLabel;
		TSButton mVerifyPrototypeButton;
		TSButton mEditCodeButton;
		TSButton mCreateCodeButton;
		bool mDirectEditMode;
		TSErrorProvider mParameterWarningsErrorProvider;
		private TSErrorProvider mFunctionNameErrorProvider;
		private TSSplitContainer mSplitContainer;
		string mLastCodeTemplateName;
		FunctionHasParameterInformationPropertySpecifier mFunctionHasParameterInformationPropertySpecifier;

		public CommonCModuleSettingsCtrl()
		{
			InitializeComponent();

			mModulePathControl.UpdateErrorProvider += mModulePathControl_UpdateErrorProvider;
		}

		/// <summary>
		/// Runs only when the path control has found no other problem, so it can add a warning when
		/// the DLL's bitness does not match this process.
		/// </summary>
		void mModulePathControl_UpdateErrorProvider(ref string errorProviderMessage)
		{
			if (string.IsNullOrEmpty(errorProviderMessage))
			{
				string absolutePath = mModulePathControl.AbsolutePath;
				if (!string.IsNullOrEmpty(absolutePath))
				{
					if (Win32Interop.TEFwk.DLLIsWrongBitness(absolutePath))
					{
						errorProviderMessage = Translator.Translate(Environment.Is64BitProcess ? "LOAD_DLL_WRONG_BITNESS_ELAB_64" : "LOAD_DLL_WRONG_BITNESS_ELAB_32",
							"ERR_DESCR");
					}
				}
			}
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

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommonCModuleSettingsCtrl));
			this.mFunctionCallLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
			this.mFunctionNameLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
			this.mModulePathLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
			this.mModulePathControl = new NationalInstruments.TestStand.SeqEdit.Support.PathControl();
			this.mFunctionNameComboBox = new NationalInstruments.TestStand.SeqEdit.Support.TSComboBox();
			this.mFunctionCallExprEdit = new NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox();
			this.mAcceptButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
			this.mRevertButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
			this.mSourceCodeButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
			this.mFunctionHelpButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
			this.mReloadPrototypeButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
			this.mCodeTemplateComboBox = new NationalInstruments.TestStand.SeqEdit.Support.TSComboBox();
			this.mCodeTemplateLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
			this.mCreateCodeButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
			this.mEditCodeButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
			this.mVerifyPrototypeButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
			this.mParameterWarningsErrorProvider = new NationalInstruments.TestStand.SeqEdit.Support.TSErrorProvider(this.components);
			this.mFunctionNameErrorProvider = new NationalInstruments.TestStand.SeqEdit.Support.TSErrorProvider(this.components);
			this.mSplitContainer = new NationalInstruments.TestStand.SeqEdit.Support.TSSplitContainer();
			this.mParametersControl = new SeqEdit.ParameterDoubleDragon();
			((System.ComponentModel.ISupportInitialize)(this.mFunctionNameComboBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mFunctionCallExprEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mCodeTemplateComboBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mSplitContainer)).BeginInit();
			this.mSplitContainer.Panel1.SuspendLayout();
			this.mSplitContainer.Panel2.SuspendLayout();
			this.mSplitContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// mFunctionCallLabel
			// 
			this.mFunctionCallLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mFunctionCallLabel.Location = new System.Drawing.Point(6, 206);
			this.mFunctionCallLabel.Name = "mFunctionCallLabel";
			this.mFunctionCallLabel.Size = new System.Drawing.Size(94, 13);
			this.mFunctionCallLabel.TabIndex = 14;
			this.mFunctionCallLabel.Text = "FUNCTION_CALL";
			// 
			// mFunctionNameLabel
			// 
			this.mFunctionNameLabel.Location = new System.Drawing.Point(0, 6);
			this.mFunctionNameLabel.Name = "mFunctionNameLabel";
			this.mFunctionNameLabel.Size = new System.Drawing.Size(99, 13);
			this.mFunctionNameLabel.TabIndex = 4;
			this.mFunctionNameLabel.Text = "FUNCTION_NAME";
			// 
			// mModulePathLabel
			// 
			this.mModulePathLabel.Location = new System.Drawing.Point(4, 8);
			this.mModulePathLabel.Name = "mModulePathLabel";
			this.mModulePathLabel.Size = new System.Drawing.Size(53, 13);
			this.mModulePathLabel.TabIndex = 1;
			this.mModulePathLabel.Text = "MODULE";
			// 
			// mModulePathControl
			// 
			this.mModulePathControl.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			            | System.Windows.Forms.AnchorStyles.Right));
			this.mModulePathControl.BackColor = System.Drawing.Color.Transparent;
			this.mModulePathControl.CommandDescription = "CHANGE_MODULE_PATH";
			this.mModulePathControl.EnableErrorProvider = true;
			this.mModulePathControl.HighlightNonDefaultValues = false;
			this.mModulePathControl.Label = this.mModulePathLabel;
			this.mModulePathControl.Location = new System.Drawing.Point(106, 3);
			this.mModulePathControl.MRULookupString = "_FlexCVIAdp_LibraryMRUList";
			this.mModulePathControl.Name = "mModulePathControl";
			this.mModulePathControl.RelativePath = "";
			this.mModulePathControl.Size = new System.Drawing.Size(423, 42);
			this.mModulePathControl.TabIndex = 2;
			this.mModulePathControl.UseProcessModelMRUList = false;
			this.mModulePathControl.CommittedValue += new System.EventHandler(this.mModulePathControl_CommittedValue);
			this.mModulePathControl.AbsolutePathChanged += new NationalInstruments.TestStand.SeqEdit.Support.PathControl.AbsolutePathChangedDelegate(this.mModulePathControl_AbsolutePathChanged);
			this.mModulePathControl.UnderlyingFileUpdated += new NationalInstruments.TestStand.SeqEdit.Support.PathControl.UnderlyingFileUpdatedDelegate(this.mModulePathControl_UnderlyingFileUpdated);
			// 
			// mFunctionNameComboBox
			// 
			this.mFunctionNameComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			            | System.Windows.Forms.AnchorStyles.Right)));
			this.mFunctionNameComboBox.CommandDescription = "CHANGE_FUNCTION";
			this.mFunctionNameComboBox.HighlightNonDefaultValues = false;
			this.mFunctionNameComboBox.Label = this.mFunctionNameLabel;
			this.mFunctionNameComboBox.Location = new System.Drawing.Point(102, 3);
			this.mFunctionNameComboBox.Name = "mFunctionNameComboBox";
			this.mFunctionNameComboBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mFunctionNameComboBox.OcxState")));
			this.mFunctionNameComboBox.Size = new System.Drawing.Size(208, 19);
			this.mFunctionNameComboBox.TabIndex = 5;
			this.mFunctionNameComboBox.CommittedValue += new System.EventHandler(this.mFunctionNameComboBox_CommittedValue);
			this.mFunctionNameComboBox.DropDown += new System.EventHandler(this.mFunctionNameComboBox_DropDown);
			// 
			// mFunctionCallExprEdit
			// 
			this.mFunctionCallExprEdit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
			            | System.Windows.Forms.AnchorStyles.Right)));
			this.mFunctionCallExprEdit.CommandDescription = "EDIT_FUNCTION_CALL";
			this.mFunctionCallExprEdit.DisplayString = "";
			this.mFunctionCallExprEdit.Label = this.mFunctionCallLabel;
			this.mFunctionCallExprEdit.Location = new System.Drawing.Point(106, 203);
			this.mFunctionCallExprEdit.Name = "mFunctionCallExprEdit";
			this.mFunctionCallExprEdit.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mFunctionCallExprEdit.OcxState")));
			this.mFunctionCallExprEdit.Size = new System.Drawing.Size(471, 19);
			this.mFunctionCallExprEdit.TabIndex = 15;
			this.mFunctionCallExprEdit.UserChange += new System.EventHandler(this.mFunctionCallExprEdit_UserChange);
			// 
			// mAcceptButton
			// 
			this.mAcceptButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mAcceptButton.Location = new System.Drawing.Point(593, 203);
			this.mAcceptButton.Name = "mAcceptButton";
			this.mAcceptButton.Size = new System.Drawing.Size(75, 23);
			this.mAcceptButton.TabIndex = 16;
			this.mAcceptButton.Text = "ACCEPT";
			this.mAcceptButton.UseVisualStyleBackColor = true;
			this.mAcceptButton.Click += new System.EventHandler(this.mAcceptButton_Click);
			this.mAcceptButton.FlatAppearance.BorderSize = 1;
			// 
			// mRevertButton
			// 
			this.mRevertButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mRevertButton.Location = new System.Drawing.Point(674, 203);
			this.mRevertButton.Name = "mRevertButton";
			this.mRevertButton.Size = new System.Drawing.Size(75, 23);
			this.mRevertButton.TabIndex = 17;
			this.mRevertButton.Text = "REVERT";
			this.mRevertButton.UseVisualStyleBackColor = true;
			this.mRevertButton.Click += new System.EventHandler(this.mRevertButton_Click);
			this.mRevertButton.FlatAppearance.BorderSize = 1;
			// 
			// mSourceCodeButton
			// 
			this.mSourceCodeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mSourceCodeButton.CommandDescription = "";
			this.mSourceCodeButton.ImageKey = "View Source.ico";
			this.mSourceCodeButton.Location = new System.Drawing.Point(725, 75);
			this.mSourceCodeButton.MaximumSize = new System.Drawing.Size(24, 24);
			this.mSourceCodeButton.MinimumSize = new System.Drawing.Size(24, 24);
			this.mSourceCodeButton.Name = "mSourceCodeButton";
			this.mSourceCodeButton.Size = new System.Drawing.Size(24, 24);
			this.mSourceCodeButton.TabIndex = 10;
			this.mSourceCodeButton.Text = "S";
			this.mSourceCodeButton.ToolTipText = "SOURCE_CODE_FILES_TOOLTIP";
			this.mSourceCodeButton.UseVisualStyleBackColor = true;
			this.mSourceCodeButton.Click += new System.EventHandler(this.mSourceCodeButton_Click);
			// 
			// mFunctionHelpButton
			// 
			this.mFunctionHelpButton.ImageKey = "Help.ico";
			this.mFunctionHelpButton.Location = new System.Drawing.Point(1, 0);
			this.mFunctionHelpButton.MaximumSize = new System.Drawing.Size(24, 24);
			this.mFunctionHelpButton.MinimumSize = new System.Drawing.Size(24, 24);
			this.mFunctionHelpButton.Name = "mFunctionHelpButton";
			this.mFunctionHelpButton.Size = new System.Drawing.Size(24, 24);
			this.mFunctionHelpButton.TabIndex = 6;
			this.mFunctionHelpButton.Text = "H";
			this.mFunctionHelpButton.ToolTipText = "FUNCTION_HELP_TOOLTIP";
			this.mFunctionHelpButton.UseVisualStyleBackColor = true;
			this.mFunctionHelpButton.Click += new System.EventHandler(this.mFunctionHelpButton_Click);
			// 
			// mReloadPrototypeButton
			// 
			this.mReloadPrototypeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mReloadPrototypeButton.CommandDescription = "RELOAD_PROTOTYPE_COMMAND";
			this.mReloadPrototypeButton.ImageKey = "Refresh.ico";
			this.mReloadPrototypeButton.Location = new System.Drawing.Point(535, 2);
			this.mReloadPrototypeButton.MaximumSize = new System.Drawing.Size(24, 24);
			this.mReloadPrototypeButton.MinimumSize = new System.Drawing.Size(24, 24);
			this.mReloadPrototypeButton.Name = "mReloadPrototypeButton";
			this.mReloadPrototypeButton.Size = new System.Drawing.Size(24, 24);
			this.mReloadPrototypeButton.TabIndex = 3;
			this.mReloadPrototypeButton.Text = "R";
			this.mReloadPrototypeButton.ToolTipText = "RELOAD_PROTOTYPE_TOOLTIP";
			this.mReloadPrototypeButton.UseVisualStyleBackColor = true;
			this.mReloadPrototypeButton.Click += new System.EventHandler(this.mReloadPrototypeButton_Click);
			// 
			// mCodeTemplateComboBox
			// 
			this.mCodeTemplateComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			            | System.Windows.Forms.AnchorStyles.Right)));
			this.mCodeTemplateComboBox.CommandDescription = "CHANGE_CODE_TEMPLATE";
			this.mCodeTemplateComboBox.Label = this.mCodeTemplateLabel;
			this.mCodeTemplateComboBox.Location = new System.Drawing.Point(178, 3);
			this.mCodeTemplateComboBox.Name = "mCodeTemplateComboBox";
			this.mCodeTemplateComboBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mCodeTemplateComboBox.OcxState")));
			this.mCodeTemplateComboBox.Size = new System.Drawing.Size(225, 19);
			this.mCodeTemplateComboBox.TabIndex = 8;
			this.mCodeTemplateComboBox.CommittedValue += new System.EventHandler(this.mCodeTemplateComboBox_CommittedValue);
			// 
			// mCodeTemplateLabel
			// 
			this.mCodeTemplateLabel.AutoSize = false;
			this.mCodeTemplateLabel.Location = new System.Drawing.Point(31, 6);
			this.mCodeTemplateLabel.Name = "mCodeTemplateLabel";
			this.mCodeTemplateLabel.Size = new System.Drawing.Size(141, 13);
			this.mCodeTemplateLabel.TabIndex = 7;
			this.mCodeTemplateLabel.Text = "CODE_TEMPLATE";
			this.mCodeTemplateLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// mCreateCodeButton
			// 
			this.mCreateCodeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mCreateCodeButton.CommandDescription = "CREATE_CODE_COMMAND_DESCRIPTION";
			this.mCreateCodeButton.ImageKey = "Create Code.ico";
			this.mCreateCodeButton.Location = new System.Drawing.Point(725, 105);
			this.mCreateCodeButton.MaximumSize = new System.Drawing.Size(24, 24);
			this.mCreateCodeButton.MinimumSize = new System.Drawing.Size(24, 24);
			this.mCreateCodeButton.Name = "mCreateCodeButton";
			this.mCreateCodeButton.Size = new System.Drawing.Size(24, 24);
			this.mCreateCodeButton.TabIndex = 11;
			this.mCreateCodeButton.Text = "C";
			this.mCreateCodeButton.ToolTipText = "CREATE_CODE_COMMAND_DESCRIPTION";
			this.mCreateCodeButton.UseVisualStyleBackColor = true;
			this.mCreateCodeButton.Click += new System.EventHandler(this.mCreateCodeButton_Click);
			// 
			// mEditCodeButton
			// 
			this.mEditCodeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mEditCodeButton.CommandDescription = "EDIT_CODE_COMMAND_DESCRIPTION";
			this.mEditCodeButton.ImageKey = "Edit Code.ico";
			this.mEditCodeButton.Location = new System.Drawing.Point(725, 135);
			this.mEditCodeButton.MaximumSize = new System.Drawing.Size(24, 24);
			this.mEditCodeButton.MinimumSize = new System.Drawing.Size(24, 24);
			this.mEditCodeButton.Name = "mEditCodeButton";
			this.mEditCodeButton.Size = new System.Drawing.Size(24, 24);
			this.mEditCodeButton.TabIndex = 12;
			this.mEditCodeButton.Text = "E";
			this.mEditCodeButton.ToolTipText = "EDIT_CODE_COMMAND_DESCRIPTION";
			this.mEditCodeButton.UseVisualStyleBackColor = true;
			this.mEditCodeButton.Click += new System.EventHandler(this.mEditCodeButton_Click);
			// 
			// mVerifyPrototypeButton
			// 
			this.mVerifyPrototypeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mVerifyPrototypeButton.CommandDescription = "VERIFY_PROTOTYPE_COMMAND_DESCRIPTION";
			this.mVerifyPrototypeButton.ImageKey = "VerifyPrototype.ico";
			this.mVerifyPrototypeButton.Location = new System.Drawing.Point(725, 165);
			this.mVerifyPrototypeButton.MaximumSize = new System.Drawing.Size(24, 24);
			this.mVerifyPrototypeButton.MinimumSize = new System.Drawing.Size(24, 24);
			this.mVerifyPrototypeButton.Name = "mVerifyPrototypeButton";
			this.mVerifyPrototypeButton.Size = new System.Drawing.Size(24, 24);
			this.mVerifyPrototypeButton.TabIndex = 13;
			this.mVerifyPrototypeButton.Text = "V";
			this.mVerifyPrototypeButton.ToolTipText = "VERIFY_PROTOTYPE_COMMAND_DESCRIPTION";
			this.mVerifyPrototypeButton.UseVisualStyleBackColor = true;
			this.mVerifyPrototypeButton.Click += new System.EventHandler(this.mVerifyPrototypeButton_Click);
			// 
			// mParameterWarningsErrorProvider
			// 
			this.mParameterWarningsErrorProvider.BlinkingRate = 250;
			this.mParameterWarningsErrorProvider.ControlName = "mParameterWarningsErrorProvider";
			// 
			// mFunctionNameErrorProvider
			// 
			this.mFunctionNameErrorProvider.BlinkingRate = 250;
			this.mFunctionNameErrorProvider.CommandDescription = "RELOAD_PROTOTYPE_COMMAND";
			this.mFunctionNameErrorProvider.ControlName = "mFunctionNameErrorProvider";
			this.mFunctionNameErrorProvider.Press += new System.EventHandler(this.mFunctionNameErrorProvider_Press);
			// 
			// mSplitContainer
			// 
			this.mSplitContainer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			            | System.Windows.Forms.AnchorStyles.Right)));
			this.mSplitContainer.Location = new System.Drawing.Point(4, 48);
			this.mSplitContainer.Name = "mSplitContainer";
			// 
			// mSplitContainer.Panel1
			// 
			this.mSplitContainer.Panel1.Controls.Add(this.mFunctionNameComboBox);
			this.mSplitContainer.Panel1.Controls.Add(this.mFunctionNameLabel);
			// 
			// mSplitContainer.Panel2
			// 
			this.mSplitContainer.Panel2.Controls.Add(this.mFunctionHelpButton);
			this.mSplitContainer.Panel2.Controls.Add(this.mCodeTemplateLabel);
			this.mSplitContainer.Panel2.Controls.Add(this.mCodeTemplateComboBox);
			this.mSplitContainer.Size = new System.Drawing.Size(717, 24);
			this.mSplitContainer.SplitterDistance = 310;
			this.mSplitContainer.TabIndex = 4;
			// 
			// mParametersControl
			// 
			this.mParametersControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			            | System.Windows.Forms.AnchorStyles.Left) 
			            | System.Windows.Forms.AnchorStyles.Right)));
			this.mParametersControl.BackColor = System.Drawing.Color.Transparent;
			this.mParametersControl.Location = new System.Drawing.Point(4, 76);
			this.mParametersControl.Name = "mParametersControl";
			this.mParametersControl.Size = new System.Drawing.Size(717, 117);
			this.mParametersControl.TabIndex = 9;
			// 
			// CommonCModuleSettingsCtrl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScrollMinSize = new System.Drawing.Size(596, 224);
			this.Controls.Add(this.mSplitContainer);
			this.Controls.Add(this.mVerifyPrototypeButton);
			this.Controls.Add(this.mEditCodeButton);
			this.Controls.Add(this.mCreateCodeButton);
			this.Controls.Add(this.mReloadPrototypeButton);
			this.Controls.Add(this.mSourceCodeButton);
			this.Controls.Add(this.mRevertButton);
			this.Controls.Add(this.mAcceptButton);
			this.Controls.Add(this.mFunctionCallExprEdit);
			this.Controls.Add(this.mParametersControl);
			this.Controls.Add(this.mFunctionCallLabel);
			this.Controls.Add(this.mModulePathLabel);
			this.Controls.Add(this.mModulePathControl);
			this.Name = "CommonCModuleSettingsCtrl";
			((System.ComponentModel.ISupportInitialize)(this.mFunctionNameComboBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mFunctionCallExprEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mCodeTemplateComboBox)).EndInit();
			this.mSplitContainer.Panel1.ResumeLayout(false);
			this.mSplitContainer.Panel1.PerformLayout();
			this.mSplitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.mSplitContainer)).EndInit();
			this.mSplitContainer.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		public CommonCModuleLayout GetLayout()
		{
			return mParametersControl.GetLayout();
		}

		public void SetLayout(CommonCModuleLayout layout)
		{
			mParametersControl.SetLayout(layout);
		}

		public override void Initialize(ITranslator translator, ITestStandControlData initializationData)
		{
			// Every key this panel translates is scoped to this section of the string tables.
			translator = new ControlTranslator("STEP_MODULE_COMMONC_SETTINGS", translator);

			base.Initialize(translator, initializationData);
		}

		protected override void Initialize()
		{
			base.Initialize();

			this.mReloadPrototypeButton.Text = "";
			this.mFunctionHelpButton.Text = "";
			this.mCreateCodeButton.Text = "";
			this.mEditCodeButton.Text = "";
			this.mVerifyPrototypeButton.Text = "";
			this.mSourceCodeButton.Text = "";

			mReloadPrototypeButton.Image = TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_Refresh.ico"];
			mFunctionHelpButton.Image = TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_Help.ico"];
			mCreateCodeButton.Image = TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_CreateCode.ico"];
			mEditCodeButton.Image = TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_EditCode.ico"];
			mVerifyPrototypeButton.Image = TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_VerifyPrototype.ico"];
			mSourceCodeButton.Image = TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_ViewSource.ico"];

			mParameterWarningsErrorProvider.Initialize(Translator);
			mParameterWarningsErrorProvider.SetIconAlignment(mFunctionNameComboBox, ErrorIconAlignment.MiddleLeft);
			mParameterWarningsErrorProvider.SetIconPadding(mFunctionNameComboBox, 0);

			mFunctionNameErrorProvider.Initialize(Translator);
			mFunctionNameErrorProvider.SetIconAlignment(mFunctionNameComboBox, ErrorIconAlignment.MiddleLeft);
			mFunctionNameErrorProvider.SetIconPadding(mFunctionNameComboBox, 0);
		
			mModulePathControl.BrowseButtonToolTip = Translator.Translate("BROWSE_BUTTON_TOOLTIP");
			mModulePathControl.PropertySpecifier = new ModulePathPropertySpecifier(Engine);
			mFunctionNameComboBox.PropertySpecifier = new FunctionNamePropertySpecifier(Engine);
			mCodeTemplateComboBox.PropertySpecifier = new CodeTemplatePropertySpecifier();

			mFunctionNameComboBox.UnspecifiedValue = String.Empty;
			mFunctionHasParameterInformationPropertySpecifier = new FunctionHasParameterInformationPropertySpecifier(Engine);
			mParametersControl.Initialize(this);
		}

		public override void NotifyOfInsertStep()
		{
			// A hidden panel has not been filled yet, so it is refreshed first to load the
			// template list that FindItem searches.
			if (!IsVisibleToUser)
				RefreshContents(StepSettingsPanel.RefreshReasons.Activate);

			object last_code_template_name = CommonCModules.CodeTemplateNameAccessor.Value;
			string code_template_name = last_code_template_name as string;
			// The last template used is only applied when the new step has none and it is still
			// offered in the list. This assumes the accessor returns a string, because a null
			// value would throw on Length.
			if ((code_template_name.Length == 0) && (mCodeTemplateComboBox.FindItem(mLastCodeTemplateName) >= 0))
				mCodeTemplateComboBox.SetControlValue(mLastCodeTemplateName);
			
			string last_module_path = CommonCModules.ModulePathAccessor.Value as string;
			// An empty module path is prefilled with the most recent MRU entry, as text only,
			// without committing it.
			if (last_module_path.Length == 0)
			{
				ArrayList mru_list = mModulePathControl.MRUList;
				if (mru_list.Count > 0)
					mModulePathControl.ComboBox.SetControlText(mru_list[0] as string);
			}
		}

		public bool CanEditPrototype
		{
			get
			{
				object can_edit = SelectedSteps.GetPropertyAccessor("TS.CanEditModulePrototype").Value;
				// A null value, meaning the steps have no common value, is treated as not
				// editable.
				return (can_edit != null) && (bool)can_edit;
			}
		}

		public bool HasCodeTemplate
		{
			get
			{
				string template_name = (string)mCodeTemplateComboBox.SelectedValue;
				return (template_name != null) &&
					   (template_name.Length > 0);
			}
		}

		public void UpdateEditCodeToolTips()
		{
			object source_file_path_obj = CommonCModules.SourceFilePathAccessor.Value;
			string source_file_path = (string)source_file_path_obj;
			string source_file_name = null;
			// GetFileName throws ArgumentException for paths with invalid characters; the name
			// then stays null and the tooltips replace %1 with nothing.
			try
			{
				source_file_name = System.IO.Path.GetFileName(source_file_path);
			}
			catch (ArgumentException)
			{ }

			if (MiscUtil.IsEmpty(source_file_path))
			{
				mCreateCodeButton.ToolTipText = Translator.Translate("CREATE_CODE_NO_FILE_TOOLTIP");
				mEditCodeButton.ToolTipText = Translator.Translate("EDIT_CODE_NO_FILE_TOOLTIP");
				mVerifyPrototypeButton.ToolTipText = Translator.Translate("VERIFY_PROTOTYPE_NO_FILE_TOOLTIP");
			}
			else
			{
				mCreateCodeButton.ToolTipText = Translator.Translate("CREATE_CODE_IN_FILE_TOOLTIP").Replace("%1", source_file_name);
				mEditCodeButton.ToolTipText = Translator.Translate("EDIT_CODE_IN_FILE_TOOLTIP").Replace("%1", source_file_name);
				mVerifyPrototypeButton.ToolTipText = Translator.Translate("VERIFY_PROTOTYPE_IN_FILE_TOOLTIP").Replace("%1", source_file_name);
			}
		}

		public override void RefreshAppearance()
		{
			base.RefreshAppearance();
			RefreshReadOnlyState();
		}

		private void RefreshReadOnlyState()
		{
			bool temp;
			// TryGetValue fails when the steps have no common value, and the button is then
			// disabled.
			bool canCreateCode = (SelectedSteps.CanCreateCodeAccessor.TryGetValue(out temp) 
				                  && temp);
			bool CanEditCode = (SelectedSteps.CanEditCodeAccessor.TryGetValue(out temp)
								&& temp);
			bool bIsInMemoryModule = false;
			DllModuleCollection modules = SelectedSteps.Modules as DllModuleCollection;
			if (modules != null)
			{
				DllCodeCreationTargets target;
				if (modules.CodeCreationTargetAccessor.TryGetValue(out target))
					bIsInMemoryModule = (target == DllCodeCreationTargets.dllCodeCreationTarget_InMemoryModule);
			}

			mReadOnlyState = SelectedSteps.EditManager.ReadOnly;

			mModulePathControl.ReadOnly = DirectEditMode;
			mFunctionNameComboBox.ReadOnly = DirectEditMode;
			mCodeTemplateComboBox.ReadOnly = DirectEditMode;
			mParametersControl.ReadOnly = mReadOnlyState || DirectEditMode;

			EnableReloadPrototypeButton();
			mCreateCodeButton.Enabled = !mReadOnlyState &&
				                        !DirectEditMode &&
										SelectedSteps.Count == 1 &&
										canCreateCode;
			mEditCodeButton.Enabled = !mReadOnlyState &&
				                        !DirectEditMode &&
										SelectedSteps.Count == 1 &&
										CanEditCode;
			mVerifyPrototypeButton.Enabled = !mReadOnlyState &&
				                        !DirectEditMode &&
										SelectedSteps.Count == 1;
			// The verify button is hidden for in-memory modules, separately from its Enabled
			// state.
			mVerifyPrototypeButton.Visible = !bIsInMemoryModule;
			mSourceCodeButton.Enabled = !DirectEditMode;
			// The call text is editable even in direct edit mode, as long as exactly one step is
			// selected and the steps are writable.
			mFunctionCallExprEdit.ReadOnly = mReadOnlyState || !CanEditDirectly;

			mAcceptButton.Enabled = DirectEditMode;
			mRevertButton.Enabled = DirectEditMode;
		}

		private void EnableReloadPrototypeButton()
		{
			mReloadPrototypeButton.Enabled = OneOrMoreFunctionsHaveParameterInformation &&
											 !mReadOnlyState &&
											 !DirectEditMode;
		}

		protected override void RefreshContents(StepSettingsPanel.RefreshReasons refreshReason)
		{
			// Activating the panel throws away an unaccepted direct edit, so stale call text is
			// never shown for newly selected steps.
			if (((refreshReason & StepSettingsPanel.RefreshReasons.Activate) != 0) && DirectEditMode)
				RevertDirectEdit();

			RefreshParameters();
			mModulePathControl.CurrentSequenceFile = SelectedSteps.EditManager.EditContext.SequenceFile;
			mModulePathControl.RefreshControlValue();
			FillCodeTemplateComboBox();
			FillFunctionComboBox();

			mFunctionCallExprEdit.Context = SelectedSteps.EditManager.EditContext as PropertyObject;

			mFunctionHelpButton.Enabled = HasFunctionHelpInfo;
			RefreshReadOnlyState();
			UpdateEditCodeToolTips();
			// Parameter-type warnings are cleared on every refresh and only come back after
			// ResolvePrototype.
			this.mParameterWarningsErrorProvider.SetError(mFunctionNameComboBox, string.Empty, true);
		}

		protected override void RegisterForGotoLocation()
		{
			base.RegisterControlForGotoLocation(mModulePathControl);
			base.RegisterControlForGotoLocation(mFunctionNameComboBox);
			base.RegisterControlForGotoLocation(mParametersControl);
		}

		/// <summary>
		/// The template policy of the C adapter decides the accepted types. Other DLL modules use
		/// their creation target, and in any other case the list is empty, so only "None" is
		/// offered.
		/// </summary>
		private List<CodeTemplateTypes> GetExpectedCodeTemplateTypes()
		{
			CVIAdapter cviAdapter = SelectedSteps.Adapter as CVIAdapter;
			DllModuleCollection modules = SelectedSteps.Modules as DllModuleCollection;
			List<CodeTemplateTypes> types = new List<CodeTemplateTypes>();

			if (cviAdapter != null)
			{
				switch (cviAdapter.CodeTemplatePolicy)
				{
					case AdapterCodeTemplatePolicies.adapterCodeTemplatePolicy_PreferInterfaceSpecific:
						types.Add(CodeTemplateTypes.codeTemplateType_StepModuleCommonC);
						types.Add(CodeTemplateTypes.codeTemplateType_StepModuleFlexibleC);
						break;
					case AdapterCodeTemplatePolicies.adapterCodeTemplatePolicy_AlwaysAdapterSpecific:
						types.Add(CodeTemplateTypes.codeTemplateType_StepModuleFlexibleC);
						break;
					case AdapterCodeTemplatePolicies.adapterCodeTemplatePolicy_AlwaysUseStepInterfaceBased:
						types.Add(CodeTemplateTypes.codeTemplateType_StepModuleCommonC);
						break;
				}
			}
			else if (modules != null)
			{
				object target_obj = modules.CodeCreationTargetAccessor.Value;
				if (target_obj != null)
				{
					DllCodeCreationTargets target = (DllCodeCreationTargets)target_obj;
					if (target == DllCodeCreationTargets.dllCodeCreationTarget_StepFileWithCSRL)
						types.Add(CodeTemplateTypes.codeTemplateType_StepFileCWithCSRL);
					else
						types.Add(CodeTemplateTypes.codeTemplateType_StepFileC);
				}
			}
			// else, leave list empty

			return types;
		}

		
		/// <summary>
		/// With one step type, its template collection is returned as it is. Otherwise a template
		/// is kept only if every other type has one with the same name and type, in the order of
		/// the first type.
		/// </summary>
		private IEnumerable GetCodeTemplatesCommonToAllSelectedSteps()
		{
			// First build a root list which only contains each StepType once.
			// We can't directly use the Steps collection, because it contains duplicates.
			List<StepType> step_types = new List<StepType>();
			foreach (Step step in SelectedSteps)
			{
				if (!step_types.Contains(step.StepType))
					step_types.Add(step.StepType);
			}

			// Shortcut for the same case of all selected steps having the same type
			if (step_types.Count == 1)
				return step_types[0].CodeTemplates;

			// Otherwise add any code templates to the list which are common to all step types
			List<CodeTemplate> list = new List<CodeTemplate>();
			foreach (CodeTemplate candidate_template in step_types[0].CodeTemplates)	// loop over candidate code templates
			{
				bool is_candidate_common = true;
				for (int i = 1; i < step_types.Count; i++)		// loop over remaining step types
				{
					bool is_found = false;
					foreach (CodeTemplate existing_template in step_types[i].CodeTemplates)
					{
						if ((candidate_template.Name == existing_template.Name) &&
						    (candidate_template.Type == existing_template.Type))
						{
							is_found = true;
							break;
						}
					}
					if (!is_found)
					{
						is_candidate_common = false;
						break;
					}
				}
				if (is_candidate_common)
					list.Add(candidate_template);
			}
			return list;
		}
		
		private void FillCodeTemplateComboBox()
		{
			List<CodeTemplateTypes> expected_template_types = GetExpectedCodeTemplateTypes();
			NationalInstruments.TestStand.Interop.Controls.ITSComboBoxItems items = mCodeTemplateComboBox.Items;
			items.Clear();
			// The "None" entry has the empty string as its value, which is how
			// SetCodeTemplateToNone's "" is matched.
			items.Insert(-1, Translator.Translate("NONE"), -1, "");
			
			foreach (CodeTemplate temp in GetCodeTemplatesCommonToAllSelectedSteps())
			{
				if (expected_template_types.Contains(temp.Type))
				{
					string temp_desc = temp.Description;
					// A template without a description is listed under its name.
					if (temp_desc.Length == 0)
						temp_desc = temp.Name;
					items.Insert(-1, temp_desc, -1, temp.Name);
				}
			}

			mCodeTemplateComboBox.RefreshControlValue();
		}
		
		protected CommonCModuleCollection CommonCModules
		{
			get
			{
				CommonCModuleCollection modules = SelectedSteps.Modules as CommonCModuleCollection;
				return (modules);
			}
		}

		protected CommonCAdapter CommonCAdapter
		{
			get
			{
				CommonCAdapter adapter = SelectedSteps.Adapter as CommonCAdapter;
				return (adapter);
			}
		}

		private bool CanEditDirectly
		{
			get
			{
				return (SelectedSteps.Count == 1);
			}
		}

		private bool DirectEditMode
		{
			get
			{
				return (mDirectEditMode);
			}
			set
			{
				// Direct editing is only possible with exactly one step selected; any other count
				// forces the mode off.
				if (!CanEditDirectly)
					value = false;

				if (mDirectEditMode != value)
				{
					mDirectEditMode = value;
					// The read-only state is refreshed before the buttons are hooked up, so Accept
					// and Revert are already enabled when the form takes them.
					RefreshReadOnlyState();

					if (mDirectEditMode)
					{
						Form form = (TopLevelControl as Form);
						if (form != null)
						{
							// While editing directly, Enter accepts and Esc reverts. The form is
							// kept in the accept button's Tag so the same form can be unhooked
							// later, even if TopLevelControl has changed.
							form.AcceptButton = mAcceptButton;
							form.CancelButton = mRevertButton;

							mAcceptButton.Tag = form;
						}
					}
					else
					{
						Form form = (mAcceptButton.Tag as Form);
						if (form != null)
						{
							form.AcceptButton = null;
							form.CancelButton = null;
						}
					}
				}
			}
		}

		public void NotifyOfPrototypeChange()
		{
			CommonCModules.IsPrototypeIncompatibleAccessor.ClearCachedData();
			RefreshFunctionCallExprEdit();
			CheckParameters();
		}

		public void RefreshFunctionCallExprEdit()
		{
			IPropertyValueAccessor functionCallAccessor = CommonCModules.FunctionCallAccessor;
			mFunctionCallExprEdit.Text = (string)functionCallAccessor.Value;
			mFunctionCallExprEdit.SetHasMultipleValuesForUnboundedControl(!functionCallAccessor.HasCommonValue);
		}

		private void AcceptDirectEdit()
		{
			// The array has six slots because the invoker fills index 3, whether the prototype
			// changed, and index 4, whether to update while the symbol is still missing. Slots 0
			// to 2 are inputs.
			object[] args = new object[6];
			args[0] = mFunctionCallExprEdit.Context;
			args[1] = mFunctionCallExprEdit.Text;
			args[2] = CanEditPrototype;

			if (SelectedSteps.EditManager.BeginEdit(mFunctionCallExprEdit))
			{
				COMException ex;
				if (CommonCModules.AcceptFunctionCallInvoker.InvokeEx(mAcceptButton, COMExceptionHandlingOption.Catch, out ex, args))
				{
					if (ex != null)
						MainForm.DisplayException(ex);
					else
					{
						// Note that a change in the accessed function does not necessarily mean that the
						// specific symbol being called has changed; the same symbol may exist in the old and
						// new version of the dll.

						bool prototypeChanged = (bool)args[3];
						bool updateIfStillMissing = (bool)args[4];

						// But if the symbol DOES change...
						if (prototypeChanged)
						{
							SetCodeTemplateToNone();
						}

						// While the symbol is still missing the panel stays in direct edit mode,
						// so the user can correct the text.
						if (!updateIfStillMissing)
						{
							DirectEditMode = false;
							SelectedSteps.ClearCachedData();
							RefreshContents(StepSettingsPanel.RefreshReasons.LayoutChanged);
						}
					}
				}
				// EndEdit runs whether or not the invoke succeeded, which keeps it paired with
				// BeginEdit.
				SelectedSteps.EditManager.EndEdit();
			}

			mFunctionCallExprEdit.Focus();
		}

		private void RevertDirectEdit()
		{
			RefreshFunctionCallExprEdit();
			DirectEditMode = false;
			mFunctionCallExprEdit.Focus();
		}

		private void SetCodeTemplateToNone()
		{
			CommonCModules.CodeTemplateNameAccessor.SetValue("");
			mCodeTemplateComboBox.RefreshControlValue();
		}

		private void FillFunctionComboBox()
		{
			ArrayList list = new ArrayList();
			CommonCAdapter adapter = CommonCAdapter;
			if (adapter != null)
			{

				List<DllFunction> dllFunctions = GetDllFunctionList();
				foreach (DllFunction dllFunction in dllFunctions)
					list.Add(new TSComboBoxItem(dllFunction.UniqueDisplayName, dllFunction.SymbolName));

				mFunctionNameComboBox.Initialize(list);
				mFunctionNameComboBox.RefreshControlValue();
			}
		}

		private void CheckParameters()
		{
			bool incompatible = CheckParametersCompatibility();
			bool readOnly = SelectedSteps.EditManager.ReadOnly || !CanEditPrototype;
			string errorProviderMsg = string.Empty;

			if (incompatible)
			{
				// The readonly flag picks the tooltip text and also the last SetError argument, so
				// read-only steps get the message that fits them.
				string prototypeMismatchMsgKey = (readOnly ?
					"PROTOTYPE_MISMATCH_TOOLTIP_READONLY" :
					"PROTOTYPE_MISMATCH_TOOLTIP");

				errorProviderMsg = Translator.Translate(prototypeMismatchMsgKey);
			}
			mFunctionNameErrorProvider.SetError(mFunctionNameComboBox, errorProviderMsg, readOnly);
		}

		private bool CheckParametersCompatibility()
		{
			bool incompatible = false;

			// If the value isn't available, treat the prototype as incompatible.
			if (!CommonCModules.IsPrototypeIncompatibleAccessor.TryGetValue(out incompatible))
				incompatible = true;

			return incompatible;
		}

		private string FindFile(string relativePath)
		{
			return FindFile(Engine, SelectedSteps.EditManager.EditContext.SequenceFile, relativePath);
		}

		/// <summary>
		/// The user is not prompted. Extension directories and the sequence file's folder are
		/// searched, and null is returned when the file is not found.
		/// </summary>
		private static string FindFile(Engine engine, SequenceFile sequenceFile, string relativePath)
		{
			string absolutePath;
			bool isPrimaryFile;
			bool fileFound = engine.FindFile
				(relativePath,
				out absolutePath,
				out isPrimaryFile,
				FindFilePromptOptions.findFileOption_DontPromptUserIfBanned
				| FindFilePromptOptions.findFileOption_DontPromptUserIfFileFound,
				FindFileSearchListOptions.findFileOption_SearchExtensionDirs
				| FindFileSearchListOptions.findFileOption_SearchSequenceFileDir,
				false,
				sequenceFile);

			if (!fileFound)
				return null;

			return absolutePath;
		}

		private static DllFunction FindFunction(DllFunctions dllFunctions, string symbolName)
		{
			if (dllFunctions != null)
			{
				foreach (DllFunction dllFunction in dllFunctions)
				{
					if (dllFunction.SymbolName == symbolName)
						return dllFunction;
				}
			}
			return null;
		}

		private static DllFunction FindFunction(List<DllFunction> dllFunctionList, string symbolName)
		{
			foreach (DllFunction dllFunction in dllFunctionList)
			{
				if (dllFunction.SymbolName == symbolName)
					return dllFunction;
			}
			return null;
		}

		private static DllFunction FindFunctionByDisplayName(DllFunctions dllFunctions, string functionDisplayName)
		{
			if (dllFunctions != null)
			{
				foreach (DllFunction dllFunction in dllFunctions)
				{
					if (dllFunction.DisplayName == functionDisplayName)
						return dllFunction;
				}
			}
			return null;
		}

		public virtual ParametersCollectionBase Parameters
		{
			get
			{
				// Should be overridden for a function call panel or it's not much use...
				return null;
			}
		}

		private void RefreshParameters()
		{
			mParametersControl.Refresh(Parameters);
			RefreshFunctionCallExprEdit();
			CheckParameters();
		}

		private bool HasFunctionHelpInfo
		{
			get
			{
				string helpFile;
				int helpTopic;
				return GetFunctionHelpInfo(out helpFile, out helpTopic);
			}
		}

		/// <summary>
		/// Help counts as available only when the resolved function has a non-empty help file path.
		/// helpTopic stays -1 otherwise.
		/// </summary>
		private bool GetFunctionHelpInfo(out string helpFile, out int helpTopic)
		{
			bool gotHelpInfo = false;
			helpFile = string.Empty;
			helpTopic = -1;
			DllFunction dllFunction = GetDllFunction();
			if (dllFunction != null)
			{
				if (dllFunction.HelpFilePath.Length > 0)
				{
					helpFile = dllFunction.HelpFilePath;
					helpTopic = dllFunction.HelpContext;
					gotHelpInfo = true;
				}
			}
			return gotHelpInfo;
		}

		private DllFunction GetDllFunction()
		{
			DllFunction dllFunction = null;
			CommonCModuleCollection modules = CommonCModules;
			// A function is only resolved when every selected step names the same function;
			// otherwise this returns null, and help and warnings are not available.
			if (modules.FunctionNameAccessor.HasCommonValue)
			{
				List<DllFunction> dllFunctionList = GetDllFunctionList();

				object functionNameObj = modules.FunctionNameAccessor.Value;
				string functionName = (string)functionNameObj;

				dllFunction = FindFunction(dllFunctionList, functionName);
			}
			return dllFunction;
		}

		private List<DllFunction> GetDllFunctionList()
		{
			List<DllFunction> dllFunctionList = new List<DllFunction>();
			DllFunctions dllFunctions = GetDllFunctions(SelectedSteps[0]);
			if (dllFunctions != null)
			{
				foreach (DllFunction dllFunction in dllFunctions)
					dllFunctionList.Add(dllFunction);
			}

			// With several steps selected, the list is cut down to the functions whose symbol
			// names exist in every distinct module the steps use. If any later module's functions
			// cannot be read, the list is emptied. Example: step 1 exports A, B and C and step 2
			// exports B, C and D, so B and C remain.
			if ((SelectedSteps.Count > 1) && (dllFunctionList.Count > 0))
			{
				// Module paths are compared case-insensitively, so two steps that differ only in
				// path casing count as one module and are intersected once. Null paths are skipped
				// for later steps, but the first step's path is added unchecked, so a null there
				// throws from Dictionary.Add.
				Dictionary<string, int> modulePathSet = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
				
				modulePathSet.Add(GetModuleAbsolutePath(SelectedSteps[0]), 0);
				for (int i = 1; i < SelectedSteps.Count; i++)
				{
					Step step = SelectedSteps[i];
					string modulePath = GetModuleAbsolutePath(step);
					if (modulePath != null && !modulePathSet.ContainsKey(modulePath))
					{
						modulePathSet.Add(modulePath, 0);
						dllFunctions = GetDllFunctions(step);
						if (dllFunctions == null)
						{
							dllFunctionList.Clear();
							break;
						}

						// Build a temp dictionary
						Dictionary<string, int> symbolNameDictionary = new Dictionary<string, int>();
						// Add throws on a repeated symbol name, so this relies on each module
						// listing every symbol only once.
						foreach (DllFunction dllFunction in dllFunctions)
							symbolNameDictionary.Add(dllFunction.SymbolName, 0);

						// Remove any functions from dllFunctionList which don't have a SymbolName in the temp dictionary.
						for (int j = dllFunctionList.Count - 1; j >= 0; j--)
						{
							DllFunction dllFunction = dllFunctionList[j];
							bool gotSymbol = false;

							gotSymbol = symbolNameDictionary.ContainsKey(dllFunction.SymbolName);
							
							if (!gotSymbol)
								dllFunctionList.RemoveAt(j);
						}
					}
				}
			}
			return dllFunctionList;
		}

		private string GetModuleAbsolutePath(Step step)
		{
			CommonCModule commonCModule = step.Module as CommonCModule;
			// This assumes the step's module is a CommonCModule; any other module would cause a
			// null dereference.
			string ModuleAbsolutePath = FindFile(commonCModule.ModulePath);
			return ModuleAbsolutePath;
		}

		private DllFunctions GetDllFunctions(Step step)
		{
			DllFunctions dllFunctions = null;
			string ModuleAbsolutePath = GetModuleAbsolutePath(step);
			if (ModuleAbsolutePath != null)
				dllFunctions = CommonCAdapter.GetDllFunctions(ModuleAbsolutePath);
			return dllFunctions;
		}

		private bool OneOrMoreFunctionsHaveParameterInformation
		{
			get
			{
				object value = SelectedSteps.GetPropertyAccessor(mFunctionHasParameterInformationPropertySpecifier).Value;
				// Null, which means the steps have no common value, counts as true, so Reload
				// stays enabled if any selected function has parameter information.
				return (value == null || (bool)value);
			}
		}

		private bool OneOrMoreFunctionsHaveNoParameterInformation
		{
			get
			{
				object value = SelectedSteps.GetPropertyAccessor(mFunctionHasParameterInformationPropertySpecifier).Value;
				// Null also counts as true here, so with mixed selections both this and the
				// property above return true.
				return (value == null || !(bool)value);
			}
		}

		private void NotifyUserOfPrototypesNotLoaded()
		{
			if (OneOrMoreFunctionsHaveNoParameterInformation)
				Engine.DisplayMessageBox(
					"",
					Translator.Translate("RELOAD_PROTOTYPE_INFO"),
					MsgBoxTypes.msgBoxType_OK,
					0,
					0);
		}

		private string GetParameterTypeWarnings()
		{
			DllFunction dllFunction = GetDllFunction();
			if (dllFunction != null)
			{
				return dllFunction.ParameterTypeWarnings;
			}
			return string.Empty;
		}

		private bool ResolvePrototype(IUndoControl control, bool forceModified)
		{
			if (CanEditPrototype)
			{
				// Warnings are refreshed after every load, even when the load reports that there
				// is no prototype.
				bool HasPrototype = CommonCModules.LoadPrototypeInvoker.Invoke(control, forceModified);
				this.mParameterWarningsErrorProvider.SetError(mFunctionNameComboBox, GetParameterTypeWarnings(), true);
				return HasPrototype;
			}
			return false;
		}

		private bool HasFunctionName()
		{
			// A missing or empty function name stops create, edit and verify, and shows the user a
			// message.
			string functionName = (string)CommonCModules.FunctionNameAccessor.Value;
			if (MiscUtil.IsEmpty(functionName))
			{
				string caption = Translator.Translate("ENGINE_INFORMATION_DLG_TITLE",
									"ENGINE");
				string message = Translator.Translate("MISSING_FUNC_NAME_NO_SPECIFY",
									"C_ADAPTER_SHARED");
				MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
				mFunctionNameComboBox.Focus();
				return false;
			}
			return true;
		}

		private void VerifyHasParameterInfo()
		{
			DllFunction dllFunction = GetDllFunction();
			if (dllFunction != null)
			{
				if (!dllFunction.HasParameterInformation)
					TestStandData.Engine.DisplayMessageBox(
						"",
						Translator.Translate("NO_PARAM_INFO"),
						MsgBoxTypes.msgBoxType_OK,
						0,
						0);
			}
		}

		protected virtual void OnReloadPrototypeButtonClicked(IUndoControl button)
		{
			if (SelectedSteps.EditManager.BeginEdit(button))
			{
				// The prototype is loaded without an undo control and without forcing
				// modification, inside the edit opened on the button.
				if (ResolvePrototype(null, false))
				{
					// A reloaded prototype no longer comes from a template, so the template is
					// reset to none.
					SetCodeTemplateToNone();
					RefreshParameters();

					NotifyUserOfPrototypesNotLoaded();
				}
				SelectedSteps.EditManager.EndEdit();
			}
		}

		private void OnFunctionHelpButtonClicked()
		{
			string helpFile;
			int helpTopic;
			if (GetFunctionHelpInfo(out helpFile, out helpTopic))
			{
				TSHelpManager.DisplayHelpTopic(Engine, this, helpFile, helpTopic);
			}
		}

		protected virtual void OnSourceCodeButtonClicked()
		{
		}

		#region Event Handlers

		private void mModulePathControl_CommittedValue(object sender, System.EventArgs e)
		{
			FillFunctionComboBox();
			RefreshParameters();
			mFunctionNameComboBox.RefreshControlValue();
			EnableReloadPrototypeButton();
		}
		
		private void mFunctionNameComboBox_CommittedValue(object sender, System.EventArgs e)
		{
			// Choosing a real function detaches the step from its code template before the
			// prototype is loaded.
			if (mFunctionNameComboBox.SelectedValue != null)
				SetCodeTemplateToNone();

			// The prototype is forced to reload because the function has changed.
			ResolvePrototype(null, true);
			RefreshParameters();
			mFunctionHelpButton.Enabled = HasFunctionHelpInfo;
			VerifyHasParameterInfo();
			EnableReloadPrototypeButton();
		}
		
		private void mFunctionNameComboBox_DropDown(object sender, System.EventArgs e)
		{
			// With several steps selected, the common function set depends on the module paths
			// committed so far, so the list is rebuilt on every drop-down.
			FillFunctionComboBox(); // With multiple steps, this can change based on previously committed values
		}

		private void mFunctionCallExprEdit_UserChange(object sender, System.EventArgs e)
		{
			DirectEditMode = true;
		}
		
		private void mAcceptButton_Click(object sender, System.EventArgs e)
		{
			AcceptDirectEdit();
		}
		
		private void mRevertButton_Click(object sender, System.EventArgs e)
		{
			RevertDirectEdit();
			mFunctionCallExprEdit.Focus();
		}
		
		private void mSourceCodeButton_Click(object sender, System.EventArgs e)
		{
			OnSourceCodeButtonClicked();
		}

		private void mFunctionHelpButton_Click(object sender, System.EventArgs e)
		{
			OnFunctionHelpButtonClicked();
		}

		private void mReloadPrototypeButton_Click(object sender, System.EventArgs e)
		{
			OnReloadPrototypeButtonClicked(mReloadPrototypeButton);
		}

		private void mCodeTemplateComboBox_CommittedValue(object sender, System.EventArgs e)
		{
			RefreshContents();
			// The template is remembered after the refresh, so NotifyOfInsertStep can offer it
			// again for the next inserted step.
			mLastCodeTemplateName = mCodeTemplateComboBox.SelectedValue as string;
		}

		private void mCreateCodeButton_Click(object sender, System.EventArgs e)
		{
			if (HasFunctionName())
			{
				CommonCModules.CreateCodeInvoker.Invoke(mCreateCodeButton);
				RefreshContents();
			}
		}

		private void mEditCodeButton_Click(object sender, System.EventArgs e)
		{
			if (HasFunctionName())
			{
				CommonCModules.EditCodeInvoker.Invoke(mEditCodeButton);
				RefreshContents();
			}
		}

		private void mVerifyPrototypeButton_Click(object sender, System.EventArgs e)
		{
			if (HasFunctionName())
			{
				object[] args = new object[1];
				
				if (SelectedSteps.EditManager.BeginEdit(mVerifyPrototypeButton))
				{
					// args[0] is read even when Invoke returns false, so the invoker has to fill
					// it in either case.
					if (CommonCModules.VerifyPrototypeInvoker.Invoke(args))
						RefreshContents();
					if ((CommonCVerifyPrototypeResults)(args[0]) == CommonCVerifyPrototypeResults.commonCVerifyPrototypeResults_UpdatedCode)
						SetCodeTemplateToNone();
					SelectedSteps.EditManager.EndEdit();
				}
			}
		}

		#endregion

		void mFunctionNameErrorProvider_Press(object sender, EventArgs e)
		{
			// Pressing the blinking warning icon does the same thing as the Reload button, with
			// the icon's control used for undo.
			OnReloadPrototypeButtonClicked(mFunctionNameErrorProvider.GetBlinkingControl(mFunctionNameComboBox));
		}

		void mModulePathControl_AbsolutePathChanged()
		{
			// A new path can change which functions carry parameter information, so the cached
			// value is dropped before Reload is enabled again.
			SelectedSteps.GetPropertyAccessor(mFunctionHasParameterInformationPropertySpecifier).ClearCachedData();
			RefreshReadOnlyState();
		}

		// This is used to detect when the module file was overwritten with edits so that stuff gets refreshed.
		void mModulePathControl_UnderlyingFileUpdated()
		{
			SelectedSteps.GetPropertyAccessor(mFunctionHasParameterInformationPropertySpecifier).ClearCachedData();
			// The file on disk has changed, so both cached values may be stale before the full
			// refresh.
			CommonCModules.IsPrototypeIncompatibleAccessor.ClearCachedData();
			RefreshContents();
		}

		private class FunctionNamePropertySpecifier : CommonCModuleFunctionNamePropertySpecifier
		{
			private const int UNDNAME_NAME_ONLY = 0x1000;

			Engine mEngine;
			public FunctionNamePropertySpecifier(Engine engine)
			{
				mEngine = engine;
			}

			public override object GetValue(object stepObject)
			{
				string dataName = (string)base.GetValue(stepObject);
				if (!string.IsNullOrEmpty(dataName))
				{
					string modulePath = GetCommonCModule(stepObject).ModulePath;
					CommonCAdapter cAdapter = GetModule(stepObject).Adapter as CommonCAdapter;
					string moduleAbsolutePath = this.FindFile(modulePath, stepObject);
					// A stored name that cannot be found among the module's functions, or whose
					// module cannot be located, is shown in its undecorated form, while the stored
					// value is left unchanged.
					if (moduleAbsolutePath == null || CommonCModuleSettingsCtrl.FindFunction(cAdapter.GetDllFunctions(moduleAbsolutePath), dataName) == null)
						dataName = UndecorateSymbol(dataName);
				}
				return dataName;
			}

			string FindFile(string relativePath, object stepObject)
			{
				Step step = stepObject as Step;
				string absolutePath = null;
				bool primaryFile;
				bool fileFound = mEngine.FindFile
					(relativePath,
					out absolutePath,
					out primaryFile,
					(FindFilePromptOptions.findFileOption_DontPromptUserIfBanned
					| FindFilePromptOptions.findFileOption_DontPromptUserIfFileFound),
					(FindFileSearchListOptions.findFileOption_SearchExtensionDirs
					| FindFileSearchListOptions.findFileOption_SearchSequenceFileDir),
					false,
					step.Sequence.SequenceFile);

				if (!fileFound)
					return null;

				return absolutePath;
			}

			private static string UndecorateSymbol(string symbolName)
			{
				// A 2048-character buffer holds the undecorated name. If UnDecorateSymbolName
				// returns 0, the raw symbol is returned unchanged.
				StringBuilder undecoratedNameBuffer = new StringBuilder(2048);
				int length = Win32Interop.WindowsFunction.UnDecorateSymbolName(
					symbolName, undecoratedNameBuffer, undecoratedNameBuffer.Capacity,
					UNDNAME_NAME_ONLY);
				if (length == 0)
					return symbolName;
				else
					return undecoratedNameBuffer.ToString();
			}

			/// <summary>
			/// Undo keeps the raw stored name, not the undecorated display value that GetValue may
			/// return.
			/// </summary>
			public override object GetStateForUndo(object stepObject)
			{
				// For undo/redo, we need to return the state of the object in its
				// native format. Note that since this is a simple string there is not much
				// point in doing a Clone()
				return base.GetValue(stepObject);
			}
		}

		private class ModulePathPropertySpecifier : CommonCModulePropertySpecifier, IPropertySpecifier
		{
			Engine mEngine;

			public ModulePathPropertySpecifier(Engine engine) : base("TS.SData.Call.LibPath")
			{
				mEngine = engine;
			}

			public object GetValue(object stepObject)
			{
				return GetCommonCModule(stepObject).ModulePath;
			}

			public object GetDefaultValue(object stepObject)
			{
				return GetCommonCModuleType(stepObject).ModulePath;
			}

			public bool IsEditable(object stepObject)
			{
				return IsPropertyEditable(stepObject);
			}

			string FindFile(string relativePath, object stepObject)
			{
				Step step = stepObject as Step;
				return CommonCModuleSettingsCtrl.FindFile(mEngine, step.Sequence.SequenceFile, relativePath);
			}

			public void SetValue(object stepObject, object newValue)
			{
				PropertyObject propObject = (stepObject as PropertyObject);
				string newLibPath = newValue as string;
				string oldLibPath = propObject.GetValString("TS.SData.Call.LibPath", 0);
				propObject.SetValString("TS.SData.Call.LibPath", 0, newLibPath);
				// The module is unloaded after the path is written, so a later load reads the new
				// library rather than a cached copy.
				GetModule(stepObject).Unload();

				string functionName = propObject.GetValString("TS.SData.Call.Func", 0);
				string newAbsoluteModulePath = FindFile(newLibPath, stepObject);
				// The function lookups here always go through the adapter registered under this
				// key name, not the step's own adapter.
				Adapter adapter = mEngine.GetAdapterByKeyName("DLL Flexible Prototype Adapter");
				CommonCAdapter commonCAdapter = adapter as CommonCAdapter;
				DllFunctions dllFunctions = commonCAdapter.GetDllFunctions(newAbsoluteModulePath);
				// When the new module has no function with the current symbol, the code looks for
				// one with the same display name as the old module's function. If none matches, it
				// falls back to that display name, and if the old function is also unknown the
				// symbol is left unchanged.
				if (CommonCModuleSettingsCtrl.FindFunction(dllFunctions, functionName) == null)
				{
					string oldAbsoluteModulePath = FindFile(oldLibPath, stepObject);
					DllFunctions oldDllFunctions = commonCAdapter.GetDllFunctions(oldAbsoluteModulePath);
					DllFunction dllFunction = CommonCModuleSettingsCtrl.FindFunction(oldDllFunctions, functionName);

					DllFunction newDefaultDllFunction = null;
					string lookupValue;
					if (dllFunction != null)
						lookupValue = dllFunction.DisplayName;
					else
						lookupValue = functionName;

					newDefaultDllFunction = CommonCModuleSettingsCtrl.FindFunctionByDisplayName(dllFunctions, lookupValue);

					string newSymbolToUse = null;
					if (newDefaultDllFunction != null)
						newSymbolToUse = newDefaultDllFunction.SymbolName;
					else if (dllFunction != null)
						newSymbolToUse = dllFunction.DisplayName;

					if (newSymbolToUse != null)
						propObject.SetValString("TS.SData.Call.Func", 0, newSymbolToUse);
				}
			}

			public object GetStateForUndo(object stepObject)
			{
				// For undo/redo, we need to return the state of the object in its
				// native format...
				PropertyObject propObject = (stepObject as PropertyObject);
				string modulePath = propObject.GetValString("TS.SData.Call.LibPath", 0);
				string functionName = propObject.GetValString("TS.SData.Call.Func", 0);

				// Undo saves the path and function name as a pair, because SetValue may rewrite
				// both.
				string[] state = new string[] { modulePath, functionName };
				return state;
			}

			public void RestoreStateForUndo(object stepObject, object stateObject)
			{
				string[] stringArray = stateObject as string[];
				PropertyObject propObject = (stepObject as PropertyObject);
				propObject.SetValString("TS.SData.Call.LibPath", 0, stringArray[0]);
				propObject.SetValString("TS.SData.Call.Func", 0, stringArray[1]);
			}
		}

		private class FunctionHasParameterInformationPropertySpecifier : CommonCModulePropertySpecifier, IPropertySpecifier
		{
			private Engine mEngine;
		
			public FunctionHasParameterInformationPropertySpecifier(Engine engine)
				: base(null)
			{
				mEngine = engine;
			}
		
			private bool FunctionHasParameterInformation(Step step)
			{
				bool retValue = false;
		
				CommonCModule commonCModule = step.Module as CommonCModule;
				string functionName = commonCModule.FunctionName;
				if (!string.IsNullOrEmpty(functionName))
				{
					CommonCAdapter commonCAdapter = step.Module.Adapter as CommonCAdapter;
					string absoluteModulePath = FindFile(mEngine, step.Sequence.SequenceFile, commonCModule.ModulePath);
					if (absoluteModulePath != null)
					{
						DllFunction dllFunction = FindFunction(commonCAdapter.GetDllFunctions(absoluteModulePath), functionName);
						if (dllFunction != null)
							retValue = dllFunction.HasParameterInformation;
					}
				}
				return retValue;
			}
		
			#region IPropertySpecifier Members
		
			public object GetValue(object stepObject)
			{
				return FunctionHasParameterInformation(stepObject as Step);
			}
		
			public object GetDefaultValue(object stepObject)
			{
				// The default is false because a call has no prototype by default.
				return false;	// no call has prototype as default
			}
		
			public bool IsEditable(object stepObject)
			{
				return false;
			}
		
			public void SetValue(object stepObject, object newValue)
			{
				 throw new Exception("The method or operation is not implemented.");
			}
		
			public object GetStateForUndo(object stepObject)
			{
				 throw new Exception("The method or operation is not implemented.");
			}
		
			public void RestoreStateForUndo(object stepObject, object stateObject)
			{
				 throw new Exception("The method or operation is not implemented.");
			}
		
			#endregion
		}
		
		private class CodeTemplatePropertySpecifier: CommonCModulePropertySpecifier, IPropertySpecifier, ICustomizedRedo
		{
			/// <summary>
			/// COM error code the engine raises when the template is managed locally; it is ignored
			/// rather than reported.
			/// </summary>
			private const int TemplateManagedLocallyErrorCode = -17604;

			public CodeTemplatePropertySpecifier() : base("TS.SData.CodeTemplateName")
			{ }

			public object GetValue(object stepObject)
			{
				return GetCommonCModule(stepObject).CodeTemplateName;
			}

			public object GetDefaultValue(object stepObject)
			{
				return GetCommonCModuleType(stepObject).CodeTemplateName;
			}

			public bool IsEditable(object stepObject)
			{
				return IsPropertyEditable(stepObject);
			}

			public void SetValue(object stepObject, object newValue)
			{
				CommonCModule module = GetCommonCModule(stepObject);
				string oldTemplateName = module.CodeTemplateName;
				string newTemplateName = newValue as string;
				if (oldTemplateName != newTemplateName)
				{
					module.CodeTemplateName = newTemplateName;
					try
					{
						module.LoadPrototypeFromCodeTemplate();
					}
					catch (COMException e)
					{
						// If we failed to load the prototype because an exception was thrown, restore the old value.
						module.CodeTemplateName = oldTemplateName;
						// Only this error code is swallowed after the old template name is
						// restored. Any other COM failure is rethrown, also after the restore.
						if (e.ErrorCode != TemplateManagedLocallyErrorCode)
							throw;
					}
				}
			}

			public object GetStateForUndo(object stepObject)
			{
				// The whole step is cloned because loading a prototype from a template changes
				// more than the template name.
				return ClonePropertyObject(GetStep(stepObject).AsPropertyObject());
			}

			public void RestoreStateForUndo(object stepObject, object stateObject)
			{
				ReplacePropertyObject(GetStep(stepObject).AsPropertyObject(), stateObject as PropertyObject);
			}

			/// <summary>
			/// Redo reuses the saved undo state instead of calling SetValue again.
			/// </summary>
			public bool UseUndoStateForRedo
			{
				get
				{
					return true;
				}
			}
		}
	}
}
