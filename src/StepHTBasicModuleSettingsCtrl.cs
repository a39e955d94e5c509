/*
 * Provides a Windows Forms settings panel for an HTBasic module step, with a subroutine file path,
 * a subroutine name, a show-application checkbox, a working-directory mode and a directory path.
 * Initialize sets the button images and dialog options, then binds each control to a property
 * specifier from HTBasicModuleCollection so the control reads and writes that module property
 * itself. RefreshContents reloads those values and recomputes which controls are enabled, but only
 * on initial load or a step change. The edit and create buttons check the values with ValidValues,
 * then hand off to the collection's invokers and refresh the path afterwards. The browse button
 * opens the engine's file dialog and writes the chosen directory back through the bound text box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using NationalInstruments.TestStand.Interop.Controls.Ax;

using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.SeqEdit.Support.Extensibility;
using NationalInstruments.TestStand.SeqEdit.Support.UI;

using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
	/// <summary>
	/// Summary description for StepHTBasicModuleSettingsCtrl.
	/// </summary>
	internal class StepHTBasicModuleSettingsCtrl : ModuleUI.StepModuleSettingsCtrlBase, IHelpSupport
	{
		//HTB Settings group
		private PathControl mHTBPath;
		private TSLabel mHTBSubroutineNameLbl;

		private TSLabel mHTBSubroutineFilePathNameLbl;

		private TSLabel mHTBBasicWorkingDirectoryLbl;

		private TSCheckBox mHTBShowHTBasicApplication;
		private TSTextBox mHTBSubroutineNameText;
		private TSTextBoxContainer mHTBSubroutineNameTextContainer;
		/// <summary>
		/// Selects how the working directory is set; only the WorkingDirSpecified choice, on a step
		/// that is not read-only, enables the directory text box and browse button below.
		/// </summary>
		private TSComboBox mHTBWorkingDirectoryCmb;  
		
		/// <summary>
		/// Hint label whose visibility is driven by EnableCodeButtons: it is shown whenever the
		/// development server check or the read-only check disables the code buttons.
		/// </summary>
		private TSLabel mHTBSpecifyHTBasicDevelopmentLbl;

		private TSTextBox mHTBWorkingDirectoryPath;
		/// <summary>
		/// Hosts the working directory text box at the same location, size and tab index, as the
		/// subroutine name container does for its box.
		/// </summary>
		private TSTextBoxContainer mHTBWorkingDirectoryPathContainer;
		private TSButton mDirectoryButton;

		private TSButton mHTBEditSubroutineButton;
		private TSButton mHTBCreateSubroutineButton;
		private TSErrorProvider mErrorProvider;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Only builds the child controls; images, dialog options and property bindings are applied
		/// later in Initialize.
		/// </summary>
		public StepHTBasicModuleSettingsCtrl() : base()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}


        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() 
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StepHTBasicModuleSettingsCtrl));
            this.mHTBPath = new NationalInstruments.TestStand.SeqEdit.Support.PathControl();
            this.mHTBSubroutineNameLbl = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mHTBSubroutineNameText = new NationalInstruments.TestStand.SeqEdit.Support.TSTextBox();
            this.mHTBSubroutineNameTextContainer = new NationalInstruments.TestStand.SeqEdit.Support.TSTextBoxContainer();
            this.mHTBShowHTBasicApplication = new NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox();
            this.mHTBBasicWorkingDirectoryLbl = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mHTBWorkingDirectoryCmb = new NationalInstruments.TestStand.SeqEdit.Support.TSComboBox();
            this.mHTBSubroutineFilePathNameLbl = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mHTBSpecifyHTBasicDevelopmentLbl = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mHTBWorkingDirectoryPath = new NationalInstruments.TestStand.SeqEdit.Support.TSTextBox();
            this.mHTBWorkingDirectoryPathContainer = new NationalInstruments.TestStand.SeqEdit.Support.TSTextBoxContainer();
            this.mDirectoryButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
            this.mHTBEditSubroutineButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
            this.mHTBCreateSubroutineButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
            this.mErrorProvider = new NationalInstruments.TestStand.SeqEdit.Support.TSErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.mHTBWorkingDirectoryCmb)).BeginInit();
            this.SuspendLayout();
            // 
            // mHTBPath
            // 
            this.mHTBPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.mHTBPath.BackColor = System.Drawing.Color.Transparent;
            this.mHTBPath.CommandDescription = "CHANGE_FILEPATHNAME";
            this.mHTBPath.EnableErrorProvider = true;
            this.mHTBPath.HighlightNonDefaultValues = false;
            this.mHTBPath.Location = new System.Drawing.Point(218, 8);
            this.mHTBPath.MRULookupString = "";
            this.mHTBPath.Name = "mHTBPath";
            this.mHTBPath.RelativePath = "";
            this.mHTBPath.Size = new System.Drawing.Size(526, 48);
            this.mHTBPath.TabIndex = 1;
            this.mHTBPath.UseProcessModelMRUList = false;
            // 
            // mHTBSubroutineNameLbl
            // 
            this.mHTBSubroutineNameLbl.Location = new System.Drawing.Point(3, 57);
            this.mHTBSubroutineNameLbl.Name = "mHTBSubroutineNameLbl";
            this.mHTBSubroutineNameLbl.Size = new System.Drawing.Size(115, 13);
            this.mHTBSubroutineNameLbl.TabIndex = 2;
            this.mHTBSubroutineNameLbl.Text = "SUBROUTINE_NAME";
            // 
            // mHTBSubroutineNameText
            // 
            this.mHTBSubroutineNameText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.mHTBSubroutineNameText.CommandDescription = "CHANGE_SUBROUTINE_NAME";
            this.mHTBSubroutineNameText.DisplayString = "";
            this.mHTBSubroutineNameText.HighlightNonDefaultValues = false;
            this.mHTBSubroutineNameText.Location = new System.Drawing.Point(218, 57);
            this.mHTBSubroutineNameText.MaxLength = 15;
            this.mHTBSubroutineNameText.Name = "mHTBSubroutineNameText";
            this.mHTBSubroutineNameText.Size = new System.Drawing.Size(499, 20);
            this.mHTBSubroutineNameText.TabIndex = 3;
            this.mHTBSubroutineNameText.Validated += new System.EventHandler(this.mHTBSubroutineNameText_Validated);
            // 
            // mHTBSubroutineNameTextContainer
            // 
            this.mHTBSubroutineNameTextContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.mHTBSubroutineNameTextContainer.Location = new System.Drawing.Point(218, 57);
            this.mHTBSubroutineNameTextContainer.Name = "mHTBSubroutineNameTextContainer";
            this.mHTBSubroutineNameTextContainer.Size = new System.Drawing.Size(499, 20);
            this.mHTBSubroutineNameTextContainer.TabIndex = 3;
            this.mHTBSubroutineNameTextContainer.ChildControl = this.mHTBSubroutineNameText;
            // 
            // mHTBShowHTBasicApplication
            // 
            this.mHTBShowHTBasicApplication.CommandDescription = "CHANGE_SHOW_HTBASIC_APPLICATION_WHEN_CALLED";
            this.mHTBShowHTBasicApplication.Location = new System.Drawing.Point(218, 132);
            this.mHTBShowHTBasicApplication.Name = "mHTBShowHTBasicApplication";
            this.mHTBShowHTBasicApplication.Size = new System.Drawing.Size(275, 17);
            this.mHTBShowHTBasicApplication.TabIndex = 7;
            this.mHTBShowHTBasicApplication.Text = "SHOW_HTBASIC_APPLICATION_WHEN_CALLED";
            this.mHTBShowHTBasicApplication.UseVisualStyleBackColor = true;
            // 
            // mHTBBasicWorkingDirectoryLbl
            // 
            this.mHTBBasicWorkingDirectoryLbl.Location = new System.Drawing.Point(3, 156);
            this.mHTBBasicWorkingDirectoryLbl.Name = "mHTBBasicWorkingDirectoryLbl";
            this.mHTBBasicWorkingDirectoryLbl.Size = new System.Drawing.Size(181, 13);
            this.mHTBBasicWorkingDirectoryLbl.TabIndex = 8;
            this.mHTBBasicWorkingDirectoryLbl.Text = "HTBASIC_WORKING_DIRECTORY";
            // 
            // mHTBWorkingDirectoryCmb
            // 
            this.mHTBWorkingDirectoryCmb.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.mHTBWorkingDirectoryCmb.CommandDescription = "CHANGE_HTBASIC_WORKING_DIRECTORY";
            this.mHTBWorkingDirectoryCmb.Location = new System.Drawing.Point(218, 156);
            this.mHTBWorkingDirectoryCmb.Name = "mHTBWorkingDirectoryCmb";
            this.mHTBWorkingDirectoryCmb.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mHTBWorkingDirectoryCmb.OcxState")));
            this.mHTBWorkingDirectoryCmb.Size = new System.Drawing.Size(499, 19);
            this.mHTBWorkingDirectoryCmb.TabIndex = 9;
            this.mHTBWorkingDirectoryCmb.Changed += new NationalInstruments.TestStand.Interop.Controls.Ax._TSComboBoxEvents_ChangedEventHandler(this.mHTBWorkingDirectoryCmb_Changed);
            // 
            // mHTBSubroutineFilePathNameLbl
            // 
            this.mHTBSubroutineFilePathNameLbl.Location = new System.Drawing.Point(3, 8);
            this.mHTBSubroutineFilePathNameLbl.Name = "mHTBSubroutineFilePathNameLbl";
            this.mHTBSubroutineFilePathNameLbl.Size = new System.Drawing.Size(166, 13);
            this.mHTBSubroutineFilePathNameLbl.TabIndex = 0;
            this.mHTBSubroutineFilePathNameLbl.Text = "SUBROUTINE_FILEPATHNAME";
            // 
            // mHTBSpecifyHTBasicDevelopmentLbl
            // 
            this.mHTBSpecifyHTBasicDevelopmentLbl.Location = new System.Drawing.Point(215, 83);
            this.mHTBSpecifyHTBasicDevelopmentLbl.Name = "mHTBSpecifyHTBasicDevelopmentLbl";
            this.mHTBSpecifyHTBasicDevelopmentLbl.Size = new System.Drawing.Size(190, 13);
            this.mHTBSpecifyHTBasicDevelopmentLbl.TabIndex = 4;
            this.mHTBSpecifyHTBasicDevelopmentLbl.Text = "SPECIFY_HTBASIC_DEVELOPMENT";
            // 
            // mHTBWorkingDirectoryPath
            // 
            this.mHTBWorkingDirectoryPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.mHTBWorkingDirectoryPath.CommandDescription = "CHANGE_WORKING_DIRECTORY";
            this.mHTBWorkingDirectoryPath.DisplayString = "";
            this.mHTBWorkingDirectoryPath.Location = new System.Drawing.Point(218, 181);
            this.mHTBWorkingDirectoryPath.MaxLength = 0;
            this.mHTBWorkingDirectoryPath.Name = "mHTBWorkingDirectoryPath";
            this.mHTBWorkingDirectoryPath.Size = new System.Drawing.Size(499, 20);
            this.mHTBWorkingDirectoryPath.TabIndex = 10;
            // 
            // mHTBWorkingDirectoryPathContainer
            // 
            this.mHTBWorkingDirectoryPathContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.mHTBWorkingDirectoryPathContainer.Location = new System.Drawing.Point(218, 181);
            this.mHTBWorkingDirectoryPathContainer.Name = "mHTBWorkingDirectoryPathContainer";
            this.mHTBWorkingDirectoryPathContainer.Size = new System.Drawing.Size(499, 20);
            this.mHTBWorkingDirectoryPathContainer.TabIndex = 10;
            this.mHTBWorkingDirectoryPathContainer.ChildControl = this.mHTBWorkingDirectoryPath;
            // 
            // mDirectoryButton
            // 
            this.mDirectoryButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mDirectoryButton.CommandDescription = "CHANGE_HTBASIC_WORKING_DIRECTORY ";
            this.mDirectoryButton.ImageIndex = 0;
            this.mDirectoryButton.Location = new System.Drawing.Point(720, 177);
            this.mDirectoryButton.MaximumSize = new System.Drawing.Size(24, 24);
            this.mDirectoryButton.MinimumSize = new System.Drawing.Size(24, 24);
            this.mDirectoryButton.Name = "mDirectoryButton";
            this.mDirectoryButton.Size = new System.Drawing.Size(24, 24);
            this.mDirectoryButton.TabIndex = 11;
            this.mDirectoryButton.Text = "B";
            this.mDirectoryButton.ToolTipText = "BROWSE_BUTTON_TOOLTIP";
            this.mDirectoryButton.UseVisualStyleBackColor = true;
            this.mDirectoryButton.Click += new System.EventHandler(this.mDirectoryButton_Click);
            // 
            // mHTBEditSubroutineButton
            // 
            this.mHTBEditSubroutineButton.CommandDescription = "CHANGE_EDIT_CODE";
            this.mHTBEditSubroutineButton.ImageIndex = 1;
            this.mHTBEditSubroutineButton.Location = new System.Drawing.Point(218, 102);
            this.mHTBEditSubroutineButton.MaximumSize = new System.Drawing.Size(24, 24);
            this.mHTBEditSubroutineButton.MinimumSize = new System.Drawing.Size(24, 24);
            this.mHTBEditSubroutineButton.Name = "mHTBEditSubroutineButton";
            this.mHTBEditSubroutineButton.Size = new System.Drawing.Size(24, 24);
            this.mHTBEditSubroutineButton.TabIndex = 5;
            this.mHTBEditSubroutineButton.Text = "E";
            this.mHTBEditSubroutineButton.ToolTipText = "EDIT_SUBROUTINE";
            this.mHTBEditSubroutineButton.UseVisualStyleBackColor = true;
            this.mHTBEditSubroutineButton.Click += new System.EventHandler(this.mHTBEditSubroutineButton_Click);
            // 
            // mHTBCreateSubroutineButton
            // 
            this.mHTBCreateSubroutineButton.CommandDescription = "CHANGE_CREATE_CODE";
            this.mHTBCreateSubroutineButton.ImageIndex = 2;
            this.mHTBCreateSubroutineButton.Location = new System.Drawing.Point(248, 102);
            this.mHTBCreateSubroutineButton.MaximumSize = new System.Drawing.Size(24, 24);
            this.mHTBCreateSubroutineButton.MinimumSize = new System.Drawing.Size(24, 24);
            this.mHTBCreateSubroutineButton.Name = "mHTBCreateSubroutineButton";
            this.mHTBCreateSubroutineButton.Size = new System.Drawing.Size(24, 24);
            this.mHTBCreateSubroutineButton.TabIndex = 6;
            this.mHTBCreateSubroutineButton.Text = "C";
            this.mHTBCreateSubroutineButton.ToolTipText = "CREATE_SUBROUTINE";
            this.mHTBCreateSubroutineButton.UseVisualStyleBackColor = true;
            this.mHTBCreateSubroutineButton.Click += new System.EventHandler(this.mHTBCreateSubroutineButton_Click);
            // 
            // mErrorProvider
            // 
            this.mErrorProvider.BlinkingRate = 250;
            this.mErrorProvider.CommandDescription = "";
            this.mErrorProvider.ControlName = "mErrorProvider";
            // 
            // StepHTBasicModuleSettingsCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScrollMinSize = new System.Drawing.Size(503, 215);
            this.Controls.Add(this.mHTBCreateSubroutineButton);
            this.Controls.Add(this.mHTBEditSubroutineButton);
            this.Controls.Add(this.mDirectoryButton);
            this.Controls.Add(this.mHTBWorkingDirectoryPathContainer);
            this.Controls.Add(this.mHTBSpecifyHTBasicDevelopmentLbl);
            this.Controls.Add(this.mHTBSubroutineFilePathNameLbl);
            this.Controls.Add(this.mHTBBasicWorkingDirectoryLbl);
            this.Controls.Add(this.mHTBShowHTBasicApplication);
            this.Controls.Add(this.mHTBSubroutineNameTextContainer);
            this.Controls.Add(this.mHTBSubroutineNameLbl);
            this.Controls.Add(this.mHTBPath);
            this.Controls.Add(this.mHTBWorkingDirectoryCmb);
            this.Name = "StepHTBasicModuleSettingsCtrl";
            this.ResourceStringCategory = "STEP_MODULE_HTBASIC_SETTINGS";
            ((System.ComponentModel.ISupportInitialize)(this.mHTBWorkingDirectoryCmb)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

		/// <summary>
		/// Initialize
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();

			// Set the dialog button images
			this.mHTBEditSubroutineButton.Text = "";
			// The designer placeholder letters E, C and B are cleared so that only the images set
			// below appear on the buttons.
			this.mHTBCreateSubroutineButton.Text = "";
			this.mDirectoryButton.Text = "";
			
			this.mHTBEditSubroutineButton.Image = (Bitmap)TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_EditCode.ico"];
			this.mHTBCreateSubroutineButton.Image = (Bitmap)TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_CreateCode.ico"];
			this.mDirectoryButton.Image = (Bitmap)TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_Browse.ico"];
			
			// The filter is a list of description and pattern pairs separated by pipes, ended by a
			// double pipe; for example, if the first translation were "Programs", the string would
			// start "Programs (*.prg)|*.prg|".
			string fileFilter = base.Translator.Translate("PRO_FILES_MSG", "HTBASIC_ADAPTER");
			fileFilter += " (*.prg)|*.prg|";
			fileFilter += base.Translator.Translate("ALL_FILES", "COMMON_DLG");
			fileFilter += " (*.*)|*.*||";

			// Set the maximum subroutine length to 15 to match NIStep
			this.mHTBSubroutineNameText.MaxLength = 15;
	
			// Initialize the combo boxes
			this.mHTBWorkingDirectoryCmb.Initialize(EnumerationInfo.GetHTBasicWorkingDirTypes());

			// Initialize the file path control
			this.mHTBPath.BrowseButtonToolTip = this.Translator.Translate("BROWSE_BUTTON_TOOLTIP");
			this.mHTBPath.FileDialogOptions.Title = this.Translator.Translate("MODULE_BROWSE_TITLE", "HTBASIC_ADAPTER");
			// Matches the first pattern in the filter, so a name typed without an extension is
			// given .prg.
			this.mHTBPath.FileDialogOptions.DefaultExt = "prg";
			this.mHTBPath.FileDialogOptions.Filter = fileFilter;
			// A file that does not exist yet may be chosen, because the create button makes it;
			// ValidValues(true) accepts a missing file for the same reason.
			this.mHTBPath.FileDialogOptions.FileMustExist = false;

			// Connect the controls with their module property specifiers
			this.mHTBPath.PropertySpecifier = HTBasicModuleCollection.SubroutineFilePathSpecifier;
			this.mHTBSubroutineNameText.PropertySpecifier = HTBasicModuleCollection.SubroutineNameSpecifier;
			this.mHTBShowHTBasicApplication.PropertySpecifier = HTBasicModuleCollection.ShowHTBasicAppSpecifier;
			this.mHTBWorkingDirectoryCmb.PropertySpecifier = HTBasicModuleCollection.WorkingDirectorySpecifier;
			this.mHTBWorkingDirectoryPath.PropertySpecifier = HTBasicModuleCollection.WorkingDirectorySpecifiedPathSpecifier;

			// Initialize the Error Provider
			mErrorProvider.Initialize(base.Translator);
			// In a 64-bit process the path control's own error provider is turned off and this
			// panel's provider shows its icon at the control's top-left corner with no padding;
			// RefreshContents then sets the message.
			if (System.Environment.Is64BitProcess)
			{
				mHTBPath.EnableErrorProvider = false;
				mErrorProvider.SetIconAlignment(mHTBPath, System.Windows.Forms.ErrorIconAlignment.TopLeft);
				mErrorProvider.SetIconPadding(mHTBPath, 0);
			}
		}
		

		/// <summary>
		/// RefreshContents
		/// </summary>
		protected override void RefreshContents(StepSettingsPanel.RefreshReasons refreshReason)
		{
			// Set on every refresh, before the reason check, so the path control always refers to
			// the sequence file of the current edit context.
			this.mHTBPath.CurrentSequenceFile = SelectedSteps.EditManager.EditContext.SequenceFile;

			// RefreshReasons is tested as a set of flags: a reason containing InitialLoad or
			// StepChanged reloads all five controls, and any other reason changes only the
			// sequence file above.
			if ((refreshReason & (StepSettingsPanel.RefreshReasons.InitialLoad | StepSettingsPanel.RefreshReasons.StepChanged)) != 0)
			{
				this.mHTBPath.RefreshControlValue();
				this.mHTBSubroutineNameText.RefreshControlValue();
				this.mHTBShowHTBasicApplication.RefreshControlValue();
				this.mHTBWorkingDirectoryCmb.RefreshControlValue();
				this.mHTBWorkingDirectoryPath.RefreshControlValue();

				// Both methods read the combo selection and the edit manager state, so they run
				// after the values have been reloaded.
				this.EnableWorkingDirectoryControls();
				this.EnableCodeButtons();
				
				if (System.Environment.Is64BitProcess)
				{
					mErrorProvider.SetError(this.mHTBPath, base.Translator.Translate("NO_LONGER_SUPPORTED_ERROR_PROVIDER_MSG", "HTBASIC_ADAPTER"), true);
				}
			}
		}

		/// <summary>
		/// RegisterForGotoLocation
		/// </summary>
		protected override void RegisterForGotoLocation()
		{
			this.RegisterControlForGotoLocation(this.mHTBPath);
			this.RegisterControlForGotoLocation(this.mHTBSubroutineNameText);
			this.RegisterControlForGotoLocation(this.mHTBShowHTBasicApplication);
			this.RegisterControlForGotoLocation(this.mHTBWorkingDirectoryCmb);
			this.RegisterControlForGotoLocation(this.mHTBWorkingDirectoryPath);
		}

		#region HTBasicModuleSettingsCtrl Events
		/// <summary>
		/// Normalizes the subroutine name when the box loses focus. It is skipped when the selected
		/// steps hold different names, so one typed value never overwrites them all.
		/// </summary>
		private void mHTBSubroutineNameText_Validated(object sender, System.EventArgs e)
		{
			// Set the new value with the first character uppercase and all other characters lowercase
			if(!mHTBSubroutineNameText.HasMultipleValues)
			{
				string value = mHTBSubroutineNameText.Value as string;
				value = value.Trim();
				if (value.Length > 0)
				{	
					// The first character is upper-cased and the rest lower-cased; for example, "
					// mySUB " is trimmed to "mySUB" and becomes "Mysub", while a blank entry stays
					// empty.
					value = value.Substring(0, 1).ToUpperInvariant()  + value.Substring(1, value.Length - 1).ToLowerInvariant();
				}

				bool retained = mHTBSubroutineNameText.SetControlValue(value);

				// Note:  We don't check whether the command succeeded or not because the 
				// following cases can cause it to fail:  
				// *  The value is being set to the same setting it was already set. 
				// *  the value can not be written (read only settings for instances, unregistered step, etc) 
				// *  Undo is disabled
				// *  The command can't be recorded (In Doing, an override callback said to forget the op, In
				//      Undo/Redo, the Step was deleted in between the original op and now).

			}
            
		}
		#endregion

        #region private Methods
        private void EnableWorkingDirectoryControls()
        {
            // A null selection leaves the directory box and browse button disabled.
            object value = this.mHTBWorkingDirectoryCmb.SelectedValue;
            bool workingDirSpecified = false;
            if (value != null)
            {
                workingDirSpecified = ((HTBasicWorkingDirTypes)value == HTBasicWorkingDirTypes.WorkingDirSpecified) && !this.SelectedSteps.EditManager.ReadOnly;
            }

            this.mHTBWorkingDirectoryPath.Enabled = workingDirSpecified;
            this.mDirectoryButton.Enabled = workingDirSpecified;
        }

        /// <summary>
        /// Enabling needs both that the engine can find the adapter's development server path and
        /// that editing is not read-only, and also that exactly one step is selected.
        /// </summary>
        private void EnableCodeButtons()
        {
            // test whether Dev Svr is installed
            HTBasicAdapter adapter = Engine.GetAdapterByKeyName("HTBasic Adapter") as HTBasicAdapter;
            string temp;
            bool isDir;
            // Prompting is disabled and the directory is not added to the search list, so this
            // check shows no dialog and leaves the search list unchanged.
            bool retVal = Engine.FindFile(adapter.DevelopmentServerPath, out temp, out isDir, FindFilePromptOptions.FindFile_PromptDisable, FindFileSearchListOptions.FindFile_AddDirToSrchList_No, false, null);

            bool enableButtons = retVal && (this.SelectedSteps.EditManager.ReadOnly == false);
            this.mHTBSpecifyHTBasicDevelopmentLbl.Visible = !enableButtons;

            // must have one step selected
            enableButtons = enableButtons && (this.SelectedSteps.Count == 1);

            this.mHTBEditSubroutineButton.Enabled = enableButtons;
            this.mHTBCreateSubroutineButton.Enabled = enableButtons;
        }

        #endregion

        private void mHTBWorkingDirectoryCmb_Changed(object sender, NationalInstruments.TestStand.Interop.Controls.Ax._TSComboBoxEvents_ChangedEvent e)
        {
            // Re-evaluates the enabled state as soon as the mode changes, without waiting for a
            // refresh.
            this.EnableWorkingDirectoryControls();
        }

        private void mHTBWorkingDirectoryPath_Validating(object sender, CancelEventArgs e)
        {
          	object value = this.mHTBWorkingDirectoryCmb.SelectedValue;
            bool workingDirSpecified = (value != null) && ((HTBasicWorkingDirTypes)value == HTBasicWorkingDirTypes.WorkingDirSpecified);
            if (workingDirSpecified)
            {
                string temp = mHTBWorkingDirectoryPath.Value as string;
                int tempCount = temp.Length;
            }
        }


        /// <summary>
        /// Check whether the selections are valid
        /// </summary>
        /// <returns>
        /// True:  Selections are valid
        /// False: Selections are invalid
        /// </returns>
        bool ValidValues(bool createCode)
        {
            // Runs its checks in order and stops at the first failure: an empty name, then a path
            // the control rejects, then, for editing only, a path that does not resolve to an
            // existing absolute file. Each failure shows a message box, moves focus to the
            // offending control and returns false.
            bool valid = true;

            string subName = mHTBSubroutineNameText.Value as string;
            if (subName.Length <= 0)
            {
                System.Windows.Forms.MessageBox.Show(Translator.Translate("NO_FUNC_NAME", "HTBASIC_ADAPTER"), Translator.Translate("HT_ADP_MSG_TITLE", "HTBASIC_ADAPTER"));
                mHTBSubroutineNameText.Focus();
                valid = false;
            }
            else
            {
                string pathInfo; 
                if (!mHTBPath.ContainsValidPath(out pathInfo))
                {
					string msg = Translator.Translate("INVALID_PATH", "HTBASIC_ADAPTER");

					// The control's path details are appended on a new line, giving "translated
					// message\npathInfo".
					msg = msg + "\n" + pathInfo;

                    System.Windows.Forms.MessageBox.Show(msg, Translator.Translate("HT_ADP_MSG_TITLE", "HTBASIC_ADAPTER"));
					mHTBPath.Focus();
					valid = false;
                }
                    // test if filename exists; if createCode, then it's OK if it doesn't exist
                else if (!createCode && !mHTBPath.ContainsValidAbsolutePath)
                {
                    System.Windows.Forms.MessageBox.Show(Translator.Translate("UNABLE_TO_EDIT_SRC_SRC_NOT_FOUND", "HTBASIC_ADAPTER"), Translator.Translate("HT_ADP_MSG_TITLE", "HTBASIC_ADAPTER"));
                    mHTBPath.Focus();
                    valid = false;
                }
            }

            return valid;
        }

        /// <summary>
        /// Edit the code of the selected options
        /// </summary>
        private void EditCode()
        {
			// Passing false requires the subroutine file to exist before it can be edited.
			if (this.ValidValues(false))
			{
				// This panel assumes the selected steps' modules form an HTBasicModuleCollection.
				HTBasicModuleCollection htbaseColl = (HTBasicModuleCollection)this.SelectedSteps.Modules;
                bool retValue = htbaseColl.EditCodeInvoker.Invoke(mHTBEditSubroutineButton);
                if (retValue)
                {
					// The command succeeded and modified the path value so we need to refresh the
					// control manually since the change spy does not recognize this type of change.
					this.mHTBPath.RefreshControlValue();
                }
			}
		}
		/// <summary>
		/// Create the subroutine for the selected options
		/// </summary>
		private void CreateCode()
		{
            // Passing true lets validation accept a path whose file does not exist yet.
            if (this.ValidValues(true))
            {
                HTBasicModuleCollection htbaseColl = (HTBasicModuleCollection)this.SelectedSteps.Modules;
                bool retValue = htbaseColl.CreateCodeInvoker.Invoke(mHTBCreateSubroutineButton);
                if (retValue)
                {
					// The command succeeded and modified the path value so we need to refresh the
					// control manually since the change spy does not recognize this type of change.
					this.mHTBPath.RefreshControlValue();
                }
			}
		}

        /// <summary>
        ///  Function to Browse Directory
        /// </summary>
        private void BrowseDirectory()
        {
            //Displaying the Existing Working Directory
            string tempDirName = mHTBWorkingDirectoryPath.Value as string;

            // Opens the engine's file dialog at the current working directory text, with an empty
            // extension and filter and the option and flag values below as given.
            string dlgTitle = this.Translator.Translate("WORKING_DIRECTORY_BROWSE_TITLE", "STEP_MODULE_HTBASIC_SETTINGS");
            int options = 512;
            int win32Flags = 2052;

            SequenceFile seqFile = this.SelectedSteps.EditManager.EditContext.SequenceFile;

            string defaultExtension = "";
            string fileFilter = "";

            string[] pathNames;
            string[] pathInfos;
            // Type.Missing fills the optional ref arguments that this call does not use.
            object initialDir = Type.Missing;
            object fileNameOnlyReturnVal = Type.Missing;

            //"OK_BTN_LABEL":  &OK
            string buttonLabel = this.Translator.Translate("OK_BTN_LABEL", "COMMON_DLG");

            bool retVal = Engine.DisplayFileDialog(dlgTitle, buttonLabel, 
                    tempDirName, out pathNames, out pathInfos,
                    options, defaultExtension, win32Flags,
                    fileFilter, seqFile,
                    ref initialDir, ref fileNameOnlyReturnVal);

            // check, so that cancel was not selected on the Browse Directory Dialog
            if (retVal)
            {
                // Only the first returned path is written, through the control's property binding,
                // so the change goes to the working directory path property.
                bool retained = this.mHTBWorkingDirectoryPath.SetControlValue(pathNames[0]);
                // Note:  We don't check whether the command succeeded or not because the 
                // following cases can cause it to fail:  
                // *  The value is being set to the same setting it was already set. 
                // *  the value can not be written (read only settings for instances, unregistered step, etc) 
                // *  Undo is disabled
                // *  The command can't be recorded (In Doing, an override callback said to forget the op, In
                //      Undo/Redo, the Step was deleted in between the original op and now).
            }
        }

        #region Button Click Events
        /// <summary>
        /// The three click handlers only forward to the methods above, so validation and dialogs
        /// stay in those methods.
        /// </summary>
        private void mHTBEditSubroutineButton_Click(object sender, System.EventArgs e)
        {
            this.EditCode();
        }

        private void mHTBCreateSubroutineButton_Click(object sender, System.EventArgs e)
        {
            this.CreateCode();
        }

        private void mDirectoryButton_Click(object sender, System.EventArgs e)
        {
            this.BrowseDirectory();
        }

        #endregion


		#region IHelpSupport Members
		/// <summary>
		/// HelpFilePath
		/// </summary>
		public string HelpFilePath
		{
			get
			{
				// Returns an empty string for every step.
				return string.Empty;
			}
		}

		/// <summary>
		/// HelpID
		/// </summary>
		public int HelpID
		{
			get
			{
                // Returns the same fixed ID whatever step or settings are shown.
                return 9304;
			}
		}
		#endregion

	}
}
