// Stand-in for the UI library's toolbar tools (buttons, state buttons, popup menus, combo boxes, list tools), kept as a model that the toolbars manager shows with Windows Forms menu and tool strip items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Infragistics.Win;

namespace Infragistics.Win.UltraWinToolbars
{
    /// <summary>
    /// Models a toolbar tool as one root tool held by the manager plus instances placed on toolbars
    /// or in menus; CreateInstance makes each instance with MemberwiseClone, so every instance
    /// shares the root's SharedProps and its private state object (check, arrow, combo value, list
    /// selection), and gets its own InstanceProps and strip items. A change to shared or instance
    /// properties calls RefreshItems on the root and every instance, which reapplies
    /// ToolbarRenderer state to each strip item and refits its owner when the item's size or
    /// visibility changes. A change to structure only asks the manager for a new layout when the
    /// instance sits on a toolbar, since menus are filled when they open. A tool must be added to
    /// the manager's root collection first, because ToolsCollection.InsertTool looks up its key
    /// there and throws if the owner has no manager or the key is not found.
    /// </summary>
    public enum ToolDisplayStyle { Default, ImageAndText = 2, TextOnlyAlways = 3, DefaultForToolType = 5 }
    public enum StateButtonMenuDisplayStyle { DisplayCheckmark, DisplayToolImage }
    public enum DropDownArrowStyle { Default, None, Standard, Segmented, SegmentedStateButton }
    public enum MdiWindowListCommandDisplayStyle { Default, Hide }

    public class AppearancesSmall
    {
        internal AppearancesSmall() { }
        public Appearance Appearance { get; } = new Appearance();
        public Appearance PressedAppearance { get; } = new Appearance();
    }

    // Properties every instance of one tool shares (the tool as it sits in the manager's Tools).
    public class SharedProps
    {
        private string mCaption = "";
        private bool mVisible = true;
        private bool mEnabled = true;
        private Shortcut mShortcut = Shortcut.None;
        private Shortcut mCustomizedShortcut = Shortcut.None;
        private ToolDisplayStyle mDisplayStyle;
        internal readonly List<ToolBase> mInstances = new List<ToolBase>();
        internal ToolBase mRoot;

        internal SharedProps() { }

        public string Caption { get { return mCaption; } set { mCaption = value ?? ""; Changed(); } }
        public string CustomizerCaption { get; set; }
        public string Category { get; set; }
        public bool Visible { get { return mVisible; } set { mVisible = value; Changed(); } }
        public bool Enabled { get { return mEnabled; } set { if (mEnabled != value) { mEnabled = value; Changed(); } } }
        public bool ShowInCustomizer { get; set; } = true;
        public Shortcut Shortcut { get { return mShortcut; } set { mShortcut = value; Changed(); } }
        public Shortcut CustomizedShortcut { get { return mCustomizedShortcut; } set { mCustomizedShortcut = value; Changed(); } }
        public ToolDisplayStyle DisplayStyle { get { return mDisplayStyle; } set { mDisplayStyle = value; Changed(); } }
        public int Width { get; set; }
        public object Tag { get; set; }
        public AppearancesSmall AppearancesSmall { get; } = new AppearancesSmall();
        public IList<ToolBase> ToolInstances { get { return mInstances.AsReadOnly(); } }

        // The shortcut in force: the user's customized one if set.
        internal Shortcut ShortcutResolved { get { return mCustomizedShortcut != Shortcut.None ? mCustomizedShortcut : mShortcut; } }

        private void Changed()
        {
            if (mRoot != null)
                mRoot.RefreshItems();
        }
    }

    public class InstanceProps
    {
        private readonly ToolBase mTool;
        private bool mIsFirstInGroup;
        private string mCaption;

        internal InstanceProps(ToolBase tool) { mTool = tool; }

        public bool IsFirstInGroup { get { return mIsFirstInGroup; } set { mIsFirstInGroup = value; mTool.StructureChanged(); } }
        public string Caption { get { return mCaption; } set { mCaption = value; mTool.RefreshItems(); } }
        public AppearancesSmall AppearancesSmall { get; } = new AppearancesSmall();
    }

    public abstract class ToolBase
    {
        private InstanceProps mInstance;
        internal UltraToolbarsManager mManager;
        internal object mOwner;     // UltraToolbar or PopupMenuTool holding this instance (null for a root tool)
        internal List<ToolStripItem> mItems = new List<ToolStripItem>();

        protected ToolBase(string key)
        {
            Key = key;
            SharedProps = new SharedProps();
            SharedProps.mRoot = this;
            mInstance = new InstanceProps(this);
        }

        public string Key { get; }
        public SharedProps SharedProps { get; }
        public InstanceProps InstanceProps { get { return mInstance; } }
        public object Tag { get; set; }
        public object Owner { get { return mOwner; } }
        public bool OwnerIsToolbar { get { return mOwner is UltraToolbar; } }
        public bool OwnerIsMenu { get { return mOwner is PopupMenuTool; } }
        public PopupMenuTool OwningMenu { get { return mOwner as PopupMenuTool; } }
        public ToolBase UnderlyingTool { get { return SharedProps.mRoot; } }
        public Shortcut ShortcutResolved { get { return SharedProps.ShortcutResolved; } }
        internal UltraToolbarsManager ToolbarsManager { get { return mManager; } }
        internal string CaptionResolved { get { return string.IsNullOrEmpty(mInstance.Caption) ? SharedProps.Caption : mInstance.Caption; } }

        // A new instance of this tool for a toolbar or a menu: same shared properties and state, own instance properties.
        internal ToolBase CreateInstance()
        {
            ToolBase copy = (ToolBase)MemberwiseClone();
            copy.mInstance = new InstanceProps(copy);
            copy.mOwner = null;
            copy.Tag = null;
            copy.mItems = new List<ToolStripItem>();
            SharedProps.mInstances.Add(copy);
            return copy;
        }

        internal IEnumerable<ToolBase> AllCopies()
        {
            yield return SharedProps.mRoot;
            foreach (ToolBase t in SharedProps.mInstances)
                yield return t;
        }

        internal void RefreshItems()
        {
            foreach (ToolBase t in AllCopies())
            {
                foreach (ToolStripItem item in t.mItems)
                {
                    System.Drawing.Size size = item.Size;
                    bool available = item.Available;
                    ToolbarRenderer.ApplyState(t, item);
                    if (item.Size != size || item.Available != available)
                        ToolbarRenderer.Fit(item.Owner);
                }
            }
        }

        // Only toolbars are built ahead; menus are filled when they open.
        internal void StructureChanged()
        {
            if (mManager != null && mOwner is UltraToolbar)
                mManager.LayoutChanged();
        }

        // The manager raises ToolClick for this tool (the instance the user worked on).
        internal virtual void OnItemClicked()
        {
            if (mManager != null)
                mManager.RaiseToolClick(this, null);
        }

        public override string ToString() { return Key; }
    }

    public class ButtonTool : ToolBase
    {
        public ButtonTool(string key) : base(key) { }
    }

    public class StateButtonTool : ToolBase
    {
        private sealed class CheckState { public bool Checked; }
        private CheckState mState = new CheckState();

        public StateButtonTool(string key) : base(key) { }

        public StateButtonMenuDisplayStyle MenuDisplayStyle { get; set; }

        // Setting a new state raises ToolClick, as a user's click does.
        public bool Checked
        {
            get { return mState.Checked; }
            set
            {
                if (mState.Checked == value)
                    return;
                mState.Checked = value;
                RefreshItems();
                if (mManager != null)
                    mManager.RaiseToolClick(this, null);
            }
        }

        // Restoring a saved state is not a click.
        internal void SetCheckedSilently(bool value)
        {
            mState.Checked = value;
            RefreshItems();
        }

        internal override void OnItemClicked()
        {
            Checked = !Checked;
        }
    }

    public class PopupMenuTool : ToolBase
    {
        private sealed class ArrowState { public DropDownArrowStyle Style; }
        private ArrowState mArrow = new ArrowState();

        public PopupMenuTool(string key) : base(key)
        {
            Tools = new ToolsCollection(this);
        }

        public ToolsCollection Tools { get; }

        // Shared by every instance; a change remakes the toolbars that hold one (a split button or a plain drop-down).
        public DropDownArrowStyle DropDownArrowStyle
        {
            get { return mArrow.Style; }
            set
            {
                if (mArrow.Style == value)
                    return;
                mArrow.Style = value;
                foreach (ToolBase t in AllCopies())
                    t.StructureChanged();
            }
        }
    }

    public class ComboBoxTool : ToolBase
    {
        private sealed class ComboState { public object Value; }
        private ComboState mState = new ComboState();

        // The strip items follow the list as items are added or cleared.
        public ComboBoxTool(string key) : base(key)
        {
            ValueList = new ValueList();
            ValueList.ValueListItems.Changed = RefreshItems;
        }

        public ValueList ValueList { get; }

        public object Value
        {
            get { return mState.Value; }
            set
            {
                if (Equals(mState.Value, value))
                    return;
                mState.Value = value;
                ValueListItem item = ValueList.FindByDataValue(value);
                ValueList.SelectedIndex = item == null ? -1 : ValueList.ValueListItems.IndexOf(item);
                RefreshItems();
                if (mManager != null)
                    mManager.RaiseToolValueChanged(this);
            }
        }

        public int SelectedIndex
        {
            get { return ValueList.SelectedIndex; }
            set
            {
                Value = value >= 0 && value < ValueList.ValueListItems.Count ? ValueList.ValueListItems[value].DataValue : null;
                ValueList.SelectedIndex = value;
            }
        }
    }

    public class ListToolItem
    {
        public ListToolItem(string key, string text, bool isFirstInGroup) { Key = key; Text = text; IsFirstInGroup = isFirstInGroup; }

        internal string Key { get; }
        internal bool IsFirstInGroup { get; }
        public string Text { get; set; }
        public object Value { get; set; }
        public bool Enabled { get; set; } = true;
        public Appearance Appearance { get; } = new Appearance();
        public override string ToString() { return Text; }
    }

    public class ListToolItemsCollection : IEnumerable<ListToolItem>, IEnumerable
    {
        private readonly List<ListToolItem> mItems = new List<ListToolItem>();

        internal ListToolItemsCollection() { }

        public int Count { get { return mItems.Count; } }
        public ListToolItem this[int index] { get { return mItems[index]; } }
        public ListToolItem Add(ListToolItem item) { mItems.Add(item); return item; }
        public ListToolItem Add(string key) { return Add(new ListToolItem(key, key, false)); }
        public ListToolItem Add(string key, string text) { return Add(new ListToolItem(key, text, false)); }
        public ListToolItem Add(string key, string text, bool isFirstInGroup) { return Add(new ListToolItem(key, text, isFirstInGroup)); }
        public void Clear() { mItems.Clear(); }
        internal int IndexOf(ListToolItem item) { return mItems.IndexOf(item); }
        public IEnumerator<ListToolItem> GetEnumerator() { return mItems.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return mItems.GetEnumerator(); }
    }

    public class ListTool : ToolBase
    {
        private sealed class ListState { public int Selected = -1; }
        private ListState mState = new ListState();

        public ListTool(string key) : base(key) { }

        public ListToolItemsCollection ListToolItems { get; } = new ListToolItemsCollection();
        public bool DisplayCheckmark { get; set; } = true;
        public int SelectedItemIndex
        {
            get { return mState.Selected; }
            set { mState.Selected = value; }
        }
        public ListToolItem SelectedItem
        {
            get { return mState.Selected >= 0 && mState.Selected < ListToolItems.Count ? ListToolItems[mState.Selected] : null; }
            set { mState.Selected = value == null ? -1 : ListToolItems.IndexOf(value); }
        }

        internal void ClickItem(ListToolItem item)
        {
            SelectedItem = item;
            if (mManager != null)
                mManager.RaiseToolClick(this, item);
        }
    }

    // Lists the container form's MDI children; picking one activates it.
    public class MdiWindowListTool : ListTool
    {
        public MdiWindowListTool(string key) : base(key) { }

        public MdiWindowListCommandDisplayStyle DisplayArrangeIconsCommand { get; set; }
        public MdiWindowListCommandDisplayStyle DisplayCascadeCommand { get; set; }
        public MdiWindowListCommandDisplayStyle DisplayCloseWindowsCommand { get; set; }
        public MdiWindowListCommandDisplayStyle DisplayTileHorizontalCommand { get; set; }
        public MdiWindowListCommandDisplayStyle DisplayTileVerticalCommand { get; set; }
    }

    public abstract class ToolsCollectionBase : IEnumerable<ToolBase>, IEnumerable
    {
        protected readonly List<ToolBase> mList = new List<ToolBase>();

        internal ToolsCollectionBase() { }

        public int Count { get { return mList.Count; } }
        public ToolBase this[int index] { get { return mList[index]; } }
        public ToolBase this[string key]
        {
            get
            {
                ToolBase t = mList.Find(x => x.Key == key);
                if (t == null)
                    throw new KeyNotFoundException("Key not found: " + key);
                return t;
            }
        }

        public bool Exists(string key) { return mList.Exists(t => t.Key == key); }
        public int IndexOf(string key) { return mList.FindIndex(t => t.Key == key); }
        public IEnumerator<ToolBase> GetEnumerator() { return new List<ToolBase>(mList).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    // The manager's own tools, one per key.
    public class RootToolsCollection : ToolsCollectionBase
    {
        private readonly UltraToolbarsManager mManager;
        internal RootToolsCollection(UltraToolbarsManager manager) { mManager = manager; }

        public void Add(ToolBase tool)
        {
            if (Exists(tool.Key))
                throw new ArgumentException("A tool with key '" + tool.Key + "' already exists.");
            tool.mManager = mManager;
            mList.Add(tool);
        }

        // Removing a tool removes its instances from every toolbar and menu.
        public void Remove(ToolBase tool)
        {
            ToolBase root = tool.SharedProps.mRoot;
            foreach (ToolBase inst in new List<ToolBase>(root.SharedProps.mInstances))
            {
                if (inst.mOwner is UltraToolbar tb) tb.Tools.Remove(inst);
                else if (inst.mOwner is PopupMenuTool pm) pm.Tools.Remove(inst);
            }
            mList.Remove(root);
        }
    }

    // Tool instances on a toolbar or in a popup menu.
    public class ToolsCollection : ToolsCollectionBase
    {
        private readonly object mOwner;
        internal ToolsCollection(object owner) { mOwner = owner; }

        private UltraToolbarsManager Manager
        {
            get { return mOwner is UltraToolbar tb ? tb.mManager : ((ToolBase)mOwner).mManager; }
        }

        public ToolBase InsertTool(int index, string key)
        {
            UltraToolbarsManager m = Manager;
            if (m == null)
                throw new InvalidOperationException("The owner is not in a toolbars manager yet.");
            ToolBase inst = m.Tools[key].CreateInstance();
            inst.mOwner = mOwner;
            mList.Insert(index, inst);
            if (mOwner is UltraToolbar)
                m.LayoutChanged();
            return inst;
        }

        public ToolBase AddTool(string key) { return InsertTool(mList.Count, key); }

        public void InsertToolRange(int index, string[] keys)
        {
            foreach (string k in keys)
                InsertTool(index++, k);
        }

        internal void Remove(ToolBase tool)
        {
            if (!mList.Remove(tool))
                return;
            tool.SharedProps.mInstances.Remove(tool);
            tool.mOwner = null;
            if (mOwner is UltraToolbar)
                Manager?.LayoutChanged();
        }

        internal void Clear()
        {
            foreach (ToolBase t in new List<ToolBase>(mList))
                Remove(t);
        }
    }
}
