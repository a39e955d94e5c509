/*
 * A step settings page that shows the selected steps' custom properties in a four-column variables
 * view. Initialize creates the view, fills the page with it and hooks edits so they clear the
 * selection's cached data. Each RefreshContents passes the current selection and file holder to
 * the view, rebuilds it, and sets read-only and undo support. Goto-location requests refresh first
 * so the view matches the current selection. The control also reports a fixed help ID.
 */
using System;

using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSDotNetUIControls;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.TSUtils.ThemeServices;
using DragonNet.WndPropertyPanel;

namespace SeqEdit
{
    internal partial class StepPropCustomPropCtrl : StepPropBaseSettingsCtrl, IHelpSupport
    {
        #region fields & constructors

        /// <summary>
        /// Enum values serve as the column identifiers passed to each column.
        /// </summary>
        enum Columns { nameColumn, valueColumn, typeColumn, commentColumn }

        // Required designer variable.
        private System.ComponentModel.IContainer components = null;
        private StepPropertiesVariablesView VariablesViewControl;

        public StepPropCustomPropCtrl()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }
       
        #endregion

        #region Methods

        protected override void Initialize()
        {
            base.Initialize();
            
            // Column headers come from resource strings, with widths of 200, 100, 100 and 130.
            VariablesViewColumn[] columns = new VariablesViewColumn[]
                {
                    new NameColumn(MainForm.GetTSEngine(), 
                    MainForm.RString("VARIABLES_VIEW_CONTROL", "NAME_COLUMN"), 200, true, (int)Columns.nameColumn),
                    new ValueColumn(
                    MainForm.RString("VARIABLES_VIEW_CONTROL","VALUE_COLUMN"), 100, true, (int)Columns.valueColumn),
                    new TypeColumn(
                    MainForm.RString("VARIABLES_VIEW_CONTROL", "TYPE_COLUMN"), 100, true, (int)Columns.typeColumn),
                    new CommentColumn(
                    MainForm.RString("VARIABLES_VIEW_CONTROL","COMMENT_COLUMN"), 130, true, (int)Columns.commentColumn),
                };

            // Starts with an empty object root; the view's Rebuild replaces it with the selected
            // step's properties.
            VariablesViewControl = new StepPropertiesVariablesView(columns, MainForm.GetMainForm(),
                MainForm.GetTSEngine().NewPropertyObject(PropertyValueTypes.PropValType_Object, false, "", 0));
            this.Controls.Add(VariablesViewControl);
            VariablesViewControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            VariablesViewControl.Location = new Point(0, 0);
            // Sized to the page and anchored on all four sides so it follows later resizes.
            VariablesViewControl.Size = this.Size;

            VariablesViewControl.FileEdited += new VariablesViewNet.FileEditedEventHandler(VariablesViewControl_FileEdited);
        }

        void VariablesViewControl_FileEdited(FileEditedEventArgs e)
        {
            // Any edit made in the view clears the selection's cached data.
            this.SelectedSteps.ClearCachedData();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);         
        }

        /// <summary>
        /// Overridden with an empty body, so this control registers nothing for goto location here.
        /// </summary>
        protected override void RegisterForGotoLocation()
        {
        }
        
        public bool HasLocation(Locations locations)
        {
            // Refreshes first so that the search runs against the current selection rather than a
            // stale view.
            RefreshContents(StepSettingsPanel.RefreshReasons.SelectionChanged);
             return VariablesViewControl.HasLocation(locations);
        }

        public bool GotoLocation(Locations locations)
        {
            RefreshContents(StepSettingsPanel.RefreshReasons.SelectionChanged);
            return VariablesViewControl.GotoLocation(locations);
        }

        protected override void RefreshContents(StepSettingsPanel.RefreshReasons refreshReason)
        {
            // The selection is assigned before RefreshViews because the view's EditManager is read
            // through SelectedSteps.
            VariablesViewControl.SelectedSteps = SelectedSteps;
            VariablesViewControl.FileHolder = SelectedSteps.EditManager.FileHolder;
            VariablesViewControl.RefreshViews(false);
            // Read-only when nothing is selected or the edit manager is read-only. Undo support is
            // set to the opposite.
            VariablesViewControl.WndPropertyPanel.ReadOnly = (SelectedSteps.Count == 0) ||
                SelectedSteps.EditManager.ReadOnly;

            VariablesViewControl.SupportUndo = !VariablesViewControl.WndPropertyPanel.ReadOnly;
        }

        #endregion

        #region IHelpSupport implementation

        public string HelpFilePath
        {
            get
            {
                return String.Empty;
            }
        }

        public int HelpID
        {
            get
            {
                // A fixed help topic ID, paired with an empty help file path.
                return 9179;
            }
        }
        
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // StepPropCustomPropCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "StepPropCustomPropCtrl";
            this.ResourceStringCategory = "STEP_CUSTOM_PROPERTIES";
            this.ThemedBorder = false;
            this.ResumeLayout(false);
        }
        #endregion

    }

    /// <summary>
    /// A marker type with no members. StepPropertiesViewData returns it so that step
    /// custom-property locations can be told apart by type.
    /// </summary>
    internal class StepCustomPropertiesLocationDetails : VariablesViewLocationDetails
    {
    }
}
