// Stand-in for the diagram library's document model (GoDocument, GoLayer, GoLayerCollection, GoSelection).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace Northwoods.Go
{
    public class GoLayer : IGoCollection
    {
        private readonly List<GoObject> mObjects = new List<GoObject>();

        internal GoLayer(GoDocument doc)
        {
            Document = doc;
            AllowSelect = true;
        }

        public GoDocument Document { get; private set; }
        public int Count { get { return mObjects.Count; } }
        public bool AllowSelect { get; set; }
        public bool Contains(GoObject obj) { return obj != null && obj.mLayer == this; }
        public IEnumerator<GoObject> GetEnumerator() { return ((IEnumerable<GoObject>)mObjects.ToArray()).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public void Add(GoObject obj)
        {
            if (obj == null || obj.mLayer == this)
                return;
            if (obj.mParent != null)
                obj.mParent.Remove(obj);
            GoLayer old = obj.mLayer;
            if (old != null)
                old.mObjects.Remove(obj);
            mObjects.Add(obj);
            obj.mLayer = this;
            obj.OnLayerChanged(old, this);
            Document.IsModified = true;
            Document.RaiseChanged();
        }

        public bool Remove(GoObject obj)
        {
            if (obj == null || obj.mLayer != this)
                return false;
            mObjects.Remove(obj);
            obj.mLayer = null;
            obj.OnLayerChanged(this, null);
            Document.RaiseSelectionRemoved(obj);
            Document.IsModified = true;
            Document.RaiseChanged();
            return true;
        }

        public GoObject PickObject(PointF p, bool selectableOnly)
        {
            for (int i = mObjects.Count - 1; i >= 0; i--)
            {
                GoObject hit = mObjects[i].Pick(p);
                if (hit == null)
                    continue;
                if (!selectableOnly)
                    return hit;
                for (GoObject o = hit; o != null; o = o.Parent)
                    if (o.CanSelect() && AllowSelect)
                        return o;
            }
            return null;
        }
    }

    public class GoLayerCollection : IEnumerable<GoLayer>
    {
        private readonly List<GoLayer> mLayers = new List<GoLayer>();
        private readonly GoDocument mDocument;

        internal GoLayerCollection(GoDocument doc)
        {
            mDocument = doc;
            Default = new GoLayer(doc);
            mLayers.Add(Default);
        }

        public GoLayer Default { get; private set; }
        public IEnumerator<GoLayer> GetEnumerator() { return ((IEnumerable<GoLayer>)mLayers.ToArray()).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        // A new layer drawn before (beneath) the given one; null puts it beneath all layers.
        public GoLayer CreateNewLayerBefore(GoLayer dest)
        {
            GoLayer l = new GoLayer(mDocument);
            int i = dest == null ? 0 : Math.Max(0, mLayers.IndexOf(dest));
            mLayers.Insert(i, l);
            return l;
        }
    }

    public class GoDocument : IGoCollection
    {
        private GoLayer mLinksLayer;

        public GoDocument()
        {
            Layers = new GoLayerCollection(this);
            AllowSelect = AllowMove = AllowEdit = AllowResize = AllowReshape = AllowLink = AllowDelete = true;
        }

        public GoLayerCollection Layers { get; private set; }
        public GoLayer DefaultLayer { get { return Layers.Default; } }
        public GoLayer LinksLayer { get { return mLinksLayer ?? Layers.Default; } set { mLinksLayer = value; } }
        // The document's extent as last set; views do not scroll before its top-left unless they show negative coordinates.
        public PointF TopLeft { get; set; }
        public SizeF Size { get; set; }
        /// <summary>
        /// Only stored in this stub. In the library, a document with this set to true assigns
        /// unique PartID values to identifiable parts as they are added and keeps them findable by
        /// ID; nothing here does that.
        /// </summary>
        public bool MaintainsPartID { get; set; }
        public bool IsModified { get; set; }
        public bool AllowSelect { get; set; }
        public bool AllowMove { get; set; }
        public bool AllowEdit { get; set; }
        public bool AllowResize { get; set; }
        public bool AllowReshape { get; set; }
        public bool AllowLink { get; set; }
        public bool AllowDelete { get; set; }

        /// <summary>
        /// The library's Changed event is public and carries GoChangedEventArgs that name the kind
        /// of change. This one is internal and is always raised with EventArgs.Empty, so listeners
        /// learn only that something changed, not what.
        /// </summary>
        internal event EventHandler Changed;
        internal event Action<GoObject> ObjectRemoved;
        internal void RaiseChanged() { Changed?.Invoke(this, EventArgs.Empty); }
        internal void RaiseSelectionRemoved(GoObject obj) { ObjectRemoved?.Invoke(obj); }

        public int Count
        {
            get
            {
                int n = 0;
                foreach (GoLayer l in Layers)
                    n += l.Count;
                return n;
            }
        }

        public IEnumerator<GoObject> GetEnumerator()
        {
            List<GoObject> all = new List<GoObject>();
            foreach (GoLayer l in Layers)
                all.AddRange(l);
            return all.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public virtual void Add(GoObject obj)
        {
            if (obj == null)
                return;
            (obj is IGoLink ? LinksLayer : DefaultLayer).Add(obj);
        }

        public virtual bool Remove(GoObject obj)
        {
            if (obj == null)
                return false;
            GoObject top = obj.TopLevelObject;
            if (top != obj)
                return obj.Parent.Remove(obj);
            return obj.mLayer != null && obj.mLayer.Document == this && obj.mLayer.Remove(obj);
        }

        public bool Contains(GoObject obj)
        {
            return obj != null && obj.Document == this;
        }

        public virtual void Clear()
        {
            foreach (GoLayer l in Layers)
                foreach (GoObject o in l)
                    l.Remove(o);
        }

        public GoObject PickObject(PointF p, bool selectableOnly)
        {
            List<GoLayer> layers = new List<GoLayer>(Layers);
            for (int i = layers.Count - 1; i >= 0; i--)
            {
                GoObject hit = layers[i].PickObject(p, selectableOnly);
                if (hit != null)
                    return hit;
            }
            return null;
        }

        public RectangleF ComputeBounds()
        {
            return ComputeBounds(this, false);
        }

        internal static RectangleF ComputeBounds(IEnumerable<GoObject> objs, bool printableOnly)
        {
            bool any = false;
            RectangleF u = RectangleF.Empty;
            foreach (GoObject o in objs)
            {
                if (!o.CanView() || (printableOnly && !o.CanPrint()))
                    continue;
                RectangleF b = o.Bounds;
                u = any ? RectangleF.Union(u, b) : b;
                any = true;
            }
            return u;
        }
    }

    public class GoSelection : IGoCollection
    {
        private readonly List<GoObject> mObjects = new List<GoObject>();
        private readonly Dictionary<GoObject, GoObject> mHandles = new Dictionary<GoObject, GoObject>();

        public GoSelection(GoView view)
        {
            View = view;
        }

        public GoView View { get; private set; }
        public int Count { get { return mObjects.Count; } }
        public GoObject First { get { return mObjects.Count > 0 ? mObjects[0] : null; } }
        public GoObject Primary { get { return First; } }
        public bool IsEmpty { get { return mObjects.Count == 0; } }
        public bool Contains(GoObject obj) { return mObjects.Contains(obj); }
        public IEnumerator<GoObject> GetEnumerator() { return ((IEnumerable<GoObject>)mObjects.ToArray()).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        // The object whose handles are drawn for a selected object (set by AddSelectionHandles).
        internal IEnumerable<KeyValuePair<GoObject, GoObject>> Handles { get { return new List<KeyValuePair<GoObject, GoObject>>(mHandles); } }

        internal void SetHandle(GoObject handled, GoObject selected)
        {
            if (selected == null)
                mHandles.Remove(handled);
            else
                mHandles[handled] = selected;
            if (View != null)
                View.Invalidate();
        }

        public GoObject Add(GoObject obj)
        {
            if (obj == null || mObjects.Contains(obj))
                return obj;
            mObjects.Add(obj);
            obj.AddSelectionHandles(this, obj);
            if (View != null)
                View.RaiseObjectGotSelection(obj);
            return obj;
        }

        public bool Remove(GoObject obj)
        {
            if (obj == null || !mObjects.Remove(obj))
                return false;
            obj.RemoveSelectionHandles(this);
            if (View != null)
                View.RaiseObjectLostSelection(obj);
            return true;
        }

        public GoObject Select(GoObject obj)
        {
            foreach (GoObject o in this)
                if (o != obj)
                    Remove(o);
            return Add(obj);
        }

        public void Toggle(GoObject obj)
        {
            if (!Remove(obj))
                Add(obj);
        }

        public void Clear()
        {
            foreach (GoObject o in this)
                Remove(o);
        }
    }
}
