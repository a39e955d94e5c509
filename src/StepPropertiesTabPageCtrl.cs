using System.Windows.Forms;

using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Utility;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;


namespace SeqEdit
{
	/// <summary>
	///		This UserControl is a container for the StepPropertiesSettingsCtrl.
	/// </summary>
	class StepPropertiesTabPageCtrl : StepSettingsTabPageCtrlBase
	{
		/// <summary>
		/// Holds the settings page and forwards the public selection and layout calls to it. It is
		/// null until Initialize runs.
		/// </summary>
		private StepPropertiesSettingsCtrl mPropertySettingsCtrl;

		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public StepPropertiesTabPageCtrl()
			: base()
		{
		}

		#endregion

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground (e);
		}

		protected override void Initialize()
		{
			base.Initialize();

			// Inits the step property settings control
			mPropertySettingsCtrl = new StepPropertiesSettingsCtrl();
			// The settings control is initialized before it is assigned to SettingsPanel.
			mPropertySettingsCtrl.Initialize(Translator, TSControlData);
			// Translates the tab caption using the tab's own text as the key.
			this.Tab.Text = Translator.Translate(this.Tab.Text, "STEP_SETTINGS");

			SettingsPanel = mPropertySettingsCtrl;
		}

		protected override void RefreshPageAppearance()
		{
			SettingsPanel.RefreshAppearance();
		}

		/// <summary>
		/// Public procedure used by the Edit Properties menu item.
		/// </summary>
		public void SelectCustomPropertiesPanel()
		{
			mPropertySettingsCtrl.SelectCustomPropertiesPanel();
		}

		/// <summary>
		/// Returns a reference to the custom properties tab.
		/// </summary>
		public StepPropCustomPropCtrl CustomPropertiesPanel
		{
			get
			{
				return mPropertySettingsCtrl.CustomPropertiesPanel;
			}
		}

		/// <summary>
		/// Select the general panel
		/// </summary>
		public void SelectGeneralPropertiesPanel()
		{
			mPropertySettingsCtrl.SelectGeneralPropertiesPanel();
		}

		/// <summary>
		/// Layout calls pass straight through and need Initialize to have run first.
		/// </summary>
		public StepPropertyLayout GetLayout()
		{
			return mPropertySettingsCtrl.GetLayout();
		}

		public StepPropertyLayout GetDefaultLayout()
		{
			return mPropertySettingsCtrl.GetDefaultLayout();
		}

		public void SetLayout(StepPropertyLayout layout)
		{
			mPropertySettingsCtrl.SetLayout(layout);
		}
	}
}
