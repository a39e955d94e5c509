// Stand-in for the property grid library's row data (DragonNet.Data): a tree of rows created on demand, with the cell
// hooks the grid calls to show, edit and drag values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DragonNet
{
    public class Data
    {
        private Data mParent;
        private List<Data> mChildren;
        private bool mExpanded;
        internal WndPropertyPanel.WndPropertyPanel mPanel;

        public Data()
        {
        }

        public Data(Data parentData)
        {
            mParent = parentData;
        }

        public Data GetParentData() { return mParent; }

        public WndPropertyPanel.WndPropertyPanel Panel
        {
            get
            {
                Data d = this;
                while (d.mParent != null)
                    d = d.mParent;
                return d.mPanel;
            }
        }

        public int Level { get { int n = 0; for (Data d = mParent; d != null; d = d.mParent) n++; return n; } }

        // ---- children, created on demand and kept until reset

        public virtual int GetNumChildren() { return 0; }

        public virtual Data CreateChildData(int num) { return null; }

        public Data GetChild(int num)
        {
            int count = GetNumChildren();
            if (num < 0 || num >= count)
                return null;
            if (mChildren == null)
                mChildren = new List<Data>();
            while (mChildren.Count < count)
                mChildren.Add(null);
            if (mChildren[num] == null)
            {
                Data child = CreateChildData(num);
                if (child != null && child.mParent == null && child != this)
                    child.mParent = this;
                if (child != null)
                    child.Index = num;
                mChildren[num] = child;
            }
            return mChildren[num];
        }

        // This row's place among its parent's children.
        public int Index { get; set; }

        public int GetIndex() { return Index; }

        // Puts a new child at a place; when the place no longer exists the child handed back is null.
        public void ReplaceChild(int index, ref Data child)
        {
            if (index < 0 || index >= GetNumChildren())
            {
                child = null;
                return;
            }
            GetChild(index);
            if (child != null)
            {
                child.mParent = this;
                child.Index = index;
            }
            mChildren[index] = child;
            Panel?.RowsChanged();
        }

        public ICollection GetCreatedChildren()
        {
            List<Data> created = new List<Data>();
            if (mChildren != null)
                foreach (Data d in mChildren)
                    if (d != null)
                        created.Add(d);
            return created;
        }

        // Drops the created children so they are made again from the current contents.
        public void ResetChildren()
        {
            mChildren = null;
            Panel?.RowsChanged();
        }

        public virtual string Identifier { get { return ""; } }

        // ---- expansion and place in the panel

        public bool IsExpanded() { return mExpanded; }

        public void Expand()
        {
            if (mExpanded)
                return;
            mExpanded = true;
            Panel?.RowsChanged();
        }

        public void Collapse()
        {
            if (!mExpanded)
                return;
            mExpanded = false;
            Panel?.RowsChanged();
        }

        // The row that shows this data in its panel, or -1 when it is not shown.
        public int GetRow()
        {
            WndPropertyPanel.WndPropertyPanel p = Panel;
            return p != null ? p.GetRowOfData(this) : -1;
        }

        public void InvalidateRow()
        {
            WndPropertyPanel.WndPropertyPanel p = Panel;
            int row = GetRow();
            if (p != null && row >= 0)
                p.InvalidateProperty(row, -1);
        }

        // The number of rows shown beneath this one.
        public int GetNumExpandedChildren()
        {
            if (!mExpanded)
                return 0;
            int n = 0;
            for (int i = 0; i < GetNumChildren(); i++)
            {
                Data c = GetChild(i);
                if (c != null)
                    n += 1 + c.GetNumExpandedChildren();
            }
            return n;
        }

        // ---- cells

        public virtual string GetStringValue(TIWValueArgs args) { return ""; }

        public virtual bool SetStringValue(TIWValueArgs args, string str) { return false; }

        public virtual long GetNumericValue(TIWValueArgs args)
        {
            long v;
            string s = GetStringValue(args);
            if (long.TryParse(s, out v))
                return v;
            return string.Equals(s, "True", StringComparison.OrdinalIgnoreCase) ? 1 : 0;
        }

        public virtual bool SetNumericValue(TIWValueArgs args, long value) { return SetStringValue(args, value.ToString()); }

        public virtual object GetObjectValue(TIWValueArgs args) { return GetStringValue(args); }

        public virtual bool SetObjectValue(TIWValueArgs args, object value) { return SetStringValue(args, Convert.ToString(value)); }

        public virtual InputWindow CreateInputWindow(TIWCreate createStruct) { return null; }

        // A click or key on a cell: handed to the cell's input window, which may ask the panel to start editing.
        public virtual void MessageItem(ref TIWMsg msg)
        {
            InputWindow w = msg.Panel != null ? msg.Panel.GetCellInputWindow(msg.Row, msg.ColumnID) : null;
            if (w != null)
                w.HandleMessage(ref msg);
        }

        public virtual void InputWindowEvent(TIWEvent iwEvent) { }

        public virtual bool IsEnabled(TIWEnabledAttributes args) { return true; }

        public virtual void GetImages(TIWImageArgs args) { }

        public virtual void GetTextAttributes(TIWTextAttributes textAttr) { }

        // ---- insertion and dragging

        public virtual InsertionType GetInsertionPolicy(InsertionAttributes insertAttributes) { return InsertionType.None; }

        public virtual void QueryDragEffect(DragEventArgs drgEvent) { drgEvent.Effect = DragDropEffects.None; }
    }
}
