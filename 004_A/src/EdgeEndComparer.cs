/*
 * Orders the edges at one pivot node by how their paths leave it, for sorting edge ends. For each
 * edge it reads the path end at the pivot, the next point and, if there is one, the point after
 * that. From these it classes the edge as straight or as turning toward the smaller or the larger
 * coordinate. The graph and pivot from the constructor are read on every comparison.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;

internal class EdgeEndComparer : IComparer<object>
{
    private const double Epsilon = 1E-07;
    internal LayoutGraph Graph;
    internal Node PivotNode;

    public EdgeEndComparer(LayoutGraph graph, Node pivotNode)
    {
        Graph = graph;
        PivotNode = pivotNode;
    }

    /// <summary>
    /// Edges turning toward the smaller coordinate sort first, straight ones next, and those
    /// turning toward the larger coordinate last. Ties between two turning edges go by how far the
    /// first bend lies from the pivot center.
    /// </summary>
    public int Compare(object edge1, object edge2)
    {
        var edge = (Edge) edge1;
        var secondEdge = (Edge) edge2;
        var flag = PivotNode == edge.Source;
        var flag2 = PivotNode == secondEdge.Source;
        var yList = Graph.GetPathList(edge);
        var count = yList.Count;
        var flag3 = count == 2;
        // The walk starts at the pivot end: forward from the first point when the pivot is the
        // source, otherwise backward from the last. It needs at least two points, and a third
        // whenever the count is above two.
        var index = flag ? 0 : count - 1;
        var ypoint = (YPoint) yList.ElementAt(index);
        index += flag ? 1 : -1;
        var ypoint2 = (YPoint) yList.ElementAt(index);
        var flag4 = IsVertical(ypoint, ypoint2);
        var flag5 = false;
        if (!flag3)
        {
            index += flag ? 1 : -1;
            var ypoint3 = (YPoint) yList.ElementAt(index);
            flag5 = BendsTowardLowerSide(ypoint, ypoint2, ypoint3);
        }
        var yList2 = Graph.GetPathList(secondEdge);
        var count2 = yList2.Count;
        var flag6 = count2 == 2;
        index = flag2 ? 0 : count2 - 1;
        var ypoint4 = (YPoint) yList2.ElementAt(index);
        index += flag2 ? 1 : -1;
        var ypoint5 = (YPoint) yList2.ElementAt(index);
        var flag7 = IsVertical(ypoint4, ypoint5);
        var flag8 = false;
        if (!flag6)
        {
            index += flag2 ? 1 : -1;
            var ypoint6 = (YPoint) yList2.ElementAt(index);
            flag8 = BendsTowardLowerSide(ypoint4, ypoint5, ypoint6);
        }
        // When neither edge has a bend, edges of different direction compare equal. Otherwise
        // vertical ones are ordered by the X of their pivot end, and horizontal ones by its Y.
        if (flag3 && flag6)
        {
            if (flag4 != flag7)
            {
                return 0;
            }
            var num = flag4 ? ypoint.XValue : ypoint.YValue;
            var num2 = flag7 ? ypoint4.XValue : ypoint4.YValue;
            if (num < num2)
            {
                return -1;
            }
            if (num > num2)
            {
                return 1;
            }
            return 0;
        }
        if (flag3)
        {
            if (!flag8)
            {
                return -1;
            }
            return 1;
        }
        if (flag6)
        {
            if (!flag5)
            {
                return 1;
            }
            return -1;
        }
        if (flag5 && !flag8)
        {
            return -1;
        }
        if (!flag5 && flag8)
        {
            return 1;
        }
        var num3 = GetDistanceToPivotCenter(ypoint2, flag4);
        var num4 = GetDistanceToPivotCenter(ypoint5, flag7);
        // When both turn toward the smaller side, the nearer bend comes first: a bend 4 from the
        // center sorts before one at 9. When both turn toward the larger side, the farther bend
        // comes first.
        if (flag5)
        {
            if (num3 < num4)
            {
                return -1;
            }
            if (num3 > num4)
            {
                return 1;
            }
            return 0;
        }
        if (num4 < num3)
        {
            return -1;
        }
        if (num4 > num3)
        {
            return 1;
        }
        return 0;
    }

    private double GetDistanceToPivotCenter(YPoint point, bool vertical)
    {
        if (vertical)
        {
            return Math.Abs(point.YValue - Graph.GetCenterY(PivotNode));
        }
        return Math.Abs(point.XValue - Graph.GetCenterX(PivotNode));
    }

    /// <summary>
    /// The turn is toward the smaller side when the third point's X (vertical first segment) or Y
    /// (horizontal) is at most the second's. For example, (0,0),(0,10),(-5,10) gives true.
    /// </summary>
    private bool BendsTowardLowerSide(YPoint first, YPoint second, YPoint third)
    {
        if (Math.Abs(first.XValue - second.XValue) < Math.Abs(first.YValue - second.YValue))
        {
            return third.XValue <= second.XValue;
        }
        return third.YValue <= second.YValue;
    }

    private bool IsVertical(YPoint first, YPoint second)
    {
        return Math.Abs(first.XValue - second.XValue) < Math.Abs(first.YValue - second.YValue);
    }
}
