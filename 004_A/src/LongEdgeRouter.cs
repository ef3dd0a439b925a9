/*
 * Routes edges that span several layers through chains of bend nodes and later folds those chains
 * back into single edges. SplitLongEdges hands each long edge to CreateDummyChain, which puts one
 * bend node in every layer the edge skips and hides the original edge. After layout,
 * MergeBendChains unhides each original edge, gives it the points gathered along its chain and
 * deletes all bend nodes. GetDummySwimlane chooses the lane for the bend nodes from a
 * recursive-edge dummy end, a per-edge source-lane flag or the lane spans of the two end nodes.
 * MergeThroughNode separately joins the two edges at a node into one edge and removes the node.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Grid;
using zaldaNia.Layout.Hierarchic;

internal sealed class LongEdgeRouter
{
    /// <summary>
    /// Only edges whose target layer is at least two above the source layer are split, so an edge
    /// from layer 2 to layer 5 gets a chain while edges to the next layer or to a lower layer are
    /// left alone.
    /// </summary>
    public void SplitLongEdges(LayoutGraph graph, ILayers layers, ILayoutDataProvider dataProvider, IItemFactory itemFactory)
    {
        // The array is taken first because CreateDummyChain adds dummy edges and hides the
        // original while the loop runs.
        Edge[] edgeArray = graph.GetEdgeArray();
        foreach (Edge edge in edgeArray)
        {
            INodeData nodeData = dataProvider.GetNodeData(edge.Source);
            if (dataProvider.GetNodeData(edge.Target).Layer - nodeData.Layer > 1)
            {
                CreateDummyChain(graph, edge, layers, dataProvider, itemFactory, false);
            }
        }
    }

    /// <summary>
    /// Expects the bend chains built by CreateDummyChain, where every bend node has one incoming
    /// and one outgoing dummy edge and records the original edge as its associated edge.
    /// </summary>
    public void MergeBendChains(LayoutGraph graph, ILayoutDataProvider dataProvider)
    {
        INodeCursor nodeCursor = graph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            Node node = nodeCursor.Node;
            INodeData nodeData = dataProvider.GetNodeData(node);
            // The original edge is unhidden once its chain is handled, so this test makes the
            // other bend nodes of the same chain skip the work.
            if (nodeData.Type == NodeDataType.Bend && !graph.Contains(nodeData.AssociatedEdge))
            {
                // Walks backward until the predecessor is not a bend node, which leaves node as
                // the first bend node and its in-edge as the segment starting at the real source.
                Node node2 = node.FirstInEdge.Source;
                while (dataProvider.GetNodeData(node2).Type == NodeDataType.Bend)
                {
                    node = node2;
                    node2 = node.FirstInEdge.Source;
                }
                graph.Unhide(nodeData.AssociatedEdge);
                Edge edge = node.FirstInEdge;
                YList path = new YList();
                // Each segment adds its source point, its own bends and its target point, moving
                // forward until the segment that ends at a node that is not a bend node.
                while (dataProvider.GetNodeData(edge.Target).Type == NodeDataType.Bend)
                {
                    YPoint sourcePointAbs = graph.GetSourcePointAbs(edge);
                    path.Add(sourcePointAbs);
                    path.Splice(graph.GetPointList(edge));
                    YPoint targetPointAbs = graph.GetTargetPointAbs(edge);
                    // A target point equal to the source point is not added twice.
                    if (!targetPointAbs.Equals(sourcePointAbs))
                    {
                        path.Add(targetPointAbs);
                    }
                    edge = edge.Target.FirstOutEdge;
                }
                // The final segment, which ends at the real target, is added the same way, so a
                // chain from layer 2 to layer 5 gives three segments in order.
                YPoint sourcePointAbs2 = graph.GetSourcePointAbs(edge);
                path.Add(sourcePointAbs2);
                path.Splice(graph.GetPointList(edge));
                YPoint targetPointAbs2 = graph.GetTargetPointAbs(edge);
                if (!targetPointAbs2.Equals(sourcePointAbs2))
                {
                    path.Add(targetPointAbs2);
                }
                graph.SetPath(nodeData.AssociatedEdge, path);
            }
            nodeCursor.Next();
        }
        // A second pass removes every bend node, after all original edges already hold their
        // paths.
        INodeCursor nodeCursor2 = graph.GetNodeCursor();
        while (nodeCursor2.Ok)
        {
            if (dataProvider.GetNodeData(nodeCursor2.Node).Type == NodeDataType.Bend)
            {
                graph.RemoveNode(nodeCursor2.Node);
            }
            nodeCursor2.Next();
        }
    }

    /// <summary>
    /// Works on the first in-edge and first out-edge of the node; the in-edge survives, taking the
    /// node position, the out-edge bends and the out-edge target point, while the out-edge and the
    /// node are removed.
    /// </summary>
    public void MergeThroughNode(LayoutGraph graph, ILayers layers, Node node, ILayoutDataProvider dataProvider, IItemFactory itemFactory)
    {
        Edge firstInEdge = node.FirstInEdge;
        Edge firstOutEdge = node.FirstOutEdge;
        IEdgeLayout edgeLayout = graph.GetEdgeLayout(firstInEdge);
        IEdgeLayout edgeLayout2 = graph.GetEdgeLayout(firstOutEdge);
        YPoint targetPointAbs = graph.GetTargetPointAbs(firstInEdge);
        edgeLayout.AddPoint(targetPointAbs.X, targetPointAbs.Y);
        YPoint sourcePointAbs = graph.GetSourcePointAbs(firstOutEdge);
        // The out-edge source point is added only when it differs from the point just added for
        // the in-edge target.
        if (sourcePointAbs.X != targetPointAbs.X || sourcePointAbs.Y != targetPointAbs.Y)
        {
            edgeLayout.AddPoint(sourcePointAbs.X, sourcePointAbs.Y);
        }
        for (int i = 0; i < edgeLayout2.PointCount(); i++)
        {
            YPoint point = edgeLayout2.GetPoint(i);
            edgeLayout.AddPoint(point.X, point.Y);
        }
        edgeLayout.TargetPoint = edgeLayout2.TargetPoint;
        // The kept edge is moved to the far target before the node is removed, so removing the
        // node does not delete it.
        graph.ChangeEdge(firstInEdge, firstInEdge.Source, firstOutEdge.Target);
        graph.RemoveEdge(firstOutEdge);
        graph.RemoveNode(node);
    }

    /// <summary>
    /// Gives null when either end has no lane span, or when both ends lie within a single lane;
    /// otherwise it picks the lane of the end whose span starts at the higher index, so source span
    /// 2..3 and target span 1..1 give the source lane, and equal starts also pick the source.
    /// </summary>
    private static SwimlaneDescriptor GetSwimlaneFromSpans(Edge edge, ILayers layers, ILayoutDataProvider dataProvider)
    {
        INodeData nodeData = dataProvider.GetNodeData(edge.Source);
        INodeData nodeData2 = dataProvider.GetNodeData(edge.Target);
        SwimlaneDescriptor.MinMaxSwimlaneIndex sourceSpan = GetMinMaxIndex(nodeData, layers);
        SwimlaneDescriptor.MinMaxSwimlaneIndex targetSpan = GetMinMaxIndex(nodeData2, layers);
        if (sourceSpan != null && targetSpan != null)
        {
            if (!SpansMultipleLanes(sourceSpan) && !SpansMultipleLanes(targetSpan))
            {
                return null;
            }
            if (sourceSpan.GetMinIndex() >= targetSpan.GetMinIndex())
            {
                return nodeData.SwimLaneDescriptor;
            }
            return nodeData2.SwimLaneDescriptor;
        }
        return null;
    }

    private static bool SpansMultipleLanes(SwimlaneDescriptor.MinMaxSwimlaneIndex span)
    {
        return span.GetMaxIndex() > span.GetMinIndex();
    }

    /// <summary>
    /// Gives null when the node has no data or no swimlane descriptor, or when the node layer has
    /// no row descriptor.
    /// </summary>
    private static SwimlaneDescriptor.MinMaxSwimlaneIndex GetMinMaxIndex(INodeData nodeData, ILayers layers)
    {
        if (nodeData != null && nodeData.SwimLaneDescriptor != null)
        {
            RowDescriptor rowDescriptor = layers.GetLayer(nodeData.Layer).Row;
            if (rowDescriptor == null)
            {
                return null;
            }
            return nodeData.SwimLaneDescriptor.GetMinMaxSwimlaneIndex(rowDescriptor);
        }
        return null;
    }

    /// <summary>
    /// For an edge from layer 2 to layer 5 this creates bend nodes in layers 3 and 4 and dummy
    /// edges 2 to 3, 3 to 4 and 4 to 5. It returns null when the edge spans at most one layer, and
    /// also returns null when collectEdges is false.
    /// </summary>
    public EdgeList CreateDummyChain(LayoutGraph graph, Edge edge, ILayers layers, ILayoutDataProvider dataProvider, IItemFactory itemFactory, bool collectEdges)
    {
        INodeData nodeData = dataProvider.GetNodeData(edge.Source);
        INodeData nodeData2 = dataProvider.GetNodeData(edge.Target);
        if (nodeData.Layer + 1 >= nodeData2.Layer)
        {
            return null;
        }
        EdgeList edgeList = null;
        if (collectEdges)
        {
            edgeList = new EdgeList();
        }
        Node node = edge.Source;
        SwimlaneDescriptor swimlaneDescriptor = GetDummySwimlane(edge, graph, dataProvider, layers);
        for (int i = nodeData.Layer + 1; i < nodeData2.Layer; i++)
        {
            Node node2 = itemFactory.CreateBendNode(layers.GetLayer(i), edge, swimlaneDescriptor);
            // The flag is true only for the segment leaving the real source; the final segment
            // below passes true in the last argument instead.
            Edge dummyEdge = itemFactory.CreateDummyEdge(node, node2, edge, node == edge.Source, false);
            if (edgeList != null)
            {
                edgeList.AddLast(dummyEdge);
            }
            node = node2;
        }
        Edge edge2 = itemFactory.CreateDummyEdge(node, edge.Target, edge, false, true);
        if (edgeList != null)
        {
            edgeList.AddLast(edge2);
        }
        // The original edge is hidden rather than removed, which lets MergeBendChains unhide it
        // and give it the chain path.
        if (graph.Contains(edge))
        {
            graph.Hide(edge);
        }
        return edgeList;
    }

    /// <summary>
    /// A lane from a recursive-edge dummy end is tried first. When the source-lane flag provider
    /// exists it decides alone, and only without it are the lane spans of the two ends compared.
    /// </summary>
    internal static SwimlaneDescriptor GetDummySwimlane(Edge edge, LayoutGraph graph, ILayoutDataProvider dataProvider, ILayers layers)
    {
        if (edge == null)
        {
            return null;
        }
        IDataProvider sourceLaneProvider = graph.GetDataProvider("com.zaldania.jalsatro.bpmn.layout.BpmnLayouter.ASSIGN_DUMMIES_TO_SOURCE_LANE");
        RecursiveEdgeStage recursiveEdgeStage = RecursiveEdgeStage.GetRecursiveEdgeStage(graph);
        Edge associatedEdge = dataProvider.GetEdgeData(edge).AssociatedEdge;
        if (recursiveEdgeStage != null && recursiveEdgeStage.IsRecursiveDummyEdge(associatedEdge))
        {
            SwimlaneDescriptor swimlaneDescriptor = GetRecursiveDummySwimlane(edge, dataProvider);
            if (swimlaneDescriptor != null)
            {
                return swimlaneDescriptor;
            }
        }
        if (sourceLaneProvider != null)
        {
            IEdgeData edgeData = dataProvider.GetEdgeData(edge);
            INodeData nodeData = dataProvider.GetNodeData(edge.Source);
            INodeData nodeData2 = dataProvider.GetNodeData(edge.Target);
            // A true flag selects the source lane and a false flag the target lane; when the edge
            // data marks the edge reversed the choice flips to the other end.
            if (sourceLaneProvider.GetBool(edge))
            {
                if (!edgeData.Reversed)
                {
                    return nodeData.SwimLaneDescriptor;
                }
                return nodeData2.SwimLaneDescriptor;
            }
            if (!edgeData.Reversed)
            {
                return nodeData2.SwimLaneDescriptor;
            }
            return nodeData.SwimLaneDescriptor;
        }
        return GetSwimlaneFromSpans(edge, layers, dataProvider);
    }

    /// <summary>
    /// Prefers the source when it is a recursive-edge dummy; if that lane is null it returns null
    /// without trying the target.
    /// </summary>
    private static SwimlaneDescriptor GetRecursiveDummySwimlane(Edge edge, ILayoutDataProvider dataProvider)
    {
        Node source = edge.Source;
        Node target = edge.Target;
        INodeData nodeData = dataProvider.GetNodeData(source);
        INodeData nodeData2 = dataProvider.GetNodeData(target);
        if (nodeData.Type == NodeDataType.RecursiveEdgeDummy || nodeData2.Type == NodeDataType.RecursiveEdgeDummy)
        {
            SwimlaneDescriptor swimlaneDescriptor;
            if (nodeData.Type == NodeDataType.RecursiveEdgeDummy)
            {
                swimlaneDescriptor = nodeData.SwimLaneDescriptor;
            }
            else
            {
                swimlaneDescriptor = nodeData2.SwimLaneDescriptor;
            }
            if (swimlaneDescriptor != null)
            {
                return swimlaneDescriptor;
            }
        }
        return null;
    }
}
