// Stand-in for the diagram library's automatic layouts (layered digraph and tree), placing the nodes of a document.
using System;
using System.Collections.Generic;
using System.Drawing;
using Northwoods.Go;

namespace Northwoods.Go.Layout
{
    public enum GoLayoutDirection { Right, Down }
    public enum GoLayoutLayeredDigraphCycleRemove { Greedy }
    public enum GoLayoutLayeredDigraphLayering { LongestPathSource }
    public enum GoLayoutLayeredDigraphInitIndices { Naive }
    public enum GoLayoutLayeredDigraphAggressive { More }
    public enum GoLayoutTreeArrangement { Vertical, Horizontal }

    public abstract class GoLayoutBase : IDisposable
    {
        public GoDocument Document { get; set; }

        // The visible nodes of the document and the links between them (self links left out).
        internal List<GoNode> VisibleNodes()
        {
            List<GoNode> nodes = new List<GoNode>();
            if (Document != null)
                foreach (GoObject o in Document)
                    if (o is GoNode n && n.CanView())
                        nodes.Add(n);
            return nodes;
        }

        internal static IEnumerable<GoNode> Children(GoNode n, HashSet<GoNode> within)
        {
            foreach (IGoLink l in n.DestinationLinks)
                if (l.GoObject.CanView() && l.ToNode is GoNode t && t != n && within.Contains(t))
                    yield return t;
        }

        public abstract void PerformLayout();

        public void Dispose()
        {
            Document = null;
        }
    }

    public class GoLayoutLayeredDigraph : GoLayoutBase
    {
        public GoLayoutLayeredDigraph()
        {
            LayerSpacing = 25;
            ColumnSpacing = 25;
            Iterations = 4;
        }

        public float LayerSpacing { get; set; }
        public float ColumnSpacing { get; set; }
        public GoLayoutDirection DirectionOption { get; set; }
        /// <summary>
        /// Cycle removal, layering, initial ordering and aggressive options are only stored in this
        /// stub and never read: it always does depth-first cycle removal, longest-path layering and
        /// a fixed number of mean-position sweeps, while the library's layout chooses its steps by
        /// these options.
        /// </summary>
        public GoLayoutLayeredDigraphCycleRemove CycleRemoveOption { get; set; }
        public GoLayoutLayeredDigraphLayering LayeringOption { get; set; }
        public GoLayoutLayeredDigraphInitIndices InitializeOption { get; set; }
        public GoLayoutLayeredDigraphAggressive AggressiveOption { get; set; }
        public int Iterations { get; set; }

        public override void PerformLayout()
        {
            List<GoNode> nodes = VisibleNodes();
            if (nodes.Count == 0)
                return;
            HashSet<GoNode> set = new HashSet<GoNode>(nodes);
            // Cycle removal: edges that go back to a node on the current depth-first path are ignored.
            Dictionary<GoNode, List<GoNode>> succ = new Dictionary<GoNode, List<GoNode>>();
            Dictionary<GoNode, List<GoNode>> pred = new Dictionary<GoNode, List<GoNode>>();
            foreach (GoNode n in nodes) { succ[n] = new List<GoNode>(); pred[n] = new List<GoNode>(); }
            Dictionary<GoNode, int> state = new Dictionary<GoNode, int>();
            List<GoNode> starts = nodes.FindAll(n => { foreach (IGoNode s in n.Sources) if (s != n && s is GoNode g && set.Contains(g)) return false; return true; });
            starts.AddRange(nodes);
            foreach (GoNode s in starts)
                Visit(s, set, succ, pred, state);
            // Layering: longest path from the sources.
            Dictionary<GoNode, int> layer = new Dictionary<GoNode, int>();
            foreach (GoNode n in nodes)
                LayerOf(n, pred, layer);
            int maxLayer = 0;
            foreach (int l in layer.Values)
                maxLayer = Math.Max(maxLayer, l);
            List<List<GoNode>> layers = new List<List<GoNode>>();
            for (int i = 0; i <= maxLayer; i++)
                layers.Add(new List<GoNode>());
            foreach (GoNode n in nodes)
                layers[layer[n]].Add(n);
            // Crossing reduction: order each layer by the mean position of its neighbours in the previous layer.
            Dictionary<GoNode, float> pos = new Dictionary<GoNode, float>();
            foreach (List<GoNode> l in layers)
                for (int i = 0; i < l.Count; i++)
                    pos[l[i]] = i;
            for (int it = 0; it < Math.Max(1, Iterations); it++)
            {
                bool down = it % 2 == 0;
                for (int k = 1; k < layers.Count; k++)
                {
                    List<GoNode> l = layers[down ? k : layers.Count - 1 - k];
                    Dictionary<GoNode, List<GoNode>> nb = down ? pred : succ;
                    Dictionary<GoNode, float> key = new Dictionary<GoNode, float>();
                    foreach (GoNode n in l)
                    {
                        float sum = 0; int cnt = 0;
                        foreach (GoNode m in nb[n]) { sum += pos[m]; cnt++; }
                        key[n] = cnt > 0 ? sum / cnt : pos[n];
                    }
                    l.Sort((a, b) => key[a] != key[b] ? key[a].CompareTo(key[b]) : pos[a].CompareTo(pos[b]));
                    for (int i = 0; i < l.Count; i++)
                        pos[l[i]] = i;
                }
            }
            // Coordinates: layers one after another along the direction, nodes of a layer side by side across it.
            bool horizontal = DirectionOption == GoLayoutDirection.Right;
            float along = 0;
            float maxAcross = 0;
            List<float> acrossTotals = new List<float>();
            foreach (List<GoNode> l in layers)
            {
                float total = 0;
                foreach (GoNode n in l)
                    total += (horizontal ? n.Height : n.Width) + ColumnSpacing;
                acrossTotals.Add(total);
                maxAcross = Math.Max(maxAcross, total);
            }
            for (int k = 0; k < layers.Count; k++)
            {
                List<GoNode> l = layers[k];
                float depth = 0;
                foreach (GoNode n in l)
                    depth = Math.Max(depth, horizontal ? n.Width : n.Height);
                float across = (maxAcross - acrossTotals[k]) / 2;
                foreach (GoNode n in l)
                {
                    n.Position = horizontal ? new PointF(along, across) : new PointF(across, along);
                    across += (horizontal ? n.Height : n.Width) + ColumnSpacing;
                }
                along += depth + LayerSpacing;
            }
        }

        private static void Visit(GoNode n, HashSet<GoNode> set, Dictionary<GoNode, List<GoNode>> succ, Dictionary<GoNode, List<GoNode>> pred, Dictionary<GoNode, int> state)
        {
            if (state.ContainsKey(n))
                return;
            state[n] = 1;
            foreach (GoNode c in Children(n, set))
            {
                int st;
                if (state.TryGetValue(c, out st) && st == 1)
                    continue;
                if (!succ[n].Contains(c))
                {
                    succ[n].Add(c);
                    pred[c].Add(n);
                }
                Visit(c, set, succ, pred, state);
            }
            state[n] = 2;
        }

        private static int LayerOf(GoNode n, Dictionary<GoNode, List<GoNode>> pred, Dictionary<GoNode, int> layer)
        {
            int l;
            if (layer.TryGetValue(n, out l))
                return l;
            layer[n] = 0;
            int best = 0;
            foreach (GoNode p in pred[n])
                best = Math.Max(best, LayerOf(p, pred, layer) + 1);
            layer[n] = best;
            return best;
        }
    }

    public class GoLayoutTreeNode
    {
        public GoLayoutTreeNode(IGoNode node)
        {
            Node = node;
            Children = new List<GoLayoutTreeNode>();
        }

        public IGoNode Node { get; private set; }
        public GoLayoutTreeNode Parent { get; set; }
        public List<GoLayoutTreeNode> Children { get; private set; }
        public int Level { get; set; }
        public float Angle { get; set; }
        public float LayerSpacing { get; set; }
        public float NodeSpacing { get; set; }
        internal SizeF SubtreeSize;
    }

    public class GoLayoutTree : GoLayoutBase
    {
        public GoLayoutTree()
        {
            LayerSpacing = 50;
            NodeSpacing = 20;
            Roots = new List<IGoNode>();
        }

        public float Angle { get; set; }
        public GoLayoutTreeArrangement Arrangement { get; set; }
        public float LayerSpacing { get; set; }
        public float NodeSpacing { get; set; }
        public List<IGoNode> Roots { get; private set; }

        // Roots are the visible nodes that no other visible node links to.
        protected virtual void FindRoots()
        {
            List<GoNode> nodes = VisibleNodes();
            HashSet<GoNode> set = new HashSet<GoNode>(nodes);
            foreach (GoNode n in nodes)
            {
                bool hasParent = false;
                foreach (IGoNode s in n.Sources)
                    if (s != n && s is GoNode g && set.Contains(g) && HasVisibleLink(g, n))
                        hasParent = true;
                if (!hasParent && !Roots.Contains(n))
                    Roots.Add(n);
            }
        }

        private static bool HasVisibleLink(GoNode from, GoNode to)
        {
            foreach (IGoLink l in from.DestinationLinks)
                if (l.ToNode == to && l.GoObject.CanView())
                    return true;
            return false;
        }

        protected virtual void AssignTreeNodeValues(GoLayoutTreeNode treeNode)
        {
            treeNode.Angle = treeNode.Parent != null ? treeNode.Parent.Angle : Angle;
            treeNode.LayerSpacing = LayerSpacing;
            treeNode.NodeSpacing = NodeSpacing;
        }

        public override void PerformLayout()
        {
            Roots.Clear();
            FindRoots();
            List<GoNode> nodes = VisibleNodes();
            HashSet<GoNode> set = new HashSet<GoNode>(nodes);
            HashSet<IGoNode> placed = new HashSet<IGoNode>();
            List<GoLayoutTreeNode> trees = new List<GoLayoutTreeNode>();
            List<IGoNode> rootOrder = new List<IGoNode>(Roots);
            foreach (GoNode n in nodes)
                if (!rootOrder.Contains(n))
                    rootOrder.Add(n);
            // Breadth first from each root: a node belongs to the first tree node that reaches it.
            foreach (IGoNode r in rootOrder)
            {
                GoNode rn = r as GoNode;
                if (rn == null || !set.Contains(rn) || placed.Contains(r))
                    continue;
                GoLayoutTreeNode root = new GoLayoutTreeNode(r);
                placed.Add(r);
                Queue<GoLayoutTreeNode> queue = new Queue<GoLayoutTreeNode>();
                queue.Enqueue(root);
                while (queue.Count > 0)
                {
                    GoLayoutTreeNode t = queue.Dequeue();
                    AssignTreeNodeValues(t);
                    foreach (GoNode c in Children((GoNode)t.Node, set))
                    {
                        if (placed.Contains(c))
                            continue;
                        placed.Add(c);
                        GoLayoutTreeNode ct = new GoLayoutTreeNode(c) { Parent = t, Level = t.Level + 1 };
                        t.Children.Add(ct);
                        queue.Enqueue(ct);
                    }
                }
                trees.Add(root);
            }
            float offset = 0;
            foreach (GoLayoutTreeNode t in trees)
            {
                Measure(t);
                PointF origin = Arrangement == GoLayoutTreeArrangement.Horizontal ? new PointF(offset, 0) : new PointF(0, offset);
                Place(t, origin);
                offset += (Arrangement == GoLayoutTreeArrangement.Horizontal ? t.SubtreeSize.Width : t.SubtreeSize.Height) + NodeSpacing * 2;
            }
        }

        /// <summary>
        /// Angles near 90 and 270 both grow children toward +Y, and all other angles grow them
        /// toward +X, so 180 and 270 lay out the same as 0 and 90 in this stub; the library grows a
        /// tree leftward at 180 and upward at 270.
        /// </summary>
        private static bool IsDown(GoLayoutTreeNode t) { return Math.Abs(t.Angle - 90) < 45 || Math.Abs(t.Angle - 270) < 45; }

        // The space a subtree needs: its node, then its children stacked across the growth direction.
        private static void Measure(GoLayoutTreeNode t)
        {
            GoObject o = t.Node.GoObject;
            bool down = IsDown(t);
            float across = 0, depth = 0;
            foreach (GoLayoutTreeNode c in t.Children)
            {
                Measure(c);
                across += (down ? c.SubtreeSize.Width : c.SubtreeSize.Height) + (across > 0 ? t.NodeSpacing : 0);
                depth = Math.Max(depth, down ? c.SubtreeSize.Height : c.SubtreeSize.Width);
            }
            float nodeAcross = down ? o.Width : o.Height, nodeDepth = down ? o.Height : o.Width;
            float totalAcross = Math.Max(nodeAcross, across);
            float totalDepth = nodeDepth + (t.Children.Count > 0 ? t.LayerSpacing + depth : 0);
            t.SubtreeSize = down ? new SizeF(totalAcross, totalDepth) : new SizeF(totalDepth, totalAcross);
        }

        private static void Place(GoLayoutTreeNode t, PointF origin)
        {
            GoObject o = t.Node.GoObject;
            bool down = IsDown(t);
            float subAcross = down ? t.SubtreeSize.Width : t.SubtreeSize.Height;
            float nodeAcross = down ? o.Width : o.Height, nodeDepth = down ? o.Height : o.Width;
            float childAcross = 0;
            foreach (GoLayoutTreeNode c in t.Children)
                childAcross += (down ? c.SubtreeSize.Width : c.SubtreeSize.Height) + (childAcross > 0 ? t.NodeSpacing : 0);
            float nodeOff = (subAcross - nodeAcross) / 2;
            o.Position = down ? new PointF(origin.X + nodeOff, origin.Y) : new PointF(origin.X, origin.Y + nodeOff);
            float a = (subAcross - childAcross) / 2;
            float d = nodeDepth + t.LayerSpacing;
            foreach (GoLayoutTreeNode c in t.Children)
            {
                Place(c, down ? new PointF(origin.X + a, origin.Y + d) : new PointF(origin.X + d, origin.Y + a));
                a += (down ? c.SubtreeSize.Width : c.SubtreeSize.Height) + t.NodeSpacing;
            }
        }
    }
}
