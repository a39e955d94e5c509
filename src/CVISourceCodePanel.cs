using System;
using System.IO;
using System.Windows.Forms;

using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
	public partial class CVISourceCodePanel : StepSettingsPanel, IHelpSupport
	{
		#region Constructors and Private Methods 
		
		public CVISourceCodePanel()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		
		// Initial Setup
		protected override void Initialize()
		{
			base.Initialize();

            mAdapter = (CVIAdapter)Engine.GetAdapterByKeyName( "C/CVI Flexible Prototype Adapter" );

            // Highlighting is turned off for both path controls because their values are derived
            // from the module and not compared to defaults.
            mCVISourceFilePath.HighlightNonDefaultValues = false;
            mCVIProjectFilePath.HighlightNonDefaultValues = false;


            // Initialize the PathControl that displays the source file path
            mCVISourceFilePath.PropertySpecifier = CommonCModuleCollection.SourceFilePathSpecifier;
            mCVISourceFilePath.FileDialogOptions.DefaultExt = "c";
            mCVISourceFilePath.FileDialogOptions.Filter = Translator.Translate( "SOURCE_FILES" ) + " (*.c)|*.c||";
            mCVISourceFilePath.FileDialogOptions.Title = Translator.Translate( "BROWSE_SOURCE_FILE_TITLE" );
            mCVISourceFilePath.AddWorkspaceFiles = true;
            mCVISourceFilePath.WorkspaceFilter = "c";

            // Initialize the PathControl that displays the project path
            mCVIProjectFilePath.FileDialogOptions.DefaultExt = "prj";
            mCVIProjectFilePath.FileDialogOptions.Filter = Translator.Translate( "PROJECT_FILES" ) + " (*.prj)|*.prj||";
            mCVIProjectFilePath.FileDialogOptions.Title = Translator.Translate( "BROWSE_PROJECT_FILE_TITLE" );
            mCVIProjectFilePath.AddWorkspaceFiles = true;
            mCVIProjectFilePath.WorkspaceFilter = "prj";
        }
		
		/// <summary>
		/// Registers the controls on this panel to show next to the Step Name in the Show Location Dialog
		/// </summary>
        protected override void RegisterForGotoLocation()
        {
            RegisterControlForGotoLocation( mCVISourceFilePath );
            // The project path is registered by property name because its control can be unbound,
            // with a null specifier, when the module is a CVI DLL.
            RegisterControlForGotoLocation( "TS.SData.ModulePrjPath", PropertyObjectElements.PropertyObjectElements_Value, mCVIProjectFilePath );
        }

        private CVIModuleCollection CVIModules
		{
			get
			{
				// This cast assumes the selected steps use the flexible CVI adapter, whose modules
				// are a CVIModuleCollection.
				return (CVIModuleCollection)SelectedSteps.Modules;
			}
		}
      
        private StepCVIModuleSettingsCtrl ModuleSettingsCtrl
        {
            get
            {
                // This cast assumes the owning settings panel is a StepCVIModuleSettingsCtrl; any
                // other owner throws InvalidCastException.
                return (StepCVIModuleSettingsCtrl)StepSettingsForm.OwningSettingsPanel;
            }
        }
		
        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                    components.Dispose();

                mAdapter = null;
            }
            base.Dispose( disposing );
        }

		#endregion
		#region StepSettingsPanel Pane Control
		
		/// <summary>
		/// Update the user interface controls with the currently selected step settings.
		/// </summary>
        protected override void RefreshContents( RefreshReasons refreshReason )
		{
            // Both path controls resolve relative paths against the sequence file being edited, so
            // this runs before any value is refreshed.
            mCVISourceFilePath.CurrentSequenceFile = SelectedSteps.EditManager.EditContext.SequenceFile;
            mCVIProjectFilePath.CurrentSequenceFile = SelectedSteps.EditManager.EditContext.SequenceFile;

            // Only step-property changes reread the paths; other refresh reasons leave the
            // controls as they are, apart from the sequence file set above.
            if ( (refreshReason & ( RefreshReasons.CurrentStepProperties | RefreshReasons.StepPropertyValue )) != 0 )
            {
                mCVISourceFilePath.RefreshControlValue();
                UpdateProjectPathBindings();
            }
		}

		#endregion
		public string HelpFilePath
		{
	        get { return string.Empty; }
		}

		public int HelpID
		{
			get { return 9309; }
		}
		
        /// <summary>
        /// Determine the state of the bindings for the mCVIProjectFilePath PathControl.
        /// When the module type is CVI DLL, the control is disabled and shows the
        /// execution server project path; otherwise it is enabled and bound to TS.SData.ModulePrjPath.
        /// </summary>
        private void UpdateProjectPathBindings()
        {
            CVIModuleTypes moduleType;
            // When the module type can't be read (TryGetValue fails), the project control stays
            // enabled and bound, as it would for any non-DLL type.
            if ( CVIModules.ModuleTypeAccessor.TryGetValue( out moduleType ) && moduleType == CVIModuleTypes.CVI_DLL )
            {
                // The specifier is cleared before the path is set so the control isn't bound to
                // TS.SData.ModulePrjPath while it shows the adapter's execution server project
                // path.
                mCVIProjectFilePath.PropertySpecifier = null;
                mCVIProjectFilePath.Enabled = false;
                mCVIProjectFilePath.RelativePath = mAdapter.ExecutionServerProjectPathName;
            }
            else
            {
                // Enabling and rebinding happen before the refresh, so the control reads the
                // step's project path and not the execution server path left from a DLL module.
                mCVIProjectFilePath.Enabled = true;
                mCVIProjectFilePath.PropertySpecifier = CommonCModuleCollection.ProjectFilePathSpecifier;
                mCVIProjectFilePath.RefreshControlValue();
            }
        }
		/// <summary>
        /// Update the source file property for the module from the module path
        /// and refresh the project file bindings.
		/// </summary>
        public void UpdateModuleType()
        {
            CVIModuleTypes moduleType;
            if ( CVIModules.ModuleTypeAccessor.TryGetValue( out moduleType ) )
            {
                // For DLL and script modules the source path is derived from the module path, e.g.
                // "lib\\tests.dll" becomes "lib\\tests.c".
                if ( moduleType == CVIModuleTypes.CVI_DLL || moduleType == CVIModuleTypes.SCRIPT )
                {
                    string modulePath = (string)CVIModules.ModulePathAccessor.Value;
                    string sourceFilePath = Path.ChangeExtension( modulePath, ".c" );
                    CVIModules.SourceFilePathAccessor.SetValue( sourceFilePath );
                    mCVISourceFilePath.RefreshControlValue();
                    // The edit-code tooltips depend on the source path, so they are refreshed
                    // after it is written.
                    ModuleSettingsCtrl.UpdateEditCodeToolTips();
                }
            }
            // This runs for every module type, even when the type can't be read, so the project
            // control always matches the current type.
            UpdateProjectPathBindings();
		}
		
		/// <summary>
		/// Update the tooltips and associated module when the source file path changes
		/// </summary>
		private void mCVISourceFilePath_CommittedValue( object sender, EventArgs e )
		{	
			// The module is updated from the source before the tooltips are refreshed, so the
			// tooltips describe the updated module.
			ModuleSettingsCtrl.UpdateModuleFromSourceIfNecessary();
		    ModuleSettingsCtrl.UpdateEditCodeToolTips();
		}

		/// <summary>
		/// Update the module when the project file path changes
		/// </summary>
		private void mCVIProjectFilePath_CommittedValue( object sender, EventArgs e )
		{
		    ModuleSettingsCtrl.UpdateModuleFromProject();
		}
        public PathControl CVIProjectFilePathCtrl
        {
            get { return this.mCVIProjectFilePath; }
        }
        public PathControl CVISourceFilePathCtrl
        {
            get { return this.mCVISourceFilePath; }
        }
	}
}
