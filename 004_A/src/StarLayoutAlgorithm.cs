/*
 * Places a star graph: one hub at the origin and its leaves on rings around it. The hub is the
 * single node with degree above one, or, when there is none, a leaf taken from the sorted list.
 * Leaves are sorted by descending diagonal and fed ring by ring to a SingleCycleLayout, with all
 * other nodes hidden. Each ring's radius and capacity come from the previous ring's radius, the
 * node distance and the leaf diagonals. Edge paths are reset at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Circular;

internal class StarLayoutAlgorithm : ILayoutAlgorithm
{
    private double minimumNodeDistance = 5.0;

    private double minimumRadius = 5.0;

    [System.Runtime.CompilerServices.SpecialName]
    public virtual double GetMinimumNodeDistance()
    {
        return minimumNodeDistance;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetMinimumNodeDistance(double value)
    {
        minimumNodeDistance = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual double GetMinimumRadius()
    {
        return minimumRadius;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetMinimumRadius(double value)
    {
        minimumRadius = value;
    }

    private static double GetDiagonal(LayoutGraph graph, Node node)
    {
        YDimension size = graph.GetSize(node);
        double width = size.Width;
        double height = size.Height;
        return Math.Sqrt(width * width + height * height);
    }

    public virtual void ApplyLayout(LayoutGraph graph)
    {
        Node center = null;
        NodeList leaves = new NodeList();
        INodeCursor nodeCursor = graph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            Node node = nodeCursor.Node;
            // Nodes of degree 0 or 1 count as leaves. A second node of degree above one ends the
            // layout with an exception.
            if (node.Degree > 1)
            {
                if (center != null)
                {
                    throw new InvalidOperationException("Not a star structure");
                }
                center = node;
            }
            else
            {
                leaves.Add(node);
            }
            nodeCursor.Next();
        }
        // The sort puts larger diagonals first and breaks ties by ascending node index.
        leaves.Sort(new DegreeSizeComparer(graph));
        if (center == null)
        {
            center = leaves.PopNode();
        }
        graph.SetCenter(center, 0.0, 0.0);
        if (leaves.IsEmpty())
        {
            return;
        }
        // The node distance is never below 5, whatever value was set.
        double nodeDistance = Math.Max(5.0, minimumNodeDistance);
        SingleCycleLayout singleCycleLayout = new SingleCycleLayout();
        singleCycleLayout.ComponentLayoutEnabled = false;
        singleCycleLayout.AutomaticRadius = true;
        // The distance is truncated to an int, so 7.9 becomes 7.
        singleCycleLayout.MinimumNodeDistance = LangSupport.TruncateToInt(nodeDistance);
        LayoutGraphHider layoutGraphHider = new LayoutGraphHider(graph);
        double centerDiagonal = GetDiagonal(graph, center);
        // At least one leaf remains here, so there is a first leaf.
        double leafDiagonal = GetDiagonal(graph, leaves.FirstNode());
        double halfSum = (centerDiagonal + leafDiagonal) * 0.5;
        // This equals halfSum plus the larger of the node distance and the minimum radius. With a
        // hub diagonal of 50, a leaf diagonal of 30, a distance of 10 and a minimum radius of 5,
        // halfSum is 40 and the radius is 50.
        double radius = Math.Max(halfSum + nodeDistance, halfSum + minimumRadius);
        // Estimates how many leaves fit around the circle. Continuing the example, floor(2π·50 /
        // 40) = floor(7.85) = 7. Only this first ring is raised to at least 5.
        int ringCapacity = Math.Max(5, LangSupport.TruncateToInt(Math.Floor(2.0 * Math.PI * radius / (leafDiagonal + nodeDistance))));
        // The hub stays hidden as well, so each cycle layout sees only the current ring.
        layoutGraphHider.HideAll();
        while (!leaves.IsEmpty())
        {
            NodeList ring = TakeNextRing(leaves, ringCapacity);
            layoutGraphHider.UnhideNodes(ring, true);
            singleCycleLayout.MinimumRadius = radius;
            singleCycleLayout.ApplyLayout(graph);
            layoutGraphHider.Hide(ring);
            if (!leaves.IsEmpty())
            {
                double nextDiagonal = GetDiagonal(graph, leaves.FirstNode());
                // The next ring starts beyond the radius the cycle layout actually used. It adds
                // the node distance and half the sum of the current and next leaf diagonals.
                radius = singleCycleLayout.LastAppliedRadius + nodeDistance + (nextDiagonal + leafDiagonal) * 0.5;
                ringCapacity = LangSupport.TruncateToInt(Math.Floor(2.0 * Math.PI * radius / (nextDiagonal + nodeDistance)));
                leafDiagonal = nextDiagonal;
            }
        }
        layoutGraphHider.UnhideAll();
        // Edge paths are reset after the leaves have been placed.
        LayoutGraphUtilities.ResetPaths(graph, true);
    }

    private NodeList TakeNextRing(NodeList leaves, int capacity)
    {
        NodeList ring = new NodeList();
        int count = Math.Min(capacity, leaves.Count);
        int remaining = leaves.Count - count;
        // Fewer than five leftover leaves are merged into this ring. For example, 12 leaves with a
        // capacity of 9 leave 3, so all 12 are taken now.
        if (remaining < 5)
        {
            count += remaining;
        }
        for (int i = 0; i < count; i++)
        {
            ring.Add(leaves.PopNode());
        }
        return ring;
    }

    public virtual bool CanLayout(LayoutGraph graph)
    {
        return true;
    }

    private class DegreeSizeComparer : IComparer<object>
    {
        private readonly LayoutGraph graph;

        public DegreeSizeComparer(LayoutGraph layoutGraph)
        {
            graph = layoutGraph;
        }

        public virtual int Compare(object edge1, object edge2)
        {
            Node node = (Node)edge1;
            Node node2 = (Node)edge2;
            YDimension size = graph.GetSize(node);
            YDimension size2 = graph.GetSize(node2);
            // Squared diagonals are compared, which gives the same order as the diagonals
            // themselves without the square root.
            double difference = size.Height * size.Height + size.Width * size.Width - (size2.Height * size2.Height + size2.Width * size2.Width);
            if (difference > 0.0)
            {
                return -1;
            }
            if (difference < 0.0)
            {
                return 1;
            }
            return Comparers.CompareInts(node.Index, node2.Index);
        }
    }
}
