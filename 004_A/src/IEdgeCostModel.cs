using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using EdgeLayoutDescriptor = zaldaNia.Layout.SeriesParallel.EdgeLayoutDescriptor;

/// <summary>
/// Routes the edges that leave a part of a series-parallel drawing on one side (above or below
/// the part): it names the candidate edge ends, the points each edge runs between, the height of
/// the horizontal segment and the bends of the route.
/// </summary>
internal interface IEdgeCostModel
{
    /// <summary>The edge end points (EdgeGroupBounds.EdgeEndPoint) this router handles.</summary>
    IList<object> GetCandidates();

    /// <summary>The end of the edge at the far side, where its route bends toward the part.</summary>
    YPoint BendPoint(LayoutGraph graph, EdgeGroupBounds.EdgeEndPoint endPoint);

    /// <summary>The end of the edge at the part.</summary>
    YPoint ReferencePoint(LayoutGraph graph, EdgeGroupBounds.EdgeEndPoint endPoint);

    /// <summary>The y of the horizontal segment of the edge between the two points.</summary>
    double EdgeCost(YPoint source, YPoint target, Edge edge);

    /// <summary>The node at whose side the route forks.</summary>
    Node GetTargetNode(Edge edge);

    /// <summary>Whether a fork route between the two x coordinates fits.</summary>
    bool CanRoute(double x1, double x2, EdgeLayoutDescriptor descriptor);

    IList<object> BuildBends(double x1, double x2, double y, EdgeLayoutDescriptor descriptor);

    IList<object> SampleBends(double x1, double x2, double y);

    IList<object> RouteEdge(Edge edge, double x1, double x2);
}
