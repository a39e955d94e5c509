// The step settings panels: a user control that shows settings of the selected steps, refreshes when they change, runs slow loading in the background and opens modeless side forms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    public class StepSettingsPanel : UserControl, ISupportsFindLocation
    {
        /// <summary>
        /// Flags that build up in mPendingReasons and reach RefreshContents as one value. Several
        /// names share a bit: Initializing and InitialLoad are both 0x1; SelectionChanged,
        /// NewSelection and StepSelectionChanged are all 0x4; StepPropertyValue, StepChanged and
        /// StepsChanged are all 0x10. A test for one name is therefore true for its aliases as
        /// well. Reasons from several calls are OR-ed, so a selection change followed by a value
        /// edit arrives as 0x4 | 0x8 | 0x10 = 0x1C when the panel next refreshes.
        /// </summary>
        [Flags]
        public enum RefreshReasons
        {
            None = 0,
            Initializing = 0x1,
            InitialLoad = 0x1,
            Activate = 0x2,
            SelectionChanged = 0x4,
            NewSelection = 0x4,
            StepSelectionChanged = 0x4,
            LoadedNewSelectedSteps = 0x8,
            StepPropertyValue = 0x10,
            StepChanged = 0x10,
            StepsChanged = 0x10,
            CurrentStepProperties = 0x20,
            ModelChanged = 0x40,
            LayoutChanged = 0x80,
            External = 0x100
        }

        // What the background work of a panel is handed: its argument and whether it should stop.
        public class BackgroundWorkArgs
        {
            /// <summary>
            /// Kept so that CancellationPending reads the live flag of the worker running this
            /// work, which CancelBackgroundWorker may set at any time.
            /// </summary>
            private readonly BackgroundWorker mWorker;
            private readonly object mArgument;

            public BackgroundWorkArgs(BackgroundWorker worker, object argument)
            {
                mWorker = worker;
                mArgument = argument;
            }

            public object Argument
            {
                get { return mArgument; }
            }

            public bool CancellationPending
            {
                get { return mWorker.CancellationPending; }
            }

            /// <summary>
            /// Set by DoBackgroundWork. It is copied into the worker's result and handed to
            /// OnBackgroundWorkCompleted unless the run ended cancelled.
            /// </summary>
            public object Result { get; set; }
        }

        /// <summary>
        /// One registered side form: how to build it (title key and panel type), when it applies,
        /// and the form once it is made. Its index in mModelessForms is the id that NewModelessForm
        /// returns.
        /// </summary>
        private class ModelessFormInfo
        {
            public string TitleKey;
            public Type PanelType;
            /// <summary>
            /// Null means the form always applies; otherwise FindLocation skips the form when this
            /// returns false for the selected steps.
            /// </summary>
            public PropertyLocationTable.BoolDelegate AppliesToSelectedSteps;
            /// <summary>
            /// Null until GetForm first runs; GetForm builds a new form when this one has been
            /// disposed.
            /// </summary>
            public StepSettingsForm Form;
        }

        private ITranslator mTranslator;
        private ITestStandControlData mControlData;
        private ITSApplication mApplication;
        private bool mInitialized;
        /// <summary>
        /// Starts true, so a panel that never sets it is shown once it is initialized and visible.
        /// </summary>
        private bool mIsApplicableToSelectedSteps = true;
        private bool mIsVisibleToUser;
        /// <summary>
        /// Reasons build up here while the panel is not shown and are cleared when a refresh takes
        /// them. It starts with Initializing, which Initialize also adds.
        /// </summary>
        private RefreshReasons mPendingReasons = RefreshReasons.Initializing;
        /// <summary>
        /// The latest worker. A replaced worker that finishes later does not clear this field,
        /// because its completion handler compares before clearing.
        /// </summary>
        private BackgroundWorker mWorker;
        /// <summary>
        /// Set by the StepSettingsForm constructor. A panel that has a form counts as shown even
        /// when IsVisibleToUser is false.
        /// </summary>
        private StepSettingsForm mStepSettingsForm;
        /// <summary>
        /// Maps lookup strings and elements to the controls that show them; it is refilled by
        /// RegisterForGotoLocation on each Initialize.
        /// </summary>
        private readonly PropertyLocationTable mLocationTable = new PropertyLocationTable();
        /// <summary>
        /// Only appended to, so an index from NewModelessForm stays valid until Dispose clears the
        /// list.
        /// </summary>
        private readonly List<ModelessFormInfo> mModelessForms = new List<ModelessFormInfo>();

        public StepSettingsPanel()
        {
        }

        // The translator of the host, reading the panel's own resource category first.
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ITranslator Translator
        {
            // When the panel has its own category and it differs from the host translator's, each
            // read wraps the host translator in a new ControlTranslator for that category. With no
            // translator, no category or a matching category, the host translator is returned as
            // is, null included.
            get
            {
                if (mTranslator == null || string.IsNullOrEmpty(ResourceStringCategory) || mTranslator.ResourceStringCategory == ResourceStringCategory)
                {
                    return mTranslator;
                }
                return new ControlTranslator(ResourceStringCategory, mTranslator);
            }
        }

        // The resource category of the panel's texts.
        [DefaultValue(null)]
        public string ResourceStringCategory { get; set; }

        // Whether DelayedRefreshContents runs after each refresh.
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool RequiresDelayedRefresh { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ITestStandControlData TestStandData
        {
            get { return mControlData; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Engine Engine
        {
            get { return (mControlData == null) ? null : mControlData.Engine; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ITSApplication TSApplication
        {
            get { return mApplication; }
            set { mApplication = value; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IPropertySource PropertySource
        {
            get { return (mControlData == null) ? null : mControlData.PropertySource; }
        }

        // The selected steps; an empty collection before the panel is initialized.
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public StepCollection SelectedSteps
        {
            get
            {
                // Any other property source, or none before Initialize, gives a new empty
                // collection on each read, so callers never get null.
                StepCollection steps = PropertySource as StepCollection;
                return steps ?? new StepCollection(null, null);
            }
        }

        // The modeless form that shows this panel, or null when the panel is not in one.
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public StepSettingsForm StepSettingsForm
        {
            get { return mStepSettingsForm; }
            internal set { mStepSettingsForm = value; }
        }

        public bool IsInitialized
        {
            get { return mInitialized; }
        }

        // Takes the translator and the host's data, then lets the panel set itself up and register
        // its controls for find.
        public virtual void Initialize(ITranslator translator, ITestStandControlData initializationData)
        {
            // Stored before the overridable Initialize runs, so a panel's setup can already read
            // TestStandData, Engine and Translator.
            mTranslator = translator;
            mControlData = initializationData;
            Initialize();
            // Clearing both find tables before RegisterForGotoLocation keeps a second Initialize
            // from registering every control twice.
            mLocationTable.Clear();
            mFindLocationChildren.Clear();
            RegisterForGotoLocation();
            // Set before RefreshIfShown so IsShown can be true. The first refresh then runs at
            // once if the panel is visible or in a form; otherwise the reasons wait.
            mInitialized = true;
            mPendingReasons |= RefreshReasons.Initializing | RefreshReasons.SelectionChanged | RefreshReasons.LoadedNewSelectedSteps;
            RefreshIfShown();
        }

        protected virtual void Initialize()
        {
        }

        protected virtual void RegisterForGotoLocation()
        {
        }

        #region Refreshing

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsApplicableToSelectedSteps
        {
            get { return mIsApplicableToSelectedSteps; }
            set
            {
                // Setting the same value again neither notifies nor refreshes.
                if (mIsApplicableToSelectedSteps != value)
                {
                    mIsApplicableToSelectedSteps = value;
                    OnIsApplicableToSelectedStepsChanged();
                    // Turning applicability off makes IsShown false, so this call does nothing and
                    // reasons keep building up until it is turned back on.
                    RefreshIfShown();
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsVisibleToUser
        {
            get { return mIsVisibleToUser; }
            set
            {
                if (mIsVisibleToUser != value)
                {
                    mIsVisibleToUser = value;
                    OnIsVisibleToUserChanged();
                    // Only becoming visible adds Activate. Hiding just stops refreshes, and
                    // whatever builds up meanwhile runs on the next show.
                    if (value)
                    {
                        mPendingReasons |= RefreshReasons.Activate;
                    }
                    RefreshIfShown();
                }
            }
        }

        protected virtual void OnIsApplicableToSelectedStepsChanged()
        {
        }

        protected virtual void OnIsVisibleToUserChanged()
        {
        }

        protected virtual void OnSelectedStepsChanged()
        {
        }

        private bool IsShown
        {
            // A panel hosted in a StepSettingsForm counts as shown whether or not that form is
            // visible.
            get { return mInitialized && mIsApplicableToSelectedSteps && (mIsVisibleToUser || mStepSettingsForm != null); }
        }

        // Refreshes for the reasons gathered while the panel was hidden.
        private void RefreshIfShown()
        {
            if (IsShown && mPendingReasons != RefreshReasons.None)
            {
                // The pending set is copied and cleared before DoRefresh. A RefreshIfShown called
                // from inside the refresh then runs only the reasons added since, and no reason is
                // handed out twice.
                RefreshReasons reasons = mPendingReasons;
                mPendingReasons = RefreshReasons.None;
                DoRefresh(reasons);
            }
        }

        private void DoRefresh(RefreshReasons reasons)
        {
            // The panel refreshes first, then the visible side forms follow the new state, and the
            // delayed step is queued last.
            RefreshContents(reasons);
            RefreshOpenModelessForms();
            if (RequiresDelayedRefresh && IsHandleCreated && !IsDisposed)
            {
                // BeginInvoke needs a window handle, so a panel without one skips the delayed step
                // for this refresh. The queued call runs after the messages already waiting, which
                // lets it see what the refresh caused.
                BeginInvoke(new Action<RefreshReasons>(RunDelayedRefresh), reasons);
            }
        }

        private void RunDelayedRefresh(RefreshReasons reasons)
        {
            // The panel can be disposed between queueing and running, and the delayed refresh is
            // then dropped.
            if (!IsDisposed)
            {
                DelayedRefreshContents(reasons);
            }
        }

        // The steps' values changed: refreshes now when shown, otherwise when next shown.
        public virtual void RefreshContents()
        {
            mPendingReasons |= RefreshReasons.StepPropertyValue;
            RefreshIfShown();
        }

        protected virtual void RefreshContents(RefreshReasons refreshReason)
        {
        }

        // Runs after the refresh, once the messages it caused are handled.
        protected virtual void DelayedRefreshContents(RefreshReasons refreshReason)
        {
        }

        // Updates the bound controls, whose enabled state follows whether the steps can be edited.
        public virtual void RefreshAppearance()
        {
            RefreshBoundControls(this);
        }

        private static void RefreshBoundControls(Control parent)
        {
            // Recursion does not enter a bindable control, nor a nested StepSettingsPanel, which
            // has its own RefreshAppearance; every other container is searched to any depth.
            foreach (Control control in parent.Controls)
            {
                IPropertyBindable bindable = control as IPropertyBindable;
                if (bindable != null)
                {
                    bindable.RefreshControlValue();
                }
                else if (!(control is StepSettingsPanel))
                {
                    RefreshBoundControls(control);
                }
            }
        }

        public void NotifySelectedStepsChanged()
        {
            // Background work for the old selection is asked to stop first. Cancellation is
            // cooperative: the work must poll CancellationPending, and its outcome then arrives
            // through OnBackgroundWorkCancelled.
            CancelBackgroundWorker();
            OnSelectedStepsChanged();
            // A hidden panel keeps these reasons in mPendingReasons until it is next shown.
            mPendingReasons |= RefreshReasons.SelectionChanged | RefreshReasons.LoadedNewSelectedSteps;
            RefreshIfShown();
        }

        public void NotifyOfInsertStep()
        {
            // An insertion reports a selection change and changed steps, but it adds no
            // LoadedNewSelectedSteps and leaves running background work alone.
            mPendingReasons |= RefreshReasons.SelectionChanged | RefreshReasons.StepsChanged;
            RefreshIfShown();
        }

        #endregion

        #region Find and go-to locations

        /// <summary>
        /// Children that find locations themselves. Each is kept once and is searched in
        /// registration order, after the panel's own table.
        /// </summary>
        private readonly List<ISupportsFindLocation> mFindLocationChildren = new List<ISupportsFindLocation>();

        public void RegisterControlForGotoLocation(IPropertyBindable control)
        {
            RegisterControlForGotoLocation(control, null);
        }

        // A child that finds locations itself (a table of parameters ...).
        public void RegisterControlForGotoLocation(ISupportsFindLocation child)
        {
            if (child != null && !mFindLocationChildren.Contains(child))
            {
                mFindLocationChildren.Add(child);
            }
        }

        // The control is found by the lookup strings of the specifier it is bound to.
        public void RegisterControlForGotoLocation(IPropertyBindable control, PropertyLocationTable.BoolDelegate isApplicable)
        {
            // A control whose specifier is not a PropertySpecifierBase, or which is not a Control,
            // is skipped without notice.
            PropertySpecifierBase specifier = (control == null) ? null : control.PropertySpecifier as PropertySpecifierBase;
            Control asControl = control as Control;
            if (specifier == null || asControl == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(specifier.PrimaryLookupString))
            {
                // Element 0 is used for every string registered this way. The primary string and
                // each non-empty extra string all lead to the same control and share the one
                // applicability check.
                mLocationTable.Add(specifier.PrimaryLookupString, 0, asControl, isApplicable);
            }
            foreach (string extra in specifier.ExtraPropertyLookupStrings)
            {
                if (!string.IsNullOrEmpty(extra))
                {
                    mLocationTable.Add(extra, 0, asControl, isApplicable);
                }
            }
        }

        public void RegisterControlForGotoLocation(string lookupString, PropertyObjectElements element, Control control)
        {
            mLocationTable.Add(lookupString, element, control, null);
        }

        public void RegisterControlForGotoLocation(string lookupString, PropertyObjectElements element, Control control, PropertyLocationTable.BoolDelegate isApplicable)
        {
            mLocationTable.Add(lookupString, element, control, isApplicable);
        }

        // The control that shows the property, here or in one of the panel's modeless forms.
        public virtual LocationSpec FindLocation(string lookupString, PropertyObjectElements element)
        {
            // Search order is the panel's own table filtered by the selected steps, then the
            // registered children, then the side forms; the first hit wins.
            Control control = mLocationTable.Find(lookupString, element, SelectedSteps);
            if (control != null)
            {
                return new LocationSpec(control);
            }
            foreach (ISupportsFindLocation child in mFindLocationChildren)
            {
                LocationSpec childLocation = child.FindLocation(lookupString, element);
                if (childLocation != null)
                {
                    return childLocation;
                }
            }
            for (int i = 0; i < mModelessForms.Count; i++)
            {
                ModelessFormInfo info = mModelessForms[i];
                // A form that reports it does not apply is skipped without being built.
                if (info.AppliesToSelectedSteps != null && !info.AppliesToSelectedSteps(SelectedSteps))
                {
                    continue;
                }
                // GetForm builds the form and initializes its panel when the form does not exist
                // yet, so a search can create side forms that were never shown.
                StepSettingsForm form = GetForm(i);
                LocationSpec location = form.SettingsPanel.FindLocation(lookupString, element);
                if (location != null)
                {
                    return location;
                }
            }
            return null;
        }

        #endregion

        #region Background work

        [Browsable(false)]
        public bool BackgroundWorkerIsRunning
        {
            // False before the first start and after completion, since the completion handler
            // clears mWorker.
            get { return mWorker != null && mWorker.IsBusy; }
        }

        // Runs DoBackgroundWork on a worker thread; the outcome is handed back on this thread.
        protected void StartBackgroundWorker(object argument)
        {
            // A running worker is asked to stop but is not waited for. Its completion still
            // arrives later and is reported as cancelled, while mWorker already points at the new
            // worker.
            CancelBackgroundWorker();
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerSupportsCancellation = true;
            // Runs on a thread-pool thread, so DoBackgroundWork must not touch controls. An
            // exception it throws is caught by the worker and comes back as e.Error.
            worker.DoWork += delegate(object sender, DoWorkEventArgs e)
            {
                BackgroundWorkArgs args = new BackgroundWorkArgs(worker, e.Argument);
                DoBackgroundWork(args);
                // A cancel requested at any point during the run marks it cancelled even if the
                // work finished, and its Result is then not passed on.
                e.Cancel = args.CancellationPending;
                e.Result = args.Result;
            };
            // BackgroundWorker raises this on the starting thread when that thread has a Windows
            // Forms context, so the handlers below can update controls.
            worker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
            {
                // Only the current worker clears the field; a replaced worker's late completion
                // leaves the newer worker in place.
                if (mWorker == worker)
                {
                    mWorker = null;
                }
                worker.Dispose();
                // Once the panel is disposed no handler runs, though the worker is still disposed.
                if (IsDisposed)
                {
                    return;
                }
                if (e.Error != null)
                {
                    // An error takes precedence over cancellation; the error and cancel handlers
                    // both receive null as the result.
                    OnBackgroundWorkException(e.Error, null);
                }
                else if (e.Cancelled)
                {
                    OnBackgroundWorkCancelled(null);
                }
                else
                {
                    OnBackgroundWorkCompleted(e.Result);
                }
            };
            // mWorker is set before the start, so a cancel issued right after reaches this worker.
            mWorker = worker;
            worker.RunWorkerAsync(argument);
        }

        protected void CancelBackgroundWorker()
        {
            if (mWorker != null && mWorker.IsBusy)
            {
                mWorker.CancelAsync();
            }
        }

        protected virtual void DoBackgroundWork(BackgroundWorkArgs workerArgument)
        {
        }

        protected virtual void OnBackgroundWorkCompleted(object workerResult)
        {
        }

        protected virtual void OnBackgroundWorkCancelled(object workerResult)
        {
        }

        protected virtual void OnBackgroundWorkException(Exception exception, object workerResult)
        {
        }

        #endregion

        #region Modeless forms

        // Registers a side form showing a panel of the given type; the form is made when first shown.
        protected int NewModelessForm(string titleKey, Type panelType)
        {
            return NewModelessForm(titleKey, panelType, null);
        }

        /// <summary>
        /// A null appliesToSelectedSteps means the form always applies. For example, the first
        /// registration returns 0 and the second returns 1; these are the indices GetForm,
        /// ShowForm, HideForm and RefreshModelessForm take.
        /// </summary>
        protected int NewModelessForm(string titleKey, Type panelType, PropertyLocationTable.BoolDelegate appliesToSelectedSteps)
        {
            ModelessFormInfo info = new ModelessFormInfo();
            info.TitleKey = titleKey;
            info.PanelType = panelType;
            info.AppliesToSelectedSteps = appliesToSelectedSteps;
            mModelessForms.Add(info);
            return mModelessForms.Count - 1;
        }

        public StepSettingsForm GetForm(int formIndex)
        {
            ModelessFormInfo info = mModelessForms[formIndex];
            if (info.Form == null || info.Form.IsDisposed)
            {
                // The panel type needs a public parameterless constructor, and the cast fails
                // unless the type derives from StepSettingsPanel.
                StepSettingsPanel panel = (StepSettingsPanel)Activator.CreateInstance(info.PanelType);
                // With no translator, the key itself becomes the title.
                string title = (mTranslator == null) ? info.TitleKey : mTranslator.Translate(info.TitleKey);
                // The form is made before the panel is initialized. Its constructor sets the
                // panel's StepSettingsForm, which makes the panel count as shown, so the refresh
                // at the end of Initialize runs at once.
                info.Form = new StepSettingsForm(this, panel, title);
                // The application is passed before Initialize so the panel's setup can use it. The
                // child shares the owner's translator and control data, so it sees the same
                // selected steps.
                panel.TSApplication = mApplication;
                panel.Initialize(mTranslator, mControlData);
                // Runs only when a form is built, including when a disposed form is replaced.
                OnCreatedModelessForm(formIndex, info.Form);
            }
            return info.Form;
        }

        protected virtual void OnCreatedModelessForm(int formIndex, StepSettingsForm form)
        {
        }

        protected void ShowForm(int formIndex)
        {
            StepSettingsForm form = GetForm(formIndex);
            Form owner = (mControlData == null) ? null : mControlData.ParentForm;
            // Size and owner are set only when the form comes up, so a form that is already
            // showing keeps the size the user gave it.
            if (!form.Visible)
            {
                form.SizeForm();
                // The owner is set only once. Without control data, or when the host has no parent
                // form, the form shows without an owner.
                if (owner != null && form.Owner == null)
                {
                    form.Owner = owner;
                }
                form.Show();
            }
            form.Activate();
            // Adds StepPropertyValue to the child's reasons. Because the child is in a form, it
            // refreshes right away.
            form.SettingsPanel.RefreshContents();
        }

        protected void HideForm(int formIndex)
        {
            ModelessFormInfo info = mModelessForms[formIndex];
            // Never builds a form; a form that was never built or is already disposed is left
            // alone.
            if (info.Form != null && !info.Form.IsDisposed)
            {
                info.Form.Hide();
            }
        }

        // Refreshes a side form that is showing.
        protected void RefreshModelessForm(int formIndex)
        {
            ModelessFormInfo info = mModelessForms[formIndex];
            // Only visible forms are refreshed; a hidden form is not told of the new selection
            // here.
            if (info.Form != null && !info.Form.IsDisposed && info.Form.Visible)
            {
                // The child cancels its own background work and refreshes for the new selection.
                // That refresh can clear AppliesToOwningPanel, which is read right after.
                info.Form.SettingsPanel.NotifySelectedStepsChanged();
                if (!info.Form.AppliesToOwningPanel)
                {
                    info.Form.Hide();
                }
            }
        }

        private void RefreshOpenModelessForms()
        {
            // Called after every refresh of this panel, so open side forms follow each change.
            for (int i = 0; i < mModelessForms.Count; i++)
            {
                RefreshModelessForm(i);
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Background work is asked to stop, and every side form is disposed together with
                // the panel it hosts. The list is then cleared, so form indices are no longer
                // valid.
                CancelBackgroundWorker();
                foreach (ModelessFormInfo info in mModelessForms)
                {
                    if (info.Form != null && !info.Form.IsDisposed)
                    {
                        info.Form.Dispose();
                    }
                }
                mModelessForms.Clear();
            }
            base.Dispose(disposing);
        }
    }

    // A step settings panel that a step type supplies for its own tab.
    public class StepTypeSettingsPanel : StepSettingsPanel
    {
    }

    // A panel that holds other panels (tabs, a tree of pages) and shows the one a location is in.
    public class TabPageContainerCtrlBase : StepSettingsPanel, ISupportsGotoChild
    {
        // The child panel on the way to the control; it stays on the stack for the next container.
        public virtual object GetChildLocation(Stack childControls)
        {
            return (childControls.Count > 0) ? childControls.Peek() : null;
        }

        public virtual Component GotoChildControl(object childLocation, ref int selectionStart, ref int selectionLength)
        {
            // Anything other than a Control yields null and changes nothing. The selection range
            // passed by reference is left as it is.
            Control child = childLocation as Control;
            if (child != null)
            {
                // The child is made visible and raised above its siblings, so the located control
                // inside it can be seen.
                child.Visible = true;
                child.BringToFront();
            }
            return child;
        }
    }

    // The modeless side form that shows a step settings panel for the panel that owns it.
    public class StepSettingsForm : Form
    {
        private readonly StepSettingsPanel mOwningSettingsPanel;
        private readonly StepSettingsPanel mSettingsPanel;
        /// <summary>
        /// Starts true. RefreshModelessForm hides the form after a refresh that leaves this false.
        /// </summary>
        private bool mAppliesToOwningPanel = true;
        private Size mSettingsPanelSize;

        public StepSettingsForm(StepSettingsPanel owningSettingsPanel, StepSettingsPanel settingsPanel, string title)
        {
            mOwningSettingsPanel = owningSettingsPanel;
            mSettingsPanel = settingsPanel;
            // The size is read before the panel is docked, because Fill docking later stretches
            // the panel to the form; SizeForm uses this saved size.
            mSettingsPanelSize = settingsPanel.Size;
            Text = title;
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;
            // Centers on the owner that ShowForm sets, when there is one.
            StartPosition = FormStartPosition.CenterParent;
            settingsPanel.Dock = DockStyle.Fill;
            // This back reference makes the panel count as shown for refreshes.
            settingsPanel.StepSettingsForm = this;
            Controls.Add(settingsPanel);
        }

        public StepSettingsPanel OwningSettingsPanel
        {
            get { return mOwningSettingsPanel; }
        }

        public StepSettingsPanel SettingsPanel
        {
            get { return mSettingsPanel; }
        }

        // Whether the form's settings apply to what the owning panel shows; the form hides when not.
        public bool AppliesToOwningPanel
        {
            get { return mAppliesToOwningPanel; }
            set { mAppliesToOwningPanel = value; }
        }

        // Whether the user may make the form wider; otherwise only its height can change.
        public bool AllowsHorizontalResizing { get; set; }

        protected override void OnResizeBegin(EventArgs e)
        {
            base.OnResizeBegin(e);
            // Pinning both the minimum and maximum width to the current width leaves only the
            // height free for this drag, from 0 up to int.MaxValue.
            if (!AllowsHorizontalResizing)
            {
                MinimumSize = new Size(Width, 0);
                MaximumSize = new Size(Width, int.MaxValue);
            }
        }

        protected override void OnResizeEnd(EventArgs e)
        {
            // Size.Empty removes both limits again, so the pin lasts for one drag only and code
            // can still resize the form.
            MinimumSize = Size.Empty;
            MaximumSize = Size.Empty;
            base.OnResizeEnd(e);
        }

        public Size SettingsPanelSize
        {
            get { return mSettingsPanelSize; }
            set { mSettingsPanelSize = value; }
        }

        // Fits the form around the panel's size.
        public void SizeForm()
        {
            // For example, a panel designed at 400 by 300 gives a client area of 400 by 300, with
            // the border and title bar added outside it.
            ClientSize = mSettingsPanelSize;
        }

        // Closing only hides the form, so it keeps its place and settings until shown again.
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only a close by the user becomes a hide; closes for other reasons, such as the owner
            // closing, go ahead.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }
    }
}
