/*
 * Shows the requirement links of the selected steps as an editable one-column list. Initialize
 * builds a column and a text-box cell bound to each array element's value. It hands both to a
 * PropertyArrayPropertyPanelManager that targets the TS.Requirements.Links array, with a
 * RequirementsRootData over this control as its root. RefreshContents gives the manager an
 * accessor for that same array on the selected steps and then recomputes the read-only state.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
	public class StepPropRequirementsSettingsCtrl : StepPropBaseSettingsCtrl, IHelpSupport
	{
		private NationalInstruments.TestStand.SeqEdit.Support.PropertyArrayPropertyPanelManager mManager;
		private RequirementsPropertyControl mPropertyControl;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;
		#region Property Accessors
		public NationalInstruments.TestStand.SeqEdit.Support.PropertyArrayPropertyPanelManager Manager
		{ 
			get
			{
				return mManager;
			}
		}

		public RequirementsPropertyControl PropertyControl
		{ 
			get
			{
				return mPropertyControl;
			}
		}
		#endregion

		public StepPropRequirementsSettingsCtrl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// Set after InitializeComponent, because mPropertyControl does not exist until the
			// designer code creates it.
			mPropertyControl.RequirementsCtrl = this;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose (disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mPropertyControl = new SeqEdit.RequirementsPropertyControl();
			this.SuspendLayout();
			// 
			// mPropertyControl
			// 
			this.mPropertyControl.AutoSizeFirstColumn = true;
			this.mPropertyControl.BackColor = System.Drawing.SystemColors.Window;
			this.mPropertyControl.DisableDefaultDragDropBehavior = true;
			this.mPropertyControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mPropertyControl.HierarchicalView = false;
			this.mPropertyControl.InsertRowIndex = 0;
			this.mPropertyControl.Location = new System.Drawing.Point(0, 0);
			this.mPropertyControl.MultiSelect = true;
			this.mPropertyControl.Name = "mPropertyControl";
			this.mPropertyControl.ScrollPosition = new System.Drawing.Point(0, 0);
			this.mPropertyControl.Size = new System.Drawing.Size(600, 230);
			this.mPropertyControl.TabIndex = 0;
			this.mPropertyControl.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.mPropertyControl_ItemDrag);
			// 
			// StepPropRequirementsSettingsCtrl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.mPropertyControl);
			this.Name = "StepPropRequirementsSettingsCtrl";
			this.ResourceStringCategory = "STEP_REQUIREMENTS_SETTINGS";
			this.ResumeLayout(false);

		}
		#endregion

		// override from SelectedStepsPanel.SelectedStepsControl
		protected override void Initialize ()
		{
			base.Initialize();
			ThemedBorder = false;
			DragonNet.HeaderManager.Column requirementsColumn = new DragonNet.HeaderManager.Column(Translator.Translate("REQUIREMENTS"), 110, 0, true, 0);

			// The cell binds to the Value element of each array entry. Its command text is the
			// CHANGE_REQUIREMENTS string from the STEP_REQUIREMENTS_SETTINGS category.
			TextBoxPropertyPanelCellBinder requirementsCell = new NationalInstruments.TestStand.SeqEdit.Support.TextBoxPropertyPanelCellBinder(
				PropertyObjectCollectionBase.GetPropertySpecifier("", PropertyObjectElements.PropertyObjectElements_Value),
				SeqEdit.MainForm.RString("STEP_REQUIREMENTS_SETTINGS", "CHANGE_REQUIREMENTS"));
			requirementsCell.HighlightNonDefaultValues = false;
			requirementsCell.TextBoxProperties.EditorArgs = new DragonNet.TIWEditorArgs(true, false);
			// The same column object is added to the control and then registered with the manager
			// together with its cell binder.
			mPropertyControl.Columns.Add(requirementsColumn);

			mManager = new PropertyArrayPropertyPanelManager(mPropertyControl);
			// Must match the lookup string passed in RefreshContents, so the manager and the
			// accessor refer to the same array.
			mManager.ArrayLookupString = "TS.Requirements.Links";
			mManager.AddColumn(requirementsColumn, requirementsCell);
			mManager.RootData = new RequirementsRootData(this);
		}

		private void mPropertyControl_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
	
				// Dragging starts only when the control allows it. The drag data is an empty
				// string and Move is the only effect offered.
				if (mPropertyControl.CanDrag())
				{ 
					// start drag/drop - we don't really care what they are.
					DragDropEffects result = mPropertyControl.DoDragDrop("", DragDropEffects.Move);
				}
			}
		}

		// override from StepPropBaseSettingsCtrl
		protected override void RegisterForGotoLocation()
		{
			// The manager is registered here, not the property control.
			RegisterControlForGotoLocation(mManager);
		}

		// override from StepPropBaseSettingsCtrl
		protected override void RefreshContents(StepSettingsPanel.RefreshReasons refreshReason)
		{
			//Refresh the control.
			mManager.RefreshContents(SelectedSteps.GetPropertyObjectArrayAccessor("TS.Requirements.Links", null));
			// Read-only state is recomputed on every refresh, after the new array data is loaded.
			mPropertyControl.ReadOnly = mPropertyControl.ShouldBeReadOnly();
		}

		#region IHelpSupport Members
		/// <summary>
		/// Returns the same instance as PropertyControl.
		/// </summary>
		public RequirementsPropertyControl RequirementsControl
		{
			get
			{
				return mPropertyControl;
			}
		}

		/// <summary>
		/// Gets the help file path.
		/// </summary>
		/// <value></value>
		public string HelpFilePath
		{
			get
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Gets the help ID for this control.
		/// </summary>
		/// <value></value>
		public int HelpID
		{
			get
			{
				return 9178;
			}
		}
		#endregion IHelpSupport Members
	}
}
