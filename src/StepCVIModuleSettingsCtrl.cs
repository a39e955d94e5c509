/*
 * Provides the step settings panel for CVI code modules, built on the shared C module settings
 * control. When the module path is committed, the related project, source file and module type are
 * kept in step: a .prj path gives the module path through the project, and any other path gives
 * the project path, and from it the source path, through the DLL. A modeless source-code panel is
 * created in Initialize and is reached through its stored id. The browse filter grows to include
 * .c, .obj and .lib only when a registry switch is set in a 32-bit process.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using NationalInstruments.TestStand.SeqEdit;
using NationalInstruments.TestStand.SeqEdit.Support;

namespace SeqEdit
{
	internal class StepCVIModuleSettingsCtrl : CommonCModuleSettingsCtrl, IHelpSupport
	{
		private NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox mCVIAlwaysRunInProcess;
		private System.Windows.Forms.Panel mCVIAlwaysRunInProcessPanel;
		private System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// Stays -1 until Initialize registers the modeless source panel; ShowForm and
		/// SourceCodePanel depend on this id being set.
		/// </summary>
		private int mSourceCodePanelId = -1;
		
		public StepCVIModuleSettingsCtrl()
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StepCVIModuleSettingsCtrl));
			this.mCVIAlwaysRunInProcess = new NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox();
			this.mCVIAlwaysRunInProcessPanel = new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)(this.mFunctionNameComboBox)).BeginInit();
			this.mCVIAlwaysRunInProcessPanel.SuspendLayout();
			this.SuspendLayout();
			this.mModulePathControl.CommittedValue += new System.EventHandler(this.mModulePathControl_CommittedValue);
			this.mModulePathControl.BrowseForFile += new NationalInstruments.TestStand.SeqEdit.Support.PathControl.BrowseForFileDelegate(this.mModulePathControl_BrowseForFile);
			this.mFunctionNameComboBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mFunctionNameComboBox.OcxState")));
			this.mFunctionNameComboBox.CommittedValue += new System.EventHandler(this.mFunctionNameComboBox_CommittedValue);
			// 
			// mCVIAlwaysRunInProcess
			// 
			this.mCVIAlwaysRunInProcess.CommandDescription = "CHANGE_ALWAYS_RUN_IN_PROCESS";
			this.mCVIAlwaysRunInProcess.Dock = System.Windows.Forms.DockStyle.Left;
			this.mCVIAlwaysRunInProcess.Location = new System.Drawing.Point(0, 0);
			this.mCVIAlwaysRunInProcess.Name = "mCVIAlwaysRunInProcess";
			this.mCVIAlwaysRunInProcess.Size = new System.Drawing.Size(175, 24);
			this.mCVIAlwaysRunInProcess.TabIndex = 0;
			this.mCVIAlwaysRunInProcess.Text = "ALWAYS_RUN_IN_PROCESS";
			this.mCVIAlwaysRunInProcess.UseVisualStyleBackColor = true;
			// 
			// mCVIAlwaysRunInProcessPanel
			// 
			this.mCVIAlwaysRunInProcessPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mCVIAlwaysRunInProcessPanel.Controls.Add(this.mCVIAlwaysRunInProcess);
			this.mCVIAlwaysRunInProcessPanel.Location = new System.Drawing.Point(566, 3);
			this.mCVIAlwaysRunInProcessPanel.Name = "mCVIAlwaysRunInProcessPanel";
			this.mCVIAlwaysRunInProcessPanel.Size = new System.Drawing.Size(183, 24);
			this.mCVIAlwaysRunInProcessPanel.TabIndex = 4;
			// 
			// StepCVIModuleSettingsCtrl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.mCVIAlwaysRunInProcessPanel);
			this.Name = "StepCVIModuleSettingsCtrl";
			this.ResourceStringCategory = "STEP_MODULE_CVI_SETTINGS";
			this.Controls.SetChildIndex(this.mCVIAlwaysRunInProcessPanel, 0);
			this.Controls.SetChildIndex(this.mSourceCodeButton, 0);
			this.Controls.SetChildIndex(this.mModulePathControl, 0);
			this.Controls.SetChildIndex(this.mParametersControl, 0);
			((System.ComponentModel.ISupportInitialize)(this.mFunctionNameComboBox)).EndInit();
			this.mCVIAlwaysRunInProcessPanel.ResumeLayout(false);
			this.mCVIAlwaysRunInProcessPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
		
		protected override void Initialize()
		{
			// The lookup key is assigned before base.Initialize is called.
			mModulePathControl.MRULookupString = "_FlexCVIAdp_LibraryMRUList";
			
			base.Initialize();
			
			mCVIAlwaysRunInProcess.PropertySpecifier = CVIModuleCollection.AlwaysRunInProcessSpecifier;
						
			mSourceCodePanelId = NewModelessForm( "CVI_SOURCE_CODE_FILES", typeof(CVISourceCodePanel) );
		}

		/// <summary>
		/// Returns true only in a 32-bit process whose registry value exists, is stored as an int
		/// and is not zero. A value of another type throws InvalidCastException and ends as false;
		/// a 64-bit process always gets false.
		/// </summary>
		private bool SupportNonDllModules()
		{
			if( !Environment.Is64BitProcess )
			{
				object registryValue = Microsoft.Win32.Registry.GetValue( @"HKEY_LOCAL_MACHINE\Software\National Instruments\TestStand", "EnableCVILegacyModules", null );
				if( registryValue != null )
				{
					try
					{
						int registryintValue = (int) registryValue;
						return (registryintValue != 0);
					}
					catch( InvalidCastException ) { }
				}
			}
			return false;
		}

		protected override void RegisterForGotoLocation()
		{
			base.RegisterForGotoLocation();
			RegisterControlForGotoLocation( mCVIAlwaysRunInProcess );
		}
		
		protected override void RefreshContents(StepSettingsPanel.RefreshReasons refreshReason)
		{
			base.RefreshContents(refreshReason);
			mCVIAlwaysRunInProcess.RefreshControlValue();
		}

		public override ParametersCollectionBase Parameters
		{
			get
			{
				CVIModuleCollection cviModules = SelectedSteps.Modules as CVIModuleCollection;
				return cviModules.Parameters;
			}
		}
		
		protected override void OnSourceCodeButtonClicked()
		{
			ShowForm( mSourceCodePanelId );
		}
		
		private CVIModuleCollection CVIModules
		{
			get
			{
				return (CVIModuleCollection) SelectedSteps.Modules;
			}
		}
		
		private CVISourceCodePanel SourceCodePanel
		{
			get
			{
				return ((CVISourceCodePanel) GetForm( mSourceCodePanelId ).SettingsPanel);
			}
		}
		
		/// <summary>
		/// Chooses the module type from the extension of the relative path, for example
		/// "tests\fn.obj" gives ObjectFile. Any other extension, including .dll, falls through to
		/// DynamicLinkLibrary.
		/// </summary>
		private void UpdateModuleType()
		{
			string modulePath = mModulePathControl.RelativePath;
			if( TSPath.HasExtension( modulePath, ".c" ) )
			{
				CVIModules.ModuleTypeAccessor.SetValue( CVIModuleTypes.CVIModuleTypes_CSourceFile );
			}
			else if( TSPath.HasExtension( modulePath, ".lib" ) )
			{
				CVIModules.ModuleTypeAccessor.SetValue( CVIModuleTypes.CVIModuleTypes_StaticLibrary );
			}
			else if( TSPath.HasExtension( modulePath, ".obj" ) )
			{
				CVIModules.ModuleTypeAccessor.SetValue( CVIModuleTypes.CVIModuleTypes_ObjectFile );
			}
			else
			{
				CVIModules.ModuleTypeAccessor.SetValue( CVIModuleTypes.CVIModuleTypes_DynamicLinkLibrary );
			}
		}
		
		/// <summary>
		/// For a .prj path, the module is taken from the project only if storing the project path
		/// succeeded. Otherwise the project is taken from the DLL. The module type is updated last,
		/// so it sees any path the project lookup wrote into the control.
		/// </summary>
		private void mModulePathControl_CommittedValue( System.Object sender, System.EventArgs e )
		{
			if( mModulePathControl.AbsolutePath.EndsWith( ".prj" ) )
			{
				if( CVIModules.ProjectFilePathAccessor.SetValue( mModulePathControl.AbsolutePath, SourceCodePanel.CVIProjectFilePathCtrl ) )
				{
					SourceCodePanel.CVIProjectFilePathCtrl.RefreshControlValue();
					UpdateModuleFromProject();
				}
			}
			else
			{
				UpdateProjectFromDLL();
			}
			
			UpdateModuleType();
			SourceCodePanel.UpdateModuleType();
		}
		
		/// <summary>
		/// Builds a file dialog filter from %n placeholders that are replaced with translated
		/// names. The project entry reuses %1, which is safe because the earlier %1 has already
		/// been replaced. Example: DLL only, project allowed gives "&lt;dll text&gt;
		/// (*.dll)|*.dll|&lt;prj text&gt; (*.prj)|*.prj||".
		/// </summary>
		private void mModulePathControl_BrowseForFile( ref bool cancel )
		{
			string filterString;
			
			if( SupportNonDllModules() )
			{
				filterString = "%1 (*.dll)|*.dll|%2 (*.c)|*.c|%3 (*.obj)|*.obj|%4 (*.lib)|*.lib";
				filterString = filterString.Replace( "%1", Translator.Translate( "DYNAMIC_LINK_LIBRARIES", "STEP_MODULE_COMMONC_SETTINGS" ) );
				filterString = filterString.Replace( "%2", Translator.Translate( "SOURCE_FILES" ) );
				filterString = filterString.Replace( "%3", Translator.Translate( "OBJECT_FILES" ) );
				filterString = filterString.Replace( "%4", Translator.Translate( "STATIC_LIBRARIES" ) );
				mModulePathControl.WorkspaceFilter = "dll, c, obj, lib";
			}
			else
			{
				filterString = "%1 (*.dll)|*.dll";
				filterString = filterString.Replace( "%1", Translator.Translate( "DYNAMIC_LINK_LIBRARIES", "STEP_MODULE_COMMONC_SETTINGS" ) );
				mModulePathControl.WorkspaceFilter = "dll";
			}
			
			if( (bool) CommonCModules.AllowProjectFileWhenSelectingModuleInvoker.Invoke( new object[] { mModulePathControl } ) )
			{
				filterString += "|%1 (*.prj)|*.prj";
				filterString = filterString.Replace( "%1", Translator.Translate( "PROJECT_FILES" ) );
				mModulePathControl.WorkspaceFilter += ", prj";
			}
			
			filterString += "||";
			mModulePathControl.FileDialogOptions.Filter = filterString;
			mModulePathControl.AddWorkspaceFiles = true;
		}
		
		private void mFunctionNameComboBox_CommittedValue(object sender, EventArgs e)
		{
			UpdateSourceFromDLL();
		}
		
		/// <summary>
		/// Acts only for the C source and object file types, and moves the source path onto the
		/// matching extension. For example, "C:\src\a.c" with ObjectFile becomes "C:\src\a.obj". A
		/// null type, or any other type, leaves the module path unchanged.
		/// </summary>
		public void UpdateModuleFromSourceIfNecessary()
		{
			object moduleTypeValue = CVIModules.ModuleTypeAccessor.Value;
			if( moduleTypeValue != null )
			{
				CVIModuleTypes moduleType = (CVIModuleTypes) moduleTypeValue;
				string newModuleExtension = null;
				if( moduleType == CVIModuleTypes.CVIModuleTypes_CSourceFile )
				{
					newModuleExtension = ".c";
				}
				else if( moduleType == CVIModuleTypes.CVIModuleTypes_ObjectFile )
				{
					newModuleExtension = ".obj";
				}
				
				if( newModuleExtension != null )
				{
					string sourceFilePath = (string) CVIModules.SourceFilePathAccessor.Value;
					string newModulePath = System.IO.Path.ChangeExtension( sourceFilePath, newModuleExtension );
					CVIModules.ModulePathAccessor.SetValue( newModulePath );
					mModulePathControl.RefreshControlValue();
				}
			}
		}
		
		public void UpdateModuleFromProject()
		{
			if( SourceCodePanel.CVIProjectFilePathCtrl.AbsolutePath.Length == 0 )
				return;
			
			// The invoked method returns success as a bool and writes the module path into
			// parameters[1]; both must hold before the value is used.
			object[] parameters = new object[] { SourceCodePanel.CVIProjectFilePathCtrl.AbsolutePath, null };
			try
			{
				if( (bool) CommonCModules.GetModulePathFromProjectInvoker.Invoke( parameters ) && parameters[1] != null )
				{
					CVIModules.ModulePathAccessor.SetValue( (string) parameters[1], mModulePathControl );
					mModulePathControl.RefreshControlValue();
				}
			}
			catch( Exception err )
			{
				MainForm.DisplayException( err );
			}
		}
		
		/// <summary>
		/// Does nothing for an empty module path. It looks up the project through the DLL and, on
		/// success, goes on to look up the source file, so one module path commit can fill both
		/// fields.
		/// </summary>
		public void UpdateProjectFromDLL()
		{
			if( mModulePathControl.AbsolutePath.Length == 0 )
				return;
			
			object[] parameters = new object[] { mModulePathControl.AbsolutePath, null };
			try
			{
				if( (bool) CommonCModules.GetProjectFilePathFromDllInvoker.Invoke( parameters ) && parameters[1] != null )
				{
					CVIModules.ProjectFilePathAccessor.SetValue( (string) parameters[1], SourceCodePanel.CVIProjectFilePathCtrl );
					SourceCodePanel.CVIProjectFilePathCtrl.RefreshControlValue();
					UpdateSourceFromDLL();
				}
			}
			catch( Exception err )
			{
				MainForm.DisplayException( err );
			}
		}
		
		public void UpdateSourceFromDLL()
		{
			if( mModulePathControl.AbsolutePath.Length == 0 )
				return;
			
			if( mFunctionNameComboBox.Text.Length == 0 )
				return;
			
			// The source path comes back in parameters[2]. Without a function name there is
			// nothing to look up, hence the early return above.
			object[] parameters = new object[] { mModulePathControl.AbsolutePath, mFunctionNameComboBox.Text, null };
			try
			{
				if( (bool) CommonCModules.GetSourceFilePathFromDllInvoker.Invoke( parameters ) && parameters[2] != null )
				{
					CVIModules.SourceFilePathAccessor.SetValue( (string) parameters[2], SourceCodePanel.CVISourceFilePathCtrl );
					SourceCodePanel.CVISourceFilePathCtrl.RefreshControlValue();
				}
			}
			catch( Exception err )
			{
				MainForm.DisplayException( err );
			}
		}
		
		protected override void OnReloadPrototypeButtonClicked( IUndoControl button )
		{
			// The project link is read again from the DLL after the base has reloaded the
			// prototype.
			base.OnReloadPrototypeButtonClicked( button );
			UpdateProjectFromDLL();
		}
		
		#region IHelpSupport Members
		public string HelpFilePath
		{
			get
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// A fixed help topic id for this panel; HelpFilePath is empty.
		/// </summary>
		public int HelpID
		{
			get
			{
				return 9301;
			}
		}
		#endregion
	}
}
