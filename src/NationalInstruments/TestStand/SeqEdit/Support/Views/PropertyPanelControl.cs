// The editor's property panel: the grid that shows arrays and lists of step properties as rows of cells, with the
// buttons that edit its rows. It rests on the property grid stand-in and goes to rows for find, undo and redo.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DragonNet;
using DragonNet.HeaderManager;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    public static class PropertyPanelColumnExtensions
    {
        // Adds a column from its caption, width, in-place editing and id.
        public static Column Add(this ColumnCollection columns, string caption, int width, bool editable, int id)
        {
            Column column = new Column(caption, width, 0, editable, id);
            columns.Add(column);
            return column;
        }
    }

    public class PropertyPanelControl : DragonNet.WndPropertyPanel.WndPropertyPanel, ISupportsGotoChild
    {
        private ITranslator mTranslator;
        private readonly ToolTip mButtonToolTip = new ToolTip();
        private string mShownToolTip;

        public PropertyPanelControl()
        {
            HierarchicalView = true;
            AllowDrop = true;
        }

        // The object expressions in the cells are checked against (the edit context of the selected steps).
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PropertyObject Context { get; set; }

        // Whether rows show expansion glyphs for their children (a flat list when false).
        [DefaultValue(true)]
        public bool HierarchicalView { get; set; }

        // When true the panel leaves drag and drop to its owner (the rows don't move themselves).
        [DefaultValue(false)]
        public bool DisableDefaultDragDropBehavior { get; set; }

        // The translator of the settings panel that holds the grid, unless one was given.
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ITranslator Translator
        {
            get
            {
                if (mTranslator != null)
                    return mTranslator;
                for (Control c = Parent; c != null; c = c.Parent)
                {
                    if (c is StepSettingsPanel)
                        return ((StepSettingsPanel)c).Translator;
                    if (c is TabPageContainerCtrlBase)
                        return ((TabPageContainerCtrlBase)c).Translator;
                }
                return null;
            }
            set { mTranslator = value; }
        }

        public string Translate(string id)
        {
            ITranslator translator = Translator;
            return translator != null ? translator.Translate(id) : id;
        }

        // Holds painting while a selection is rebuilt row by row; the panel paints once when the returned object is disposed.
        public IDisposable NewAutoSelectionUpdater()
        {
            return new DragonNet.WndPropertyPanel.AutoUpdate(this);
        }

        // Over a cell button the binder's tool tip for it is shown.
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            string tip = null;
            int row = GetRowFromPoint(e.Y);
            PropertyArrayRowData rowData = GetRowData(row) as PropertyArrayRowData;
            if (rowData != null)
            {
                for (int i = 0; i < Columns.Count && tip == null; i++)
                {
                    System.Drawing.Rectangle cell = GetCellBounds(row, i);
                    PropertyPanelCellBinder binder = cell.Contains(e.Location) ? rowData.GetCell(Columns[i].Id) as PropertyPanelCellBinder : null;
                    if (binder != null)
                        tip = binder.GetToolTip(cell, e.Location, rowData.PropertySource);
                }
            }
            if (tip != mShownToolTip)
            {
                mShownToolTip = tip;
                mButtonToolTip.SetToolTip(this, tip ?? "");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                mButtonToolTip.Dispose();
            base.Dispose(disposing);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            if (DisableDefaultDragDropBehavior)
            {
                int row = GetRowFromPoint(PointToClient(new System.Drawing.Point(e.X, e.Y)));
                DragonNet.Data d = GetRowData(row) ?? RootObject;
                if (d != null)
                    d.QueryDragEffect(e);
                else
                    e.Effect = DragDropEffects.None;
                return;
            }
            base.OnDragOver(e);
        }

        // ---- undo and redo locations: a list of rows to select

        // On the way to a cell's editor, the cell's row: the editor is gone once its edit has ended.
        public object GetChildLocation(Stack childControls)
        {
            InputWindow window = (childControls.Count > 0) ? childControls.Peek() as InputWindow : null;
            return (window != null) ? (object)window.CreateStruct.Row : null;
        }

        public Component GotoChildControl(object childLocation, ref int selectionStart, ref int selectionLength)
        {
            IEnumerable rows = childLocation as IEnumerable;
            if (childLocation is int)
                rows = new int[] { (int)childLocation };
            if (rows == null)
                return null;
            using (NewAutoSelectionUpdater())
            {
                SelectedRows.Clear();
                int first = -1;
                foreach (object row in rows)
                {
                    if (!(row is int) || (int)row < 0 || (int)row >= GetNumberOfLines())
                        continue;
                    SelectedRows.Add((int)row);
                    if (first < 0)
                        first = (int)row;
                }
                if (first >= 0)
                    SetFocusCell(first, FocusCellColumn);
            }
            Focus();
            return this;
        }
    }

    // A property panel whose Delete key presses the button that removes rows, when that button is enabled.
    public class PropertyPanelControlWithAssociatedDeleteButton : PropertyPanelControl
    {
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Button DeleteButton { get; set; }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete && e.Modifiers == Keys.None && ActiveInputWindow == null && DeleteButton != null)
            {
                if (DeleteButton.Enabled && DeleteButton.Visible)
                    DeleteButton.PerformClick();
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);
        }
    }

    // A button beside a property panel that edits its rows (add, remove, move); it is the undo control of that edit:
    // undo selects the rows selected before it, redo the row given to BeforeInvoke.
    public class PropertyPanelControlEditButton : Button, IUndoControl
    {
        private readonly ToolTip mToolTip = new ToolTip();
        private string mToolTipText = "";
        private IList<int> mUndoRows = new List<int>();
        private int mRedoRow = -1;

        [DefaultValue("")]
        public string CommandDescription { get; set; }

        [DefaultValue(null)]
        public PropertyPanelControl PropertyPanelControl { get; set; }

        [DefaultValue("")]
        public string ToolTipText
        {
            get { return mToolTipText; }
            set
            {
                mToolTipText = value ?? "";
                mToolTip.SetToolTip(this, mToolTipText);
            }
        }

        // Records where the edit's undo and redo go, just before the edit runs.
        public void BeforeInvoke(int newIndex)
        {
            mUndoRows = PropertyPanelControl != null ? PropertyPanelControl.SelectedRows.CreateOrderedIndexList() : new List<int>();
            mRedoRow = newIndex;
        }

        public bool HasDistinctRedoLocation
        {
            get { return true; }
        }

        public LocationSpec GetUndoLocation()
        {
            LocationSpec location = new LocationSpec(PropertyPanelControl);
            location.AppendLocation(mUndoRows);
            return location;
        }

        public LocationSpec GetRedoLocation()
        {
            LocationSpec location = new LocationSpec(PropertyPanelControl);
            location.AppendLocation(new List<int> { mRedoRow });
            return location;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                mToolTip.Dispose();
            base.Dispose(disposing);
        }
    }
}
