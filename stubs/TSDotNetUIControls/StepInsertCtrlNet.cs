// Stand-in for the insertion palette: adapter toolbar, step types tree, templates and I/O configurations views, insert events.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.IOConfigurationFramework;
using NationalInstruments.TestStand.TSDotNetUIControls.Support;

namespace NationalInstruments.TestStand.TSDotNetUIControls
{
    public partial class StepInsertCtrlNet : UserControl
    {
        // Which parts of the palette are open and how the space is split between the step types and the rest.
        [Serializable]
        public class StepInsertionPaletteLayout
        {
            public bool mStepTypesExpanded;
            public bool mTemplatesExpanded;
            public double mStepTypesFraction;

            public StepInsertionPaletteLayout(bool stepTypesExpanded, bool templatesExpanded, double stepTypesFraction)
            {
                mStepTypesExpanded = stepTypesExpanded;
                mTemplatesExpanded = templatesExpanded;
                mStepTypesFraction = stepTypesFraction;
            }
        }

        public class EditEventArgs : EventArgs
        {
            public bool AllowEdit { get; set; } = true;
        }

        public class ResolveShortcutArgs : EventArgs
        {
            public ResolveShortcutArgs(string actionName)
            {
                ActionName = actionName;
            }

            public string ActionName { get; }
            public Shortcut ShortCut { get; set; }
        }

        public class InsertStepEventArgs : EventArgs
        {
            public InsertStepEventArgs(string typeName)
            {
                TypeName = typeName;
            }

            public string TypeName { get; }
        }

        public delegate void EditEventHandler(EditEventArgs e);
        public delegate void ResolveShortcutEventHandler(ResolveShortcutArgs e);
        public delegate void InsertStepEventHandler(InsertStepEventArgs e);
        public delegate void TypesModifiedEventHandler(EventArgs e);

        readonly ToolStrip mAdapterToolbar = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
        readonly SplitContainer mSplit = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
        readonly UltraTree mStepTypesTree = new UltraTree { Dock = DockStyle.Fill, HideSelection = false };
        readonly TabControl mTabs = new TabControl { Dock = DockStyle.Fill };
        readonly TemplatesViewNet mTemplatesView = new TemplatesViewNet { Dock = DockStyle.Fill };
        readonly IOConfigurationsViewNet mIOConfigurationsView = new IOConfigurationsViewNet { Dock = DockStyle.Fill };
        readonly HashSet<string> mHiddenStepTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        Engine mEngine;
        PropertyObjectFile mSelectedFile;
        PropertyObjectFile mTemplatesFile;
        string mTreeBuiltFor;
        bool mDragging;

        public StepInsertCtrlNet()
        {
            mSplit.Panel1.Controls.Add(mStepTypesTree);
            var templatesPage = new TabPage("Templates");
            templatesPage.Controls.Add(mTemplatesView);
            var ioPage = new TabPage("I/O Configurations");
            ioPage.Controls.Add(mIOConfigurationsView);
            mTabs.TabPages.Add(templatesPage);
            mTabs.TabPages.Add(ioPage);
            mSplit.Panel2.Controls.Add(mTabs);
            Controls.Add(mSplit);
            Controls.Add(mAdapterToolbar);
            mStepTypesTree.NodeMouseDoubleClick += (s, e) => InsertStepOfNode(e.Node as UltraTreeNode);
            mStepTypesTree.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) InsertStepOfNode(mStepTypesTree.ActiveNode); };
            mStepTypesTree.ItemDrag += StepTypesTree_ItemDrag;
            mTemplatesView.Palette = this;
        }

        public event InsertStepEventHandler InsertStep;
        public event EditEventHandler CanEditActiveSequenceFile;
        public event TypesModifiedEventHandler TypesModified;

        public void Initialize(Engine engine, object executions)
        {
            mEngine = engine;
            mTemplatesView.Engine = engine;
            mIOConfigurationsView.Engine = engine;
            TemplatesFile = engine?.GetTemplatesFile(0);
            mTemplatesView.Rebuild();
            mIOConfigurationsView.RefreshViews(false);
            RefreshAdapterToolbar();
            UpdateStepTypesTreeNodes(true);
        }

        public UltraTree StepTypesTree
        {
            get { return mStepTypesTree; }
        }

        public TemplatesViewNet TemplatesViewControl
        {
            get { return mTemplatesView; }
        }

        public IOConfigurationsViewNet IOConfigurationsViewControl
        {
            get { return mIOConfigurationsView; }
        }

        // The templates file the templates view shows (its Root property).
        public PropertyObjectFile TemplatesFile
        {
            get { return mTemplatesFile; }
            set
            {
                mTemplatesFile = value;
                PropertyObject data = value?.Data;
                if (data != null && data.Exists("Root", 0))
                    mTemplatesView.SetRoot(data.GetPropertyObject("Root", 0));
                else
                    mTemplatesView.ClearRoot();
            }
        }

        // The file whose own step types the tree lists besides the engine's.
        public PropertyObjectFile SelectedFile
        {
            get { return mSelectedFile; }
            set { mSelectedFile = value; }
        }

        public bool IsDragging
        {
            get { return mDragging || mTemplatesView.IsDragging; }
        }

        public bool AdapterToolbarEnabled
        {
            get { return mAdapterToolbar.Enabled; }
            set { mAdapterToolbar.Enabled = value; }
        }

        public bool StepTypesEnabled
        {
            get { return mStepTypesTree.Enabled; }
            set { mStepTypesTree.Enabled = value; }
        }

        public bool TemplatesEnabled
        {
            get { return mTemplatesView.Enabled; }
            set { mTemplatesView.Enabled = value; }
        }

        public bool ConfigurationsViewEnabled
        {
            get { return mIOConfigurationsView.Enabled; }
            set { mIOConfigurationsView.Enabled = value; }
        }

        // The adapter new steps use, as picked on the adapter toolbar.
        public string SelectedAdapterKeyName { get; private set; } = "";

        public void RefreshAdapterToolbar()
        {
            mAdapterToolbar.Items.Clear();
            if (mEngine == null)
                return;
            for (int i = 0; i < mEngine.NumAdapters; i++)
            {
                Adapter adapter = mEngine.GetAdapter(i);
                if (adapter.Hidden)
                    continue;
                var button = new ToolStripButton(adapter.DisplayName) { Tag = adapter.KeyName, CheckOnClick = true,
                    Checked = adapter.KeyName == SelectedAdapterKeyName, DisplayStyle = ToolStripItemDisplayStyle.Text };
                button.Click += (s, e) => SelectAdapter((string)((ToolStripButton)s).Tag);
                mAdapterToolbar.Items.Add(button);
            }
        }

        void SelectAdapter(string keyName)
        {
            SelectedAdapterKeyName = keyName;
            mEngine.DefaultAdapterKeyName = keyName;
            foreach (ToolStripItem item in mAdapterToolbar.Items)
                if (item is ToolStripButton button)
                    button.Checked = (string)button.Tag == keyName;
        }

        // Lists the step types of the engine and of the selected file; rebuilt when the file changes or when forced.
        public void UpdateStepTypesTreeNodes(bool force)
        {
            string builtFor = mSelectedFile?.Path ?? "";
            if (!force && builtFor == mTreeBuiltFor && mStepTypesTree.Nodes.Count > 0)
                return;
            mStepTypesTree.BeginUpdate();
            mStepTypesTree.Nodes.Clear();
            if (mEngine != null)
            {
                foreach (PropertyObject item in StepTypeMenuItems())
                {
                    if (mHiddenStepTypes.Contains(item.Name))
                        continue;
                    var node = new UltraTreeNode(item.Name, item.GetValString("Name", 0));
                    node.Tag = item.Name;
                    mStepTypesTree.Nodes.Add(node);
                }
            }
            mStepTypesTree.EndUpdate();
            mTreeBuiltFor = builtFor;
        }

        // The step types of the engine's insert menu (its MenuItems array; each element is named after its type).
        IEnumerable<PropertyObject> StepTypeMenuItems()
        {
            PropertyObject items = mEngine.GetInsertStepMenuStructure(mSelectedFile, 0).GetPropertyObject("MenuItems", 0);
            for (int i = 0; i < items.GetNumElements(); i++)
                yield return items.GetPropertyObjectByOffset(i, 0);
        }

        public void ClearCachedStepTypeTreeNodes()
        {
            mTreeBuiltFor = null;
            mStepTypesTree.Nodes.Clear();
        }

        public void UpdateForChangedType(PropertyObject type)
        {
            if (type is StepType)
            {
                ClearCachedStepTypeTreeNodes();
                UpdateStepTypesTreeNodes(true);
            }
        }

        public void FileClosed(int fileId)
        {
            if (mSelectedFile != null && mSelectedFile.Id == fileId)
            {
                mSelectedFile = null;
                UpdateStepTypesTreeNodes(true);
            }
        }

        public void ExpandTemplates()
        {
            mSplit.Panel2Collapsed = false;
            mTabs.SelectedIndex = 0;
        }

        public void SetFocusOnIOConfiguration(string configurationName)
        {
            mSplit.Panel2Collapsed = false;
            mTabs.SelectedIndex = 1;
            mIOConfigurationsView.SelectConfiguration(configurationName);
        }

        public StepInsertionPaletteLayout GetLayout()
        {
            int total = Math.Max(mSplit.Height, 1);
            return new StepInsertionPaletteLayout(!mSplit.Panel1Collapsed, !mSplit.Panel2Collapsed, (double)mSplit.SplitterDistance / total);
        }

        public void SetLayout(StepInsertionPaletteLayout layout)
        {
            if (layout == null)
                return;
            mSplit.Panel1Collapsed = !layout.mStepTypesExpanded && layout.mTemplatesExpanded;
            mSplit.Panel2Collapsed = !layout.mTemplatesExpanded && layout.mStepTypesExpanded;
            int distance = (int)(Math.Max(mSplit.Height, 1) * layout.mStepTypesFraction);
            if (distance > mSplit.Panel1MinSize && distance < mSplit.Height - mSplit.Panel2MinSize)
                mSplit.SplitterDistance = distance;
        }

        // Lets the user choose which step types the palette lists.
        public void DoStepTypeMenuEditing()
        {
            if (mEngine == null)
                return;
            using (var form = new Form { Text = "Step Types in Palette", Width = 320, Height = 400, StartPosition = FormStartPosition.CenterParent })
            {
                var list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
                foreach (PropertyObject item in StepTypeMenuItems())
                    list.Items.Add(item.Name, !mHiddenStepTypes.Contains(item.Name));
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(list);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                if (form.ShowDialog(this) != DialogResult.OK)
                    return;
                mHiddenStepTypes.Clear();
                for (int i = 0; i < list.Items.Count; i++)
                    if (!list.GetItemChecked(i))
                        mHiddenStepTypes.Add((string)list.Items[i]);
            }
            UpdateStepTypesTreeNodes(true);
        }

        void InsertStepOfNode(UltraTreeNode node)
        {
            if (node?.Tag is string typeName)
                InsertStep?.Invoke(new InsertStepEventArgs(typeName));
        }

        void StepTypesTree_ItemDrag(object sender, ItemDragEventArgs e)
        {
            var node = e.Item as UltraTreeNode;
            if (!(node?.Tag is string typeName) || mEngine == null)
                return;
            mDragging = true;
            try
            {
                Step step = mEngine.NewStep(SelectedAdapterKeyName, typeName);
                var dataObject = new DataObject();
                VariablesClipboard.SetObjects(dataObject, new PropertyObject[] { step }, mEngine);
                dataObject.SetText(typeName);
                mStepTypesTree.DoDragDrop(dataObject, DragDropEffects.Copy);
            }
            finally
            {
                mDragging = false;
            }
        }

        internal bool RaiseCanEditActiveSequenceFile()
        {
            var e = new EditEventArgs();
            CanEditActiveSequenceFile?.Invoke(e);
            return e.AllowEdit;
        }
    }
}
