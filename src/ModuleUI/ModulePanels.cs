// Stand-in for the vendor's module panels (ModuleUI) of the .NET, LabVIEW, LabVIEW NXG and Python adapters. It lives in
// src/ because the panels derive from our own StepSettingsPanel; the layouts they keep are in stubs/ModuleUI/.
using System.Text;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;

namespace ModuleUI
{
    // The base of every module panel: a step settings panel that is told of inserted and newly selected steps.
    public class StepModuleSettingsCtrlBase : StepSettingsPanel
    {
        public new virtual void NotifyOfInsertStep()
        {
            base.NotifyOfInsertStep();
        }
    }

    // A module panel of an adapter that this build has no editor for: it lists the module's settings of the first
    // selected step, read only, and keeps the layout it is given.
    public class ModuleSettingsListCtrl<TLayout> : StepModuleSettingsCtrlBase where TLayout : ModulePanelLayout, new()
    {
        private readonly TextBox mSettingsText = new TextBox();
        private TLayout mLayout = new TLayout();

        public ModuleSettingsListCtrl()
        {
            mSettingsText.Multiline = true;
            mSettingsText.ReadOnly = true;
            mSettingsText.ScrollBars = ScrollBars.Vertical;
            mSettingsText.Dock = DockStyle.Fill;
            Controls.Add(mSettingsText);
        }

        public TLayout GetLayout()
        {
            return mLayout;
        }

        public void SetLayout(TLayout layout)
        {
            mLayout = layout ?? new TLayout();
        }

        protected override void RefreshContents(RefreshReasons refreshReason)
        {
            base.RefreshContents(refreshReason);
            StringBuilder text = new StringBuilder();
            Module module = (SelectedSteps.Count > 0) ? SelectedSteps[0].Module : null;
            if (module != null)
                for (int i = 0; i < module.GetNumSubProperties(""); i++)
                {
                    PropertyObject setting = module.GetNthSubProperty("", i, 0);
                    text.AppendLine(setting.Name + ": " + setting.GetValString("", 0));
                }
            mSettingsText.Text = text.ToString();
        }
    }

    public class StepDotNetModuleSettingsCtrl : ModuleSettingsListCtrl<DotNetModuleLayout> { }
    public class StepLVModuleSettingsCtrl : ModuleSettingsListCtrl<LabVIEWModuleLayout> { }
    public class StepLabVIEWNXGModuleSettingsCtrl : ModuleSettingsListCtrl<BLVModuleLayout> { }
    public class StepPythonModuleSettingsCtrl : ModuleSettingsListCtrl<PythonPanelLayout> { }
}
