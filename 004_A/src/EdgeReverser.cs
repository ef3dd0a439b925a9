/*
 * Makes each edge of a layered graph run from a lower layer to a higher one, then undoes it.
 * NormalizeEdges flips edges whose source layer exceeds their target layer and records them in a
 * shared list; RestoreEdgeDirections flips exactly those back and empties the list, so calls
 * should come in that order.
 */
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Hierarchic;
internal sealed class EdgeReverser : IEdgeReverser {
    private readonly EdgeList reversedEdges;
    public void NormalizeEdges(LayoutGraph graph, ILayoutDataProvider layoutDataProvider) {
        IEdgeCursor edgeCursor = graph.GetEdgeCursor();
        while (edgeCursor.Ok) {
            Edge edge = edgeCursor.Edge;
            int num = layoutDataProvider.GetNodeData(edge.Source).Layer;
            int num2 = layoutDataProvider.GetNodeData(edge.Target).Layer;
            // Edges within one layer stay as they are; for example, source layer 3 and target
            // layer 1 gets reversed.
            if (num > num2) {
                Reverse(graph, layoutDataProvider, edge);
                reversedEdges.Add(edge);
            }
            edgeCursor.Next();
        }
    }
    public void Reverse(LayoutGraph graph, ILayoutDataProvider layoutDataProvider, Edge edge) {
        IEdgeLayout edgeLayout = graph.GetEdgeLayout(edge);
        YPoint sourcePoint = edgeLayout.SourcePoint;
        YPoint targetPoint = edgeLayout.TargetPoint;
        edgeLayout.SourcePoint = targetPoint;
        edgeLayout.TargetPoint = sourcePoint;
        if (edgeLayout.PointCount() > 0) {
            int i = 0;
            // Swaps bends from both ends inward: with 5 points it swaps pairs (0,4) and (1,3) and
            // leaves 2.
            for (int num = edgeLayout.PointCount() - 1; i < num; i++, num--) {
                YPoint point = edgeLayout.GetPoint(i);
                YPoint point2 = edgeLayout.GetPoint(num);
                edgeLayout.SetPoint(i, point2.X, point2.Y);
                edgeLayout.SetPoint(num, point.X, point.Y);
            }
        }
        graph.ReverseEdge(edge);
        IMutableEdgeData obj = (IMutableEdgeData)layoutDataProvider.GetEdgeData(edge);
        // Toggling rather than setting true lets a second Reverse restore the flag.
        obj.SetReversed(!obj.Reversed);
    }
    public void RestoreEdgeDirections(LayoutGraph graph, ILayoutDataProvider layoutDataProvider) {
        IEdgeCursor edgeCursor = reversedEdges.Edges();
        while (edgeCursor.Ok) {
            Edge edge = edgeCursor.Edge;
            Reverse(graph, layoutDataProvider, edge);
            edgeCursor.Next();
        }
        // Without clearing, a later restore would flip these edges again.
        reversedEdges.Clear();
    }
    public EdgeReverser() {
        reversedEdges = new EdgeList();
    }
}
