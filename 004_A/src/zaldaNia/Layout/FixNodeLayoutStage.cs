/*
 * Layout stage that runs the core layout and then shifts the whole graph so that one reference
 * point of the marked nodes ends where it was before. Nodes are marked true under FixedNodeDpKey.
 * The reference point is taken from the bounding box of those nodes, optionally widened by edges
 * running between them and by labels, and the corner or centre is chosen by FixPointPolicy. The
 * fixed set is gathered before the core layout runs, and the same set is measured both before and
 * after it.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;

namespace zaldaNia.Layout
{
    public class FixNodeLayoutStage : LayoutStageBase
    {
        public static readonly NodeDpKey<bool> FixedNodeDpKey = new NodeDpKey<bool>(typeof (FixNodeLayoutStage), "FixedNodeDpKey");
        private bool includingEdges;
        private bool includingLabels;
        /// <summary>
        /// Stored as sbyte, and converted to and from FixPointPolicy in the property.
        /// </summary>
        private sbyte fixPointPolicy = (sbyte) FixPointPolicy.Center;

        public FixNodeLayoutStage(ILayoutAlgorithm coreLayouter = null) : base(coreLayouter)
        {
        }


        public virtual FixPointPolicy FixPointPolicy
        {
            get { return (FixPointPolicy) fixPointPolicy; }
            set
            {
                // The check relies on Center and LowerLeft being the lowest and highest policy
                // values.
                if (value < FixPointPolicy.Center || value > FixPointPolicy.LowerLeft)
                {
                    throw new ArgumentException("Invalid policy: " + ((sbyte) value).ToString());
                }
                fixPointPolicy = (sbyte) value;
            }
        }

        public virtual bool IncludingEdges
        {
            get { return includingEdges; }
            set { includingEdges = value; }
        }

        public virtual bool IncludingLabels
        {
            get { return includingLabels; }
            set { includingLabels = value; }
        }

        public override void ApplyLayout(LayoutGraph graph)
        {
            // With no marking data at all, the stage behaves exactly like the core layout.
            IDataProvider fixedProvider = graph.GetDataProvider(FixedNodeDpKey);
            if (fixedProvider == null)
            {
                ApplyLayoutCore(graph);
                return;
            }
            var fixedNodes = new NodeList();
            YPoint fixPointBefore, fixPointAfter;
            INodeCursor cursor = graph.GetNodeCursor();
            while (cursor.Ok)
            {
                if (fixedProvider.GetBool(cursor.Node))
                {
                    fixedNodes.Add(cursor.Node);
                }
                cursor.Next();
            }
            // Must be computed before ApplyLayoutCore, because the core layout moves the nodes.
            fixPointBefore = CalculateFixPoint(graph, fixedNodes);
            ApplyLayoutCore(graph);
            fixPointAfter = CalculateFixPoint(graph, fixedNodes);
            // Both points are null when no node is marked, because of the negative bounds, so no
            // shift is made.
            if (fixPointBefore != null && fixPointAfter != null)
            {
                // Moves every node, not only the fixed ones, by the difference. For example, if
                // the point was (100,50) before and (130,40) after, everything moves by (-30,+10).
                LayoutGraphUtilities.MoveSubgraph(graph, graph.GetNodeCursor(), fixPointBefore.X - fixPointAfter.X, fixPointBefore.Y - fixPointAfter.Y);
            }
        }

        protected virtual YPoint CalculateFixPoint(LayoutGraph graph, NodeList @fixed)
        {
            return CalculateFixPoint(CalculateBounds(graph, @fixed));
        }

        protected virtual YPoint CalculateFixPoint(Rectangle2D bounds)
        {
            // A negative width or height marks empty bounds, and null is returned for them.
            if (bounds != null && !(bounds.Width < 0d) && bounds.Height >= 0d)
            {
                FixPointPolicy policy = FixPointPolicy;
                switch (policy)
                {
                    default:
                        throw new ArgumentException("Invalid policy: " + ((sbyte) policy).ToString());
                    case FixPointPolicy.Center:
                        return new YPoint(bounds.CenterX, bounds.CenterY);
                    case FixPointPolicy.UpperLeft:
                        return new YPoint(bounds.X, bounds.Y);
                    case FixPointPolicy.UpperRight:
                        return new YPoint(bounds.X + bounds.Width, bounds.Y);
                    case FixPointPolicy.LowerRight:
                        return new YPoint(bounds.X + bounds.Width, bounds.Y + bounds.Height);
                    case FixPointPolicy.LowerLeft:
                        return new YPoint(bounds.X, bounds.Y + bounds.Height);
                }
            }
            return null;
        }

        protected virtual Rectangle2D CalculateBounds(LayoutGraph graph, NodeList @fixed)
        {
            // Width and height of -1 signal empty bounds to CalculateFixPoint.
            if (@fixed.IsEmpty())
            {
                return new Rectangle2D(0d, 0d, -1d, -1d);
            }
            var edges = new EdgeList();
            if (IncludingEdges)
            {
                // Only edges whose source and target are both fixed count toward the bounds.
                var fixedSet = new HashSet(@fixed);
                var visited = new HashSet();
                IEdgeCursor cursor = graph.GetEdgeCursor();
                while (cursor.Ok)
                {
                    Edge edge = cursor.Edge;
                    // TryAdd also records the edge as seen, so an edge met again is not added
                    // twice.
                    if (visited.TryAdd(edge) && fixedSet.Contains(edge.Source) && fixedSet.Contains(edge.Target))
                    {
                        edges.Add(edge);
                    }
                    cursor.Next();
                }
            }
            return LayoutGraphUtilities.GetBoundingBox(graph, @fixed.Nodes(), edges.Edges(), IncludingLabels);
        }
    }
}
