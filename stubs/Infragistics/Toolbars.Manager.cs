// Stand-in for the UI library's toolbars manager, built on Windows Forms menu strips and tool strips in a tool strip panel.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Infragistics.Win;

namespace Infragistics.Win.UltraWinToolbars
{
    /// <summary>
    /// Only Top exists here, unlike the library's enum, which also has Left, Right, Bottom and
    /// Floating.
    /// </summary>
    public enum DockedPosition { Top }
    public enum RuntimeCustomizationOptions { None = 1 }

    public delegate void ToolClickEventHandler(object sender, ToolClickEventArgs e);
    public delegate void ToolEventHandler(object sender, ToolEventArgs e);
    public delegate void ToolDropdownEventHandler(object sender, ToolDropdownEventArgs e);
    public delegate void BeforeToolDropdownEventHandler(object sender, BeforeToolDropdownEventArgs e);
    public delegate void BeforeToolbarListDropdownEventHandler(object sender, BeforeToolbarListDropdownEventArgs e);
    public delegate void BeforeDisplayCustomizeDialogEventHandler(object sender, BeforeDisplayCustomizeDialogEventArgs e);

    public class ToolEventArgs : EventArgs
    {
        public ToolEventArgs(ToolBase tool) { Tool = tool; }
        public ToolBase Tool { get; }
    }

    public class ToolClickEventArgs : ToolEventArgs
    {
        public ToolClickEventArgs(ToolBase tool, ListToolItem listToolItem) : base(tool) { ListToolItem = listToolItem; }
        public ListToolItem ListToolItem { get; }
    }

    public class ToolDropdownEventArgs : ToolEventArgs
    {
        public ToolDropdownEventArgs(ToolBase tool) : base(tool) { }
    }

    public class BeforeToolDropdownEventArgs : ToolEventArgs
    {
        public BeforeToolDropdownEventArgs(ToolBase tool) : base(tool) { }
    }

    public class BeforeToolbarListDropdownEventArgs : EventArgs
    {
        public BeforeToolbarListDropdownEventArgs() { }
        public bool Cancel { get; set; }
    }

    public class BeforeDisplayCustomizeDialogEventArgs : EventArgs
    {
        public BeforeDisplayCustomizeDialogEventArgs(Form customizerForm) { CustomizerForm = customizerForm; }
        public Form CustomizerForm { get; }
    }

    public class ToolbarSettings
    {
        internal ToolbarSettings() { }
        /// <summary>
        /// Both settings are stored only: strips here keep their native padding and item spacing,
        /// unlike the library, which lays out tools with these values.
        /// </summary>
        public int PaddingBottom { get; set; }
        public int ToolSpacing { get; set; }
        // False keeps a toolbar out of the customize dialog.
        public DefaultableBoolean AllowCustomize { get; set; }
    }

    public class UltraToolbar
    {
        private bool mVisible = true;
        private string mText;
        internal UltraToolbarsManager mManager;
        internal ToolStrip mStrip;

        public UltraToolbar(string key)
        {
            Key = key;
            Tools = new ToolsCollection(this);
        }

        public string Key { get; }
        public string Text { get { return mText ?? Key; } set { mText = value; if (mStrip != null) mStrip.Text = Text; } }
        public ToolsCollection Tools { get; }
        public bool Visible { get { return mVisible; } set { if (mVisible != value) { mVisible = value; mManager?.LayoutChanged(); } } }
        public bool IsMainMenuBar { get; set; }
        public int DockedRow { get; set; }
        public int DockedColumn { get; set; }
        public ToolbarSettings Settings { get; } = new ToolbarSettings();
        public override string ToString() { return Text; }
    }

    public class ToolbarsCollection : IEnumerable<UltraToolbar>, IEnumerable
    {
        private readonly List<UltraToolbar> mList = new List<UltraToolbar>();
        private readonly UltraToolbarsManager mManager;
        internal ToolbarsCollection(UltraToolbarsManager manager) { mManager = manager; }

        public int Count { get { return mList.Count; } }
        public UltraToolbar this[int index] { get { return mList[index]; } }
        public UltraToolbar this[string key]
        {
            get
            {
                UltraToolbar tb = mList.Find(t => t.Key == key);
                if (tb == null)
                    throw new KeyNotFoundException("Key not found: " + key);
                return tb;
            }
        }

        public bool Exists(string key) { return mList.Exists(t => t.Key == key); }

        public UltraToolbar Add(UltraToolbar toolbar)
        {
            if (Exists(toolbar.Key))
                throw new ArgumentException("A toolbar with key '" + toolbar.Key + "' already exists.");
            toolbar.mManager = mManager;
            mList.Add(toolbar);
            mManager.LayoutChanged();
            return toolbar;
        }

        public UltraToolbar AddToolbar(string key) { return Add(new UltraToolbar(key)); }

        public void Remove(UltraToolbar toolbar)
        {
            if (!mList.Remove(toolbar))
                return;
            toolbar.Tools.Clear();
            toolbar.mManager = null;
            mManager.LayoutChanged();
        }

        internal void Clear()
        {
            foreach (UltraToolbar tb in new List<UltraToolbar>(mList))
                Remove(tb);
        }

        public IEnumerator<UltraToolbar> GetEnumerator() { return new List<UltraToolbar>(mList).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    // The strip panel along the top of the container that holds the manager's toolbars.
    public class UltraToolbarsDockArea : ToolStripPanel
    {
        private UltraToolbarsManager mManager;
        private int mFittedWidth;

        /// <summary>
        /// Every dock area docks to the top here, whatever its DockedPosition, which nothing reads;
        /// in the library the position chooses the edge.
        /// </summary>
        public UltraToolbarsDockArea() { Dock = DockStyle.Top; }

        // A dock area whose width changed fits its toolbars to it anew.
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (mFittedWidth == Width)
                return;
            mFittedWidth = Width;
            foreach (Control strip in new ArrayList(Controls))
                ToolbarRenderer.Fit(strip as ToolStrip);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Right && mManager != null)
                mManager.ShowToolbarList(this, e.Location);
        }

        public DockedPosition DockedPosition { get; set; }

        public UltraToolbarsManager ToolbarsManager
        {
            get { return mManager; }
            set
            {
                mManager?.mDockAreas.Remove(this);
                mManager = value;
                if (value != null && !value.mDockAreas.Contains(this))
                    value.mDockAreas.Add(this);
                value?.LayoutChanged();
            }
        }
    }

    public class UltraToolbarsManager : Component, ISupportInitialize
    {
        internal readonly List<UltraToolbarsDockArea> mDockAreas = new List<UltraToolbarsDockArea>();
        private Control mContainer;
        private int mUpdateCount;
        private bool mInitializing;
        private bool mLayoutPending;
        private ContextMenuStrip mPopup;

        public UltraToolbarsManager(IContainer container)
        {
            Tools = new RootToolsCollection(this);
            Toolbars = new ToolbarsCollection(this);
            container?.Add(this);
        }

        public RootToolsCollection Tools { get; }
        public ToolbarsCollection Toolbars { get; }
        public ToolbarSettings ToolbarSettings { get; } = new ToolbarSettings();
        public Appearance DockAreaAppearance { get; } = new Appearance();
        public ImageList ImageListSmall { get; set; }
        /// <summary>
        /// Stored only: no tool here takes its image from the large list, unlike the library, which
        /// can show tools with large images drawn from it.
        /// </summary>
        public ImageList ImageListLarge { get; set; }
        /// <summary>
        /// This setting and ShowFullMenusDelay are stored only. Menus here always show all their
        /// visible tools at once, unlike the library, where menus can hide rarely used tools until
        /// they are expanded, and these settings govern that.
        /// </summary>
        public DefaultableBoolean AlwaysShowMenusExpanded { get; set; }
        /// <summary>
        /// Stored only: no strip here gets a quick-customize button, unlike the library, which
        /// shows one at the end of each toolbar when this is true.
        /// </summary>
        public bool ShowQuickCustomizeButton { get; set; } = true;
        public RuntimeCustomizationOptions RuntimeCustomizationOptions { get; set; }
        public bool LockToolbars { get; set; }
        public int DesignerFlags { get; set; }
        public int ShowFullMenusDelay { get; set; }
        public bool ShowShortcutsInToolTips { get; set; }
        public bool MdiMergeable { get; set; } = true;
        public Font MenuFont { get; set; }
        private bool mVisible = true;

        // Hidden, the manager's toolbar areas are hidden with all their toolbars.
        public bool Visible
        {
            get { return mVisible; }
            set
            {
                mVisible = value;
                foreach (UltraToolbarsDockArea area in mDockAreas)
                    area.Visible = value;
            }
        }

        // The tools, toolbars and menus this manager shows after merging a child's: here, its own.
        public RootToolsCollection MergedTools { get { return Tools; } }

        public Control DockWithinContainer
        {
            get { return mContainer; }
            set
            {
                if (mContainer is Form oldForm)
                    oldForm.KeyDown -= Container_KeyDown;
                if (mContainer != null)
                    mContainer.VisibleChanged -= Container_VisibleChanged;
                mContainer = value;
                if (mContainer != null)
                    mContainer.VisibleChanged += Container_VisibleChanged;
                if (value is Form form)
                {
                    form.KeyPreview = true;
                    form.KeyDown += Container_KeyDown;
                }
                LayoutChanged();
            }
        }

        public event ToolClickEventHandler ToolClick;
        public event ToolEventHandler ToolValueChanged;
        public event BeforeToolDropdownEventHandler BeforeToolDropdown;
        public event ToolDropdownEventHandler AfterToolCloseup;
        public event BeforeToolbarListDropdownEventHandler BeforeToolbarListDropdown;
        public event BeforeDisplayCustomizeDialogEventHandler BeforeDisplayCustomizeDialog;
        public event EventHandler AfterCustomizeDialogClosed;

        public void BeginInit() { mInitializing = true; }
        public void EndInit() { mInitializing = false; LayoutChanged(); }
        public void BeginUpdate() { mUpdateCount++; }
        public void EndUpdate()
        {
            if (mUpdateCount > 0)
                mUpdateCount--;
            if (mUpdateCount == 0 && mLayoutPending)
                LayoutChanged();
        }

        internal void RaiseToolClick(ToolBase tool, ListToolItem item)
        {
            ToolClick?.Invoke(this, new ToolClickEventArgs(tool, item));
        }

        internal void RaiseToolValueChanged(ToolBase tool)
        {
            ToolValueChanged?.Invoke(this, new ToolEventArgs(tool));
        }

        internal void RaiseBeforeToolDropdown(ToolBase tool)
        {
            BeforeToolDropdown?.Invoke(this, new BeforeToolDropdownEventArgs(tool));
        }

        internal void RaiseAfterToolCloseup(ToolBase tool)
        {
            AfterToolCloseup?.Invoke(this, new ToolDropdownEventArgs(tool));
        }

        // Tool strips are rebuilt from the model when its structure changes (held while updating or initializing).
        internal void LayoutChanged()
        {
            // Held while updating, and while the container is not shown yet (rebuilt once it shows).
            if (mInitializing || mUpdateCount > 0 || (mContainer != null && !mContainer.Visible))
            {
                mLayoutPending = true;
                return;
            }
            mLayoutPending = false;
            ToolbarRenderer.Rebuild(this, GetDockArea());
        }

        private UltraToolbarsDockArea GetDockArea()
        {
            if (mDockAreas.Count > 0)
                return mDockAreas[0];
            if (mContainer == null || Toolbars.Count == 0)
                return null;
            UltraToolbarsDockArea area = new UltraToolbarsDockArea();
            area.Visible = mVisible;
            area.ToolbarsManager = this;
            mContainer.Controls.Add(area);
            return area;
        }

        public void ShowPopup(string key, Point screenLocation)
        {
            PopupMenuTool tool = Tools[key] as PopupMenuTool;
            if (tool == null)
                return;
            RaiseBeforeToolDropdown(tool);
            if (mPopup != null)
                mPopup.Dispose();
            mPopup = new ContextMenuStrip();
            ToolbarRenderer.FillMenu(tool, mPopup.Items);
            mPopup.Closed += delegate { RaiseAfterToolCloseup(tool); };
            mPopup.Show(screenLocation);
        }

        // A plain dialog that shows and hides toolbars.
        public void Customize()
        {
            using (Form dlg = new Form())
            {
                dlg.Text = "Customize";
                dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
                dlg.StartPosition = FormStartPosition.CenterParent;
                dlg.ClientSize = new Size(320, 300);
                dlg.MinimizeBox = dlg.MaximizeBox = false;
                dlg.ShowInTaskbar = false;
                CheckedListBox list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, Name = "toolbarList" };
                List<UltraToolbar> shown = new List<UltraToolbar>();
                foreach (UltraToolbar tb in Toolbars)
                {
                    if (tb.IsMainMenuBar || tb.Settings.AllowCustomize == DefaultableBoolean.False)
                        continue;
                    shown.Add(tb);
                    list.Items.Add(tb.Text, tb.Visible);
                }
                list.ItemCheck += (s, e) => shown[e.Index].Visible = e.NewValue == CheckState.Checked;
                Button close = new Button { Text = "Close", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom, Name = "closeButton" };
                dlg.Controls.Add(list);
                dlg.Controls.Add(close);
                dlg.AcceptButton = close;
                dlg.CancelButton = close;
                BeforeDisplayCustomizeDialog?.Invoke(this, new BeforeDisplayCustomizeDialogEventArgs(dlg));
                dlg.ShowDialog(mContainer != null ? mContainer.FindForm() : null);
            }
            AfterCustomizeDialogClosed?.Invoke(this, EventArgs.Empty);
        }

        // The list of toolbars a right click on the toolbar area shows (unless a handler cancels it); picking one shows or hides it.
        internal void ShowToolbarList(Control owner, Point location)
        {
            BeforeToolbarListDropdownEventArgs e = new BeforeToolbarListDropdownEventArgs();
            BeforeToolbarListDropdown?.Invoke(this, e);
            if (e.Cancel)
                return;
            if (mPopup != null)
                mPopup.Dispose();
            mPopup = new ContextMenuStrip();
            foreach (UltraToolbar tb in Toolbars)
            {
                if (tb.IsMainMenuBar)
                    continue;
                UltraToolbar target = tb;
                ToolStripMenuItem mi = new ToolStripMenuItem(tb.Text) { Checked = tb.Visible };
                mi.Click += delegate { target.Visible = !target.Visible; };
                mPopup.Items.Add(mi);
            }
            mPopup.Show(owner, location);
        }

        private void Container_VisibleChanged(object sender, EventArgs e)
        {
            if (mLayoutPending && mContainer.Visible)
                LayoutChanged();
        }

        private void Container_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Handled || e.KeyData == Keys.None)
                return;
            foreach (ToolBase tool in Tools)
            {
                Shortcut sc = tool.SharedProps.ShortcutResolved;
                if (sc != Shortcut.None && (Keys)sc == e.KeyData && tool.SharedProps.Enabled)
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    tool.OnItemClicked();
                    return;
                }
            }
        }

        public void SaveAsBinary(Stream stream, bool saveUserCustomizations)
        {
            ToolbarsLayout.Save(this, stream, saveUserCustomizations);
        }

        public void LoadFromBinary(Stream stream)
        {
            BeginUpdate();
            try
            {
                ToolbarsLayout.Load(this, stream);
            }
            finally
            {
                EndUpdate();
            }
            LayoutChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (mContainer is Form form)
                    form.KeyDown -= Container_KeyDown;
                mPopup?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
