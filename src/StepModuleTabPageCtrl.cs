/*
 * Provides the Module tab of the step settings editor, which shows one settings panel chosen by
 * the adapter of the selected steps. Each adapter panel is created lazily the first time its
 * property is read, and is then reused; a failed creation is remembered so it is not tried again.
 * Panel layouts live in a StepModuleTabLayout: GetLayout pulls the current layout out of every
 * panel created so far, SetLayout pushes a stored layout into them, and a newly created panel
 * receives its stored layout right after creation. On a refresh or a step selection change, the
 * tab's visibility and icon come from the selected steps, then the matching panel becomes the
 * page's settings panel.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.SeqEdit;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;
using Module = NationalInstruments.TestStand.Interop.API.Module;

namespace SeqEdit
{
    internal class StepModuleTabPageCtrl : StepSettingsTabPageCtrlBase
    {
        /// <summary>
        /// Lazily created panels, one per supported adapter; each stays null until its property
        /// getter first runs, or for good if its creation fails.
        /// </summary>
        StepActiveXModuleSettingsCtrl mActiveXPanel;
        StepCVIModuleSettingsCtrl mCVIPanel;
        StepDllModuleSettingsCtrl mDllPanel;
        ModuleUI.StepDotNetModuleSettingsCtrl mDotNetPanel;
        StepHTBasicModuleSettingsCtrl mHTBasicPanel;
        ModuleUI.StepLVModuleSettingsCtrl mLabVIEWPanel;
        ModuleUI.StepLabVIEWNXGModuleSettingsCtrl mBLVPanel;
        StepSequenceModuleSettingsCtrl mSequencePanel;
        ModuleUI.StepPythonModuleSettingsCtrl mPythonPanel;

        /// <summary>
        /// Set when building the matching panel threw, so later requests return null instead of
        /// retrying and showing the exception again.
        /// </summary>
        bool mActiveXPanelCreationFailed;
        bool mCVIPanelCreationFailed;
        bool mDllPanelCreationFailed;
        bool mDotNetPanelCreationFailed;
        bool mHTBasicPanelCreationFailed;
        bool mLabVIEWPanelCreationFailed;
        bool mBLVPanelCreationFailed;
        bool mSequencePanelCreationFailed;
        bool mPythonPanelCreationFailed;

        /// <summary>
        /// Holds the layouts for all panels, including ones not yet created, so a panel built later
        /// can still receive a layout set earlier.
        /// </summary>
        StepModuleTabLayout mModuleTabLayout;

        public StepModuleTabPageCtrl()
        {
            // Starts with a default layout so the Create methods never read layouts from a null
            // object before SetLayout is called.
            mModuleTabLayout = GetDefaultLayout();
        }

        protected override void Initialize()
        {
            base.Initialize();

            Tab.Text = Translator.Translate("MODULE_TAB", "STEP_SETTINGS");
        }

        public StepModuleTabLayout GetDefaultLayout()
        {
            return new StepModuleTabLayout();
        }

        /// <summary>
        /// Layouts of panels never created are returned unchanged from the last SetLayout or from
        /// the defaults.
        /// </summary>
        public StepModuleTabLayout GetLayout()
        {
            GetLayoutFromPanels();

            return mModuleTabLayout;
        }

        /// <summary>
        /// The page takes the tab control's page size before the stored layouts are applied to the
        /// panels. Only panels that already exist are updated here; the others pick up this layout
        /// when they are created.
        /// </summary>
        public void SetLayout(StepModuleTabLayout layout)
        {
            Size = TabControl.TabPageSize;
            mModuleTabLayout = layout;

            SetLayoutOnPanels();
        }

        /// <summary>
        /// Copies back each existing panel's layout. HTBasic has no entry in the layout object, so
        /// its panel is skipped here and in SetLayoutOnPanels.
        /// </summary>
        void GetLayoutFromPanels()
        {
            if (mActiveXPanel != null)
            {
                mModuleTabLayout.ActiveXPanelLayout = mActiveXPanel.GetLayout();
            }

            if (mCVIPanel != null)
            {
                mModuleTabLayout.CVIPanelLayout = mCVIPanel.GetLayout();
            }

            if (mDllPanel != null)
            {
                mModuleTabLayout.DllPanelLayout = mDllPanel.GetLayout();
            }

            if (mDotNetPanel != null)
            {
                mModuleTabLayout.DotNetPanelLayout = mDotNetPanel.GetLayout();
            }

            if (mLabVIEWPanel != null)
            {
                mModuleTabLayout.LabVIEWPanelLayout = mLabVIEWPanel.GetLayout();
            }

            if (mBLVPanel != null)
            {
                mModuleTabLayout.BLVPanelLayout = mBLVPanel.GetLayout();
            }

            if (mSequencePanel != null)
            {
                mModuleTabLayout.SequencePanelLayout = mSequencePanel.GetLayout();
            }

            if (mPythonPanel != null)
            {
                mModuleTabLayout.PythonPanelLayout = mPythonPanel.GetLayout();
            }
        }

        void SetLayoutOnPanels()
        {
            if (mActiveXPanel != null)
            {
                mActiveXPanel.SetLayout(mModuleTabLayout.ActiveXPanelLayout);
            }

            if (mCVIPanel != null)
            {
                mCVIPanel.SetLayout(mModuleTabLayout.CVIPanelLayout);
            }

            if (mDllPanel != null)
            {
                mDllPanel.SetLayout(mModuleTabLayout.DllPanelLayout);
            }

            if (mDotNetPanel != null)
            {
                mDotNetPanel.SetLayout(mModuleTabLayout.DotNetPanelLayout);
            }

            if (mLabVIEWPanel != null)
            {
                mLabVIEWPanel.SetLayout(mModuleTabLayout.LabVIEWPanelLayout);
            }

            if (mBLVPanel != null)
            {
                mBLVPanel.SetLayout(mModuleTabLayout.BLVPanelLayout);
            }

            if (mSequencePanel != null)
            {
                mSequencePanel.SetLayout(mModuleTabLayout.SequencePanelLayout);
            }

            if (mPythonPanel != null)
            {
                mPythonPanel.SetLayout(mModuleTabLayout.PythonPanelLayout);
            }
        }

        /// <summary>
        /// Returns null when no adapter is set, or when the selected steps do not all agree that a
        /// module can be specified. For example, with two steps selected where one allows a module
        /// accessor and one does not, HasCommonValue is false, canSpecifyModuleAccessor stays false
        /// and no panel is shown. An adapter key with no matching case also gives null.
        /// </summary>
        ModuleUI.StepModuleSettingsCtrlBase GetModuleSettingsControl()
        {
            ModuleUI.StepModuleSettingsCtrlBase panel = null;
            // Reading the panel through GetModulePanel creates it on first use, so this call can
            // show a wait cursor and build a control.
            Adapter adapter = SelectedSteps.Adapter;
            bool canSpecifyModuleAccessor = false;
            if (SelectedSteps.CanSpecifyModuleAccessor.HasCommonValue)
            {
                canSpecifyModuleAccessor = (bool)SelectedSteps.CanSpecifyModuleAccessor.Value;
            }
            if ((adapter != null) && canSpecifyModuleAccessor)
            {
                panel = GetModulePanel(adapter.KeyName);
            }

            return panel;
        }

        /// <summary>
        /// Registers the panel with the page before giving it the translator and control data, then
        /// attaches the main form as its application.
        /// </summary>
        void InitializePanel(StepSettingsPanel panel)
        {
            AddSettingsPanel(panel);
            panel.Initialize(Translator, TSControlData);
            panel.TSApplication = MainForm.GetMainForm();
        }

        /// <summary>
        /// Builds a panel only when none exists and no earlier attempt failed. Returns true only on
        /// the call that actually created it, which the Create methods use to apply the stored
        /// layout exactly once. On an exception the error is shown, the reference is reset to null
        /// and the failure flag is set.
        /// </summary>
        private bool CreateSettingsPanel<T>(ref T panel, ref bool creationFailed) where T : StepSettingsPanel, new()
        {
            bool created = false;

            if (panel == null && !creationFailed)
            {
                // The wait cursor is shown while the panel is built and initialized, and is
                // restored when the using block ends, including when an exception is caught.
                using (AutoWaitCursor waitCursor = new AutoWaitCursor(Cursors.WaitCursor))
                {
                    try
                    {
                        panel = new T();
                        InitializePanel(panel);
                        created = true;
                    }
                    catch (Exception ex)
                    {
                        Debug.Assert((object)panel != null);
                        MainForm.DisplayException(ex);
                        panel = null;
                        creationFailed = true;
                    }
                }
            }

            return created;
        }

        void CreateActiveXPanel()
        {
            if (CreateSettingsPanel<StepActiveXModuleSettingsCtrl>(ref mActiveXPanel, ref mActiveXPanelCreationFailed))
            {
                mActiveXPanel.SetLayout(mModuleTabLayout.ActiveXPanelLayout);
            }
        }

        void CreateCVIPanel()
        {
            if (CreateSettingsPanel<StepCVIModuleSettingsCtrl>(ref mCVIPanel, ref mCVIPanelCreationFailed))
            {
                mCVIPanel.SetLayout(mModuleTabLayout.CVIPanelLayout);
            }
        }

        void CreateDllPanel()
        {
            if (CreateSettingsPanel<StepDllModuleSettingsCtrl>(ref mDllPanel, ref mDllPanelCreationFailed))
            {
                mDllPanel.SetLayout(mModuleTabLayout.DllPanelLayout);
            }
        }

        void CreateDotNetPanel()
        {
            if (CreateSettingsPanel<ModuleUI.StepDotNetModuleSettingsCtrl>(ref mDotNetPanel, ref mDotNetPanelCreationFailed))
            {
                mDotNetPanel.SetLayout(mModuleTabLayout.DotNetPanelLayout);
            }
        }

        /// <summary>
        /// Unlike the other Create methods, no layout is applied, since StepModuleTabLayout holds
        /// nothing for HTBasic.
        /// </summary>
        void CreateHTBasicPanel()
        {
            CreateSettingsPanel<StepHTBasicModuleSettingsCtrl>(ref mHTBasicPanel, ref mHTBasicPanelCreationFailed);
        }

        void CreateLabVIEWPanel()
        {
            if (CreateSettingsPanel<ModuleUI.StepLVModuleSettingsCtrl>(ref mLabVIEWPanel, ref mLabVIEWPanelCreationFailed))
            {
                mLabVIEWPanel.SetLayout(mModuleTabLayout.LabVIEWPanelLayout);
            }
        }

        void CreateBLVPanel()
        {
            if (CreateSettingsPanel<ModuleUI.StepLabVIEWNXGModuleSettingsCtrl>(ref mBLVPanel, ref mBLVPanelCreationFailed))
            {
                mBLVPanel.SetLayout(mModuleTabLayout.BLVPanelLayout);
            }
        }

        void CreateSequencePanel()
        {
            if (CreateSettingsPanel<StepSequenceModuleSettingsCtrl>(ref mSequencePanel, ref mSequencePanelCreationFailed))
            {
                mSequencePanel.SetLayout(mModuleTabLayout.SequencePanelLayout);
            }
        }

        void CreatePythonPanel()
        {
            if (CreateSettingsPanel<ModuleUI.StepPythonModuleSettingsCtrl>(ref mPythonPanel, ref mPythonPanelCreationFailed))
            {
                mPythonPanel.SetLayout(mModuleTabLayout.PythonPanelLayout);
            }
        }

        /// <summary>
        /// Each panel property creates its panel on first read and may still return null if
        /// creation failed now or earlier.
        /// </summary>
        StepActiveXModuleSettingsCtrl ActiveXPanel
        {
            get
            {
                CreateActiveXPanel();
                return mActiveXPanel;
            }
        }

        StepCVIModuleSettingsCtrl CVIPanel
        {
            get
            {
                CreateCVIPanel();
                return mCVIPanel;
            }
        }

        StepDllModuleSettingsCtrl DllPanel
        {
            get
            {
                CreateDllPanel();
                return mDllPanel;
            }
        }

        ModuleUI.StepDotNetModuleSettingsCtrl DotNetPanel
        {
            get
            {
                CreateDotNetPanel();
                return mDotNetPanel;
            }
        }

        StepHTBasicModuleSettingsCtrl HTBasicPanel
        {
            get
            {
                CreateHTBasicPanel();
                return mHTBasicPanel;
            }
        }

        ModuleUI.StepLVModuleSettingsCtrl LabVIEWPanel
        {
            get
            {
                CreateLabVIEWPanel();
                return mLabVIEWPanel;
            }
        }

        ModuleUI.StepLabVIEWNXGModuleSettingsCtrl BLVPanel
        {
            get
            {
                CreateBLVPanel();
                return mBLVPanel;
            }
        }

        StepSequenceModuleSettingsCtrl SequencePanel
        {
            get
            {
                CreateSequencePanel();
                return mSequencePanel;
            }
        }

        ModuleUI.StepPythonModuleSettingsCtrl PythonPanel
        {
            get
            {
                CreatePythonPanel();
                return mPythonPanel;
            }
        }

        /// <summary>
        /// Creates the panel for a module's adapter ahead of time and discards the result; a null
        /// module or the None Adapter creates nothing.
        /// </summary>
        public void CreateModulePanel(Module module)
        {
            if (module != null)
            {
                if (module.Adapter.KeyName != "None Adapter")
                {
                    this.GetModulePanel(module.Adapter.KeyName);
                }
            }
        }

        /// <summary>
        /// Maps an adapter key name to its panel property, which creates the panel if needed.
        /// Unknown key names return null.
        /// </summary>
        ModuleUI.StepModuleSettingsCtrlBase GetModulePanel(string adapterKeyName)
        {
            switch (adapterKeyName)
            {
                case "Automation Adapter":
                    {
                        return ActiveXPanel;
                    }
                case "C/CVI Flexible Prototype Adapter":
                    {
                        return CVIPanel;
                    }
                case "DLL Flexible Prototype Adapter":
                    {
                        return DllPanel;
                    }
                case "DotNet Adapter":
                    {
                        return DotNetPanel;
                    }
                case "HTBasic Adapter":
                    {
                        return HTBasicPanel;
                    }
                case "G Flexible VI Adapter":
                    {
                        return LabVIEWPanel;
                    }
                case "Sequence Adapter":
                    {
                        return SequencePanel;
                    }
                case "LabVIEW NXG Adapter":
                    {
                        return BLVPanel;
                    }
                case "Python Adapter":
                    {
                        return PythonPanel;
                    }
            }

            return null;
        }

        /// <summary>
        /// Gives -1 when the tab has no panel to show; otherwise the adapter's small icon index for
        /// the selected steps.
        /// </summary>
        public int SelectedStepsModulePanelImageIndex
        {
            get
            {
                if (SelectedStepsHaveModulePanel)
                {
                    return MiscUtil.GetAdapterSmallIconIndexWithStepTypeSuffix(SelectedSteps);
                }
                return -1;
            }
        }

        /// <summary>
        /// True only when an adapter is set and every selected step agrees that a module accessor
        /// can be specified.
        /// </summary>
        public bool SelectedStepsHaveModulePanel
        {
            get
            {
                bool ret = false;

                if (SelectedSteps.Adapter != null && SelectedSteps.CanSpecifyModuleAccessor.HasCommonValue)
                {
                    ret = (bool)(SelectedSteps.CanSpecifyModuleAccessor.Value);
                }

                return ret;
            }
        }

        /// <summary>
        /// Hides the tab when the selected steps have no module panel. When the icon index is
        /// negative the tab keeps its previous image.
        /// </summary>
        void RefreshTab()
        {
            var visible = SelectedStepsHaveModulePanel;
            if (visible)
            {
                var imageIndex = SelectedStepsModulePanelImageIndex;
                if (imageIndex >= 0)
                {
                    Tab.Appearance.Image = TSImages.ImageList.Images[imageIndex];
                }
            }
            SetVisible(visible);
        }

        /// <summary>
        /// Panel edits caused by inserting a step are appended to the insert edit, and only when
        /// the edit manager agrees to begin appending; End is called only on that path, pairing
        /// with the successful Begin.
        /// </summary>
        public void NotifyOfInsertStep()
        {
            var panel = GetModuleSettingsControl();
            if (panel != null)
            {
                var settingsEditManager = SelectedSteps.EditManager as DocumentStepSettingsEditManagerBase;
                if (settingsEditManager.BeginAppendingEditsForInsertStep())
                {
                    panel.NotifyOfInsertStep();                    
                    settingsEditManager.EndAppendingEditsForInsertStep();
                }
            }

        }

        /// <summary>
        /// The tab is refreshed first, then the settings panel is chosen again from the current
        /// selection, so a change of adapter switches panels before the refresh runs.
        /// </summary>
        public override void RefreshContents()
        {
            RefreshTab();

            StepSettingsPanel panel = GetModuleSettingsControl();
            this.SettingsPanel = panel;
            if (this.SettingsPanel != null)
            {
                this.SettingsPanel.RefreshContents();
            }
        }

        /// <summary>
        /// The new panel hears of the selection change before it becomes the page's settings panel;
        /// when no panel applies, SettingsPanel is set to null.
        /// </summary>
        protected override void OnStepSelectionChanged()
        {
            RefreshTab();

            StepSettingsPanel panel = GetModuleSettingsControl();
            if (panel != null)
            {
                panel.NotifySelectedStepsChanged();
            }
            this.SettingsPanel = panel;
        }

        /// <summary>
        /// Does nothing when no panel is currently shown.
        /// </summary>
        protected override void RefreshPageAppearance()
        {
            if (this.SettingsPanel != null)
            {
                this.SettingsPanel.RefreshAppearance();
            }
        }
    }

    /// <summary>
    /// Marked serializable so the set of panel layouts can be stored and restored as one object.
    /// </summary>
    [Serializable()]
    public class StepModuleTabLayout
    {
        ActiveXModuleLayout mActiveXPanelLayout;
        CommonCModuleLayout mCVIPanelLayout;
        CommonCModuleLayout mDllPanelLayout;
        ModuleUI.DotNetModuleLayout mDotNetPanelLayout;
        ModuleUI.LabVIEWModuleLayout mLabVIEWPanelLayout;
        ModuleUI.BLVModuleLayout mBLVPanelLayout;
        SequenceModuleLayout mSequencePanelLayout;
        ModuleUI.PythonPanelLayout mPythonPanelLayout;

        /// <summary>
        /// All eight layouts start as new default objects, so a fresh layout can be pushed into any
        /// panel without null checks. The CVI and DLL panels each have their own
        /// CommonCModuleLayout instance.
        /// </summary>
        public StepModuleTabLayout()
        {
            mActiveXPanelLayout = new ActiveXModuleLayout();
            mCVIPanelLayout = new CommonCModuleLayout();
            mDllPanelLayout = new CommonCModuleLayout();
            mDotNetPanelLayout = new ModuleUI.DotNetModuleLayout();
            mLabVIEWPanelLayout = new ModuleUI.LabVIEWModuleLayout();
            mBLVPanelLayout = new ModuleUI.BLVModuleLayout();
            mSequencePanelLayout = new SequenceModuleLayout();
            mPythonPanelLayout = new ModuleUI.PythonPanelLayout();
        }
        /// <summary>
        /// The setters take any value, including null, and SetLayout passes it straight to the
        /// matching panel.
        /// </summary>
        public ActiveXModuleLayout ActiveXPanelLayout
        {
            get { return mActiveXPanelLayout; }
            set { mActiveXPanelLayout = value; }
        }
        public CommonCModuleLayout CVIPanelLayout
        {
            get { return mCVIPanelLayout; }
            set { mCVIPanelLayout = value; }
        }
        public CommonCModuleLayout DllPanelLayout
        {
            get { return mDllPanelLayout; }
            set { mDllPanelLayout = value; }
        }
        public ModuleUI.DotNetModuleLayout DotNetPanelLayout
        {
            get { return mDotNetPanelLayout; }
            set { mDotNetPanelLayout = value; }
        }
        public ModuleUI.LabVIEWModuleLayout LabVIEWPanelLayout
        {
            get { return mLabVIEWPanelLayout; }
            set { mLabVIEWPanelLayout = value; }
        }
        public ModuleUI.BLVModuleLayout BLVPanelLayout
        {
            get { return mBLVPanelLayout; }
            set { mBLVPanelLayout = value; }
        }
        public SequenceModuleLayout SequencePanelLayout
        {
            get { return mSequencePanelLayout; }
            set { mSequencePanelLayout = value; }
        }
        public ModuleUI.PythonPanelLayout PythonPanelLayout
        {
            get { return mPythonPanelLayout; }
            set { mPythonPanelLayout = value; }
        }
    }
}
