// Stand-in for the property grid library's column header model (DragonNet.HeaderManager: Column, ColumnCollection).
using System;
using System.Collections;
using System.Collections.Generic;

namespace DragonNet.HeaderManager
{
    /// <summary>
    /// A column added to a collection records that collection as its owner, so a width change,
    /// clamped at zero, raises the collection's Changed event as Add, Remove and Clear do; Add
    /// ignores null and columns already present.
    /// </summary>
    public class Column
    {
        private int mWidth;

        // caption, width in pixels, text format (0 = left aligned), whether cells edit in place, and the id cells are asked with.
        public Column(string caption, int width, int format, bool editable, int id)
        {
            Caption = caption ?? "";
            mWidth = Math.Max(0, width);
            Format = format;
            Editable = editable;
            Id = id;
            Visible = true;
        }

        public string Caption { get; set; }
        public int Format { get; set; }
        public bool Editable { get; set; }
        public int Id { get; set; }
        public bool Visible { get; set; }
        internal ColumnCollection Owner { get; set; }

        public int Width
        {
            get { return mWidth; }
            set { mWidth = Math.Max(0, value); Owner?.RaiseChanged(); }
        }
    }

    public class ColumnCollection : IEnumerable<Column>
    {
        private readonly List<Column> mColumns = new List<Column>();

        public event EventHandler Changed;
        internal void RaiseChanged() { Changed?.Invoke(this, EventArgs.Empty); }

        public int Count { get { return mColumns.Count; } }
        public Column this[int index] { get { return mColumns[index]; } }

        public void Add(Column column)
        {
            if (column == null || mColumns.Contains(column))
                return;
            column.Owner = this;
            mColumns.Add(column);
            RaiseChanged();
        }

        public bool Remove(Column column)
        {
            if (!mColumns.Remove(column))
                return false;
            column.Owner = null;
            RaiseChanged();
            return true;
        }

        public void Clear()
        {
            foreach (Column c in mColumns)
                c.Owner = null;
            mColumns.Clear();
            RaiseChanged();
        }

        public Column GetColumnById(int id)
        {
            return mColumns.Find(c => c.Id == id);
        }

        public Column GetColumnById(Enum id)
        {
            return GetColumnById(Convert.ToInt32(id));
        }

        public int IndexOf(Column column) { return mColumns.IndexOf(column); }
        public int IndexOfId(int id) { return mColumns.FindIndex(c => c.Id == id); }

        public IEnumerator<Column> GetEnumerator() { return mColumns.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
