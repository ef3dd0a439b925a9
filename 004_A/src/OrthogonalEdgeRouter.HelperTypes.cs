/*
 * Helper types nested in the orthogonal edge router. The label builder adds a temporary graph node
 * for each node label that lies outside its node, and removes those nodes again. Two providers
 * turn the router's IsEdgeFixed test into a port constraint for source or target ends.
 * NodePortCandidates tallies a node's port candidates by exact point and by side, and also holds
 * per-side lists of placed port points. The comparers order edges by where their opposite ends
 * sit, spans by start Y, and edges by falling count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;

internal partial class OrthogonalEdgeRouter : LayoutStageBase
{
    private partial class LabelObstacleBuilder
    {
        /// <summary>
        /// Calls RemoveCreatedNodes first so that repeated calls replace the earlier label nodes
        /// instead of adding more.
        /// </summary>
        public virtual NodeList CreateLabelNodes()
        {
            RemoveCreatedNodes();
            INodeCursor nodeCursor0 = layoutGraph.GetNodeCursor();
            while (nodeCursor0.Ok)
            {
                Node node = nodeCursor0.Node;
                YRectangle boundingBox0 = layoutGraph.GetBoundingBox(node);
                INodeLabelLayout[] labels1 = layoutGraph.GetNodeLabelLayout(nodeCursor0.Node);
                if (labels1 != null && labels1.Length != 0)
                {
                    for (int i0 = 0; i0 < labels1.Length; i0 ++ )
                    {
                        YRectangle yrectangle1 = labels1[i0].BoundingBox;
                        // Only labels outside their node's box, with 3 units of slack, become
                        // obstacle nodes; labels inside the node are already covered by it.
                        if (!Overlaps(boundingBox0, yrectangle1, 3))
                        {
                            Node node1 = layoutGraph.CreateNode();
                            // Each side is at least 1 unit, so a zero-width or zero-height label
                            // still gives a node with size.
                            layoutGraph.SetSize(node1, Math.Max(1.0, yrectangle1.Width), Math.Max(1.0, yrectangle1.Height));
                            layoutGraph.SetLocation(node1, yrectangle1.Location);
                            createdNodes.Add(node1);
                        }
                    }
                }
                nodeCursor0.Next();
            }
            // The returned list is the builder's own createdNodes, so a later RemoveCreatedNodes
            // or CreateLabelNodes call empties it under the caller.
            return createdNodes;
        }

        /// <summary>
        /// True when inner lies within outer grown by tolerance on every side. For example, outer
        /// x=0 w=10 and inner x=-2 w=5 with tolerance 3 gives 0 &lt; 1 and 10 &gt; 0, so a label
        /// sticking out by 2 still counts as inside.
        /// </summary>
        private bool Overlaps(YRectangle outer, YRectangle inner, double tolerance)
        {
            return outer.Y < inner.Y + tolerance && outer.X < inner.X + tolerance && outer.Y + outer.Height > inner.Y + inner.Height - tolerance && outer.X + outer.Width > inner.X + inner.Width - tolerance;
        }

        /// <summary>
        /// Removes every node that this builder added from layoutGraph. Clearing the list
        /// afterwards keeps the next call from removing the same nodes twice.
        /// </summary>
        public virtual void RemoveCreatedNodes()
        {
            if (!createdNodes.IsEmpty())
            {
                INodeCursor nodeCursor0 = createdNodes.Nodes();
                while (nodeCursor0.Ok)
                {
                    layoutGraph.RemoveNode(nodeCursor0.Node);
                    nodeCursor0.Next();
                }
                createdNodes.Clear();
            }
        }
    }

    private sealed class SourcePortConstraintProvider : DataProviderAdapter
    {
        public SourcePortConstraintProvider(OrthogonalEdgeRouter router)
        {
            owner = router;
        }

        /// <summary>
        /// The data holder must be an Edge; the constraint allows any side and passes IsEdgeFixed
        /// for the source end (true).
        /// </summary>
        public override object Get(object dataHolder)
        {
            return PortConstraint.Create(PortSide.Any, owner.IsEdgeFixed((Edge) dataHolder, true));
        }

        // Instance fields
        private readonly OrthogonalEdgeRouter owner;
    }

    private sealed class TargetPortConstraintProvider : DataProviderAdapter
    {
        public TargetPortConstraintProvider(OrthogonalEdgeRouter router)
        {
            owner = router;
        }

        public override object Get(object dataHolder)
        {
            // Same as the source provider, but asks IsEdgeFixed about the target end (false).
            return PortConstraint.Create(PortSide.Any, owner.IsEdgeFixed((Edge) dataHolder, false));
        }

        // Instance fields
        private readonly OrthogonalEdgeRouter owner;
    }

    /// <summary>
    /// Counts one node's port candidate connections. Fixed candidates are counted per offset point
    /// and free ones per side they allow. AddPortPoint and RemovePortPoint also keep per-side lists
    /// of port points.
    /// </summary>
    internal class NodePortCandidates
    {
        /// <summary>
        /// In the arrays, direction bit 1 reads slot 0, bit 2 reads slot 1, bit 4 reads slot 3 and
        /// bit 8 reads slot 2.
        /// </summary>
        private const int NorthIndex = 0;

        private const int SouthIndex = 1;

        private const int WestIndex = 2;

        private const int EastIndex = 3;

        /// <summary>
        /// Maps a rounded offset key from ToPointKey to the boxed total of connections of fixed
        /// candidates at that point.
        /// </summary>
        private HashMap pointCounts;

        private YList[] directionPoints;

        /// <summary>
        /// Holds -1 until a free candidate allows that side; otherwise the sum of connections.
        /// </summary>
        private int[] directionCounts;

        private YList allPorts;

        /// <summary>
        /// Walks every entry once. A fixed candidate adds its connections to its point's total, so
        /// two entries at the same key with 2 and 3 connections store 5. A free candidate adds to
        /// every side it allows.
        /// </summary>
        internal NodePortCandidates(PortCandidateSet candidates) : this()
        {
            IToggleable enumerator0 = candidates.EntriesI;
            while (enumerator0.IsEnabled())
            {
                PortCandidateSet.IEntry entry0 = (PortCandidateSet.IEntry) enumerator0.GetValue();
                PortCandidate candidate0 = entry0.PortCandidate;
                allPorts.Add(candidate0);
                if (candidate0.Fixed)
                {
                    object obj0 = ToPointKey(candidate0.XOffset, candidate0.YOffset);
                    int i0 = entry0.Connections;
                    if (pointCounts.ContainsKey(obj0))
                    {
                        // Values come back from the HashMap as objects, so they are converted
                        // before adding.
                        i0 += Convert.ToInt32(pointCounts[obj0]);
                    }
                    pointCounts[obj0] = i0;
                }
                else
                {
                    if (candidate0.IsInDirection(PortDirections.North))
                    {
                        // Math.Max treats the unset -1 as 0.
                        directionCounts[0] = Math.Max(directionCounts[0], 0) + entry0.Connections;
                    }
                    if (candidate0.IsInDirection(PortDirections.South))
                    {
                        directionCounts[1] = Math.Max(directionCounts[1], 0) + entry0.Connections;
                    }
                    if (candidate0.IsInDirection(PortDirections.West))
                    {
                        directionCounts[2] = Math.Max(directionCounts[2], 0) + entry0.Connections;
                    }
                    if (candidate0.IsInDirection(PortDirections.East))
                    {
                        directionCounts[3] = Math.Max(directionCounts[3], 0) + entry0.Connections;
                    }
                }
            }
        }

        internal NodePortCandidates()
        {
            pointCounts = null;
            directionPoints = new YList[4];
            directionCounts = new int[4];
            allPorts = new YList();
            pointCounts = new HashMap();
            for (int i0 = 0; i0 < 4; i0 ++ )
            {
                directionPoints[i0] = new YList();
                // -1 marks a side no free candidate has named yet; the first add on a side
                // replaces it, e.g. 2 + 3 connections give 5.
                directionCounts[i0] = - 1;
            }
        }

        /// <summary>
        /// Scales by 10 and floors, so offsets within the same tenth share a key. For example 1.23
        /// and 1.27 both give 12, and -0.05 gives -1.
        /// </summary>
        private static object ToPointKey(double x, double y)
        {
            return new YPoint(LangSupport.TruncateToInt(Math.Floor(x * 10)), LangSupport.TruncateToInt(Math.Floor(y * 10)));
        }

        public virtual YList AllPorts()
        {
            return allPorts;
        }

        /// <summary>
        /// Looks the point up with the same rounding as the constructor. It returns -1 when no
        /// fixed candidate sits there.
        /// </summary>
        public virtual int GetConnectionsAt(double x, double y)
        {
            object obj0 = ToPointKey(x, y);
            if (pointCounts.ContainsKey(obj0))
            {
                return Convert.ToInt32(pointCounts[obj0]);
            }
            return - 1;
        }

        /// <summary>
        /// Sums free-candidate connections over the sides in the direction mask. If any side in the
        /// mask is still unset, it returns int.MaxValue. For example, with north at 3 and south at
        /// -1, mask 1|2 gives int.MaxValue.
        /// </summary>
        public virtual int GetSideConnectionCount(int directions)
        {
            int i0 = 0;
            if ((directions & 1) != 0)
            {
                if (directionCounts[0] < 0)
                {
                    return int.MaxValue;
                }
                i0 += directionCounts[0];
            }
            if ((directions & 2) != 0)
            {
                if (directionCounts[1] < 0)
                {
                    return int.MaxValue;
                }
                i0 += directionCounts[1];
            }
            if ((directions & 4) != 0)
            {
                if (directionCounts[3] < 0)
                {
                    return int.MaxValue;
                }
                i0 += directionCounts[3];
            }
            if ((directions & 8) != 0)
            {
                if (directionCounts[2] < 0)
                {
                    return int.MaxValue;
                }
                i0 += directionCounts[2];
            }
            return i0;
        }

        /// <summary>
        /// Accepts exactly one direction bit. The returned cell is the handle that RemovePortPoint
        /// needs.
        /// </summary>
        public virtual ListCell AddPortPoint(YPoint point, int direction)
        {
            if (direction == 1)
            {
                return directionPoints[0].AddLast(point);
            }
            if (direction == 2)
            {
                return directionPoints[1].AddLast(point);
            }
            if (direction == 4)
            {
                return directionPoints[3].AddLast(point);
            }
            if (direction != 8)
            {
                // Combined masks such as 3 land here, because only single bits are mapped.
                throw new Exception("unknown direction");
            }
            return directionPoints[2].AddLast(point);
        }

        /// <summary>
        /// The cell must come from AddPortPoint with the same direction, so it is removed from the
        /// list it belongs to.
        /// </summary>
        public virtual void RemovePortPoint(ListCell cell, int direction)
        {
            if (direction == 1)
            {
                directionPoints[0].RemoveCell(cell);
            }
            else
            if (direction == 2)
            {
                directionPoints[1].RemoveCell(cell);
            }
            else
            if (direction == 4)
            {
                directionPoints[3].RemoveCell(cell);
            }
            else
            if (direction != 8)
            {
                throw new Exception("unknown direction");
            }
            else
            {
                directionPoints[2].RemoveCell(cell);
            }
        }

        /// <summary>
        /// Builds a new list each call, adding points in the order of slot 0, slot 1, slot 3 and
        /// then slot 2. Changing the result does not change the stored lists.
        /// </summary>
        public virtual YList GetPortPoints(int directions)
        {
            YList list0 = new YList();
            if ((directions & 1) != 0)
            {
                list0.AddAll(directionPoints[0]);
            }
            if ((directions & 2) != 0)
            {
                list0.AddAll(directionPoints[1]);
            }
            if ((directions & 4) != 0)
            {
                list0.AddAll(directionPoints[3]);
            }
            if ((directions & 8) != 0)
            {
                list0.AddAll(directionPoints[2]);
            }
            return list0;
        }
    }

    /// <summary>
    /// Orders edges at sourceNode by a coordinate of their opposite end. If that node has a
    /// RoutingPatch in owner.nodeSegments, the patch midpoint is used; for example, start 10 and
    /// end 30 give 20. Otherwise it uses a center coordinate of owner.sourceNode or
    /// owner.targetNode.
    /// </summary>
    private sealed class CostComparer : IComparer<object>
    {
        public CostComparer(OrthogonalEdgeRouter router, Node node0, Node node1, RoutingPatch segment3)
        {
            owner = router;
            sourceNode = node0;
            targetNode = node1;
            segment = segment3;
        }

        public int Compare(Object edge1, Object edge2)
        {
            Node opposite0 = ((Edge) edge1).Opposite(sourceNode);
            Node opposite1 = ((Edge) edge2).Opposite(sourceNode);
            RoutingPatch impl0 = (RoutingPatch) owner.nodeSegments.Get(opposite0);
            RoutingPatch impl1 = (RoutingPatch) owner.nodeSegments.Get(opposite1);
            double double1;
            if (impl0 == null)
            {
                // An opposite node equal to this comparer's targetNode maps to the owner's
                // sourceNode; any other node maps to the owner's targetNode.
                Node node = (object) opposite0 == (object) targetNode?owner.sourceNode:owner.targetNode;
                // A vertical segment compares by center Y, any other segment by center X.
                double1 = segment.IsVertical()?owner.layoutGraph.GetCenterY(node):owner.layoutGraph.GetCenterX(node);
            }
            else
            {
                double1 = 0.5 * (impl0.GetStartCoordinate() + impl0.GetEndCoordinate());
            }
            double double0;
            if (impl1 == null)
            {
                Node node0 = (object) opposite1 == (object) targetNode?owner.sourceNode:owner.targetNode;
                double0 = segment.IsVertical()?owner.layoutGraph.GetCenterY(node0):owner.layoutGraph.GetCenterX(node0);
            }
            else
            {
                double0 = 0.5 * (impl1.GetStartCoordinate() + impl1.GetEndCoordinate());
            }
            if (double1 > double0)
            {
                return 1;
            }
            if (double1 < double0)
            {
                return - 1;
            }
            return 0;
        }

        // Instance fields
        private readonly Node sourceNode;

        private readonly Node targetNode;

        private readonly RoutingPatch segment;

        private readonly OrthogonalEdgeRouter owner;
    }

    private sealed class SpanStartComparer : IComparer<object>
    {
        public int Compare(object edge1, object edge2)
        {
            // Sorts spans by the Y of their start point, lowest first.
            return Comparers.Compare(((OrthogonalEdgeRouter.EdgeSpan) edge1).start.Y, ((OrthogonalEdgeRouter.EdgeSpan) edge2).start.Y);
        }
    }

    private sealed class CrossingCountComparer : IComparer<object>
    {
        public CrossingCountComparer(int[] counts)
        {
            indexByEdge = counts;
        }

        public int Compare(object edge1, object edge2)
        {
            Edge edge0 = (Edge) edge1;
            Edge edge3 = (Edge) edge2;
            // The arguments are swapped, so the order is descending. An edge with count 5 sorts
            // before one with count 2. The array is indexed by Edge.Index, so it must cover every
            // compared edge.
            return Comparers.CompareInts(indexByEdge[edge3.Index], indexByEdge[edge0.Index]);
        }

        // Instance fields
        private readonly int[] indexByEdge;
    }

    /// <summary>
    /// Pairs an edge with a start and end point. SpanStartComparer sorts these spans by start.Y.
    /// </summary>
    internal class EdgeSpan
    {
        internal YPoint start;

        internal YPoint end;

        internal Edge edge;

        internal EdgeSpan(YPoint spanStart, YPoint spanEnd, Edge spanEdge)
        {
            start = spanStart;
            end = spanEnd;
            edge = spanEdge;
        }
    }
}
