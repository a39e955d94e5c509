/*
 * Provides the step settings panel for plain DLL code modules, built on the shared C module
 * settings control. Initialize limits module browsing to .dll files and registers a modeless
 * source-code panel, which the source code button opens through its stored id. Parameters come
 * from the selected steps' DLL module collection.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using NationalInstruments.TestStand.SeqEdit;
using NationalInstruments.TestStand.SeqEdit.Support;

namespace SeqEdit
{
	internal class StepDllModuleSettingsCtrl : CommonCModuleSettingsCtrl, IHelpSupport
	{
		private System.ComponentModel.IContainer components = null;
		
		private int mSourceCodePanelId = -1;
		
		public StepDllModuleSettingsCtrl()
		{
			InitializeComponent();
		}

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StepDllModuleSettingsCtrl));
			((System.ComponentModel.ISupportInitialize)(this.mFunctionNameComboBox)).BeginInit();
			this.SuspendLayout();
			this.mFunctionNameComboBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mFunctionNameComboBox.OcxState")));
			// 
			// StepDllModuleSettingsCtrl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "StepDllModuleSettingsCtrl";
			this.ResourceStringCategory = "STEP_MODULE_DLL_SETTINGS";
			((System.ComponentModel.ISupportInitialize)(this.mFunctionNameComboBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
		
		protected override void Initialize()
		{
			// This most-recently-used key is separate from the CVI panel's key.
			mModulePathControl.MRULookupString = "_FlexCAdp_LibraryMRUList";
			
			base.Initialize();
			
			// Unlike the CVI panel, the filter is fixed once here and not rebuilt on each browse.
			// The single %1 becomes the translated name, and the "||" ending closes the filter.
			string filterString = "%1 (*.dll)|*.dll||";
			filterString = filterString.Replace( "%1", Translator.Translate( "DYNAMIC_LINK_LIBRARIES", "STEP_MODULE_COMMONC_SETTINGS" ) );
			mModulePathControl.FileDialogOptions.Filter = filterString;
			mModulePathControl.AddWorkspaceFiles = true;
			mModulePathControl.WorkspaceFilter = "dll";
						
			// The id returned here is what OnSourceCodeButtonClicked passes to ShowForm.
			mSourceCodePanelId = NewModelessForm( "DLL_SOURCE_CODE_FILES", typeof(DLLSourceCodePanel) );
		}
		
		protected override void RefreshContents(StepSettingsPanel.RefreshReasons refreshReason)
		{
			base.RefreshContents(refreshReason);
			// Nothing to do 
		}

		protected override void RegisterForGotoLocation()
		{
			base.RegisterForGotoLocation();
			// Nothing to do 
		}

		/// <summary>
		/// Takes the parameters from the DLL module collection of the selected steps.
		/// </summary>
		public override ParametersCollectionBase Parameters
		{
			get
			{
				DllModuleCollection dllModules = SelectedSteps.Modules as DllModuleCollection;
				return dllModules.Parameters;
			}
		}

		protected override void OnSourceCodeButtonClicked()
		{
			ShowForm( mSourceCodePanelId );
		}
		
		#region IHelpSupport Members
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
				return 9302;
			}
		}
		#endregion
	}
}
