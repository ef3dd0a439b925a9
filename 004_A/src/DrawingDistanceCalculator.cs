/*
 * Precomputes, for each node in a layer, a minimum gap to its successor in that layer, for use by
 * a hierarchic layout. Initialize must run before GetMinDistance: it allocates a map indexed by
 * node index and fills it, GetMinDistance reads the predecessor's entry, and Dispose drops the
 * map. Gaps are set only between adjacent bend or proxy nodes whose edges lead back to one shared
 * real source, or on to one shared real target, and then copy the horizontal spread of those
 * edges' port offsets.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Hierarchic;

internal class DrawingDistanceCalculator : IDrawingDistanceCalculator
{
    public DrawingDistanceCalculator()
    {
    }

    public virtual void Initialize(LayoutGraph graph, ILayers layers, ILayoutDataProvider dataProvider)
    {
        // The map is rebuilt by each Initialize call, so changed layers need a new call.
        distanceMap = Maps.CreateIndexNodeMap(new double[graph.N]);
        ComputeDistances(graph, layers, dataProvider, distanceMap);
    }

    public virtual void Dispose(LayoutGraph graph, ILayers layers, ILayoutDataProvider dataProvider)
    {
        distanceMap = null;
    }

    private void ComputeDistances(LayoutGraph graph, ILayers layers, ILayoutDataProvider dataProvider, INodeMap distances)
    {
        // Both arrays start as identity maps from edge index to edge. The first pass rewrites
        // chain segments: in array each points to the first segment leaving the chain's real
        // source, in array2 to the last segment entering its real target.
        Edge[] array = new Edge[graph.E];
        Edge[] array2 = new Edge[graph.E];
        IEdgeCursor edgeCursor = graph.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
            array[edgeCursor.Edge.Index] = edgeCursor.Edge;
            array2[edgeCursor.Edge.Index] = edgeCursor.Edge;
            edgeCursor.Next();
        }

        for (int i = 0; i < layers.Size(); i++)
        {
            for (ListCell listCell = layers.GetLayer(i).List.FirstCell; listCell != null; listCell = listCell.Succ())
            {
                Node node = (Node)listCell.Info;
                // Every layered node, bends included, starts at -1, which GetMinDistance returns
                // wherever no gap is set below.
                distances.SetDouble(node, -1.0);
                if (dataProvider.GetNodeData(node).Type == NodeDataType.Bend)
                {
                    continue;
                }

                for (Edge edge = node.FirstInEdge; edge != null; edge = edge.NextInEdge)
                {
                    Edge edge2 = edge;
                    // Follows each bend's first in-edge upstream until a non-bend source is
                    // reached.
                    for (Node source = edge2.Source;
                         dataProvider.GetNodeData(source).Type == NodeDataType.Bend;
                         source = edge2.Source)
                    {
                        edge2 = source.FirstInEdge;
                        array2[edge2.Index] = edge;
                    }
                }

                for (Edge edge3 = node.FirstOutEdge; edge3 != null; edge3 = edge3.NextOutEdge)
                {
                    Edge edge4 = edge3;
                    // Same walk downstream along each bend's first out-edge.
                    for (Node target = edge4.Target;
                         dataProvider.GetNodeData(target).Type == NodeDataType.Bend;
                         target = edge4.Target)
                    {
                        edge4 = target.FirstOutEdge;
                        array[edge4.Index] = edge3;
                    }
                }
            }
        }

        // Second pass: node2 is the predecessor, node3 its successor, and any gap is stored on
        // node2.
        for (int j = 0; j < layers.Size(); j++)
        {
            ListCell listCell2 = layers.GetLayer(j).List.FirstCell;
            if (listCell2 == null)
            {
                continue;
            }

            Node node2 = (Node)listCell2.Info;
            INodeData nodeData = dataProvider.GetNodeData(node2);
            listCell2 = listCell2.Succ();
            while (listCell2 != null)
            {
                Node node3 = (Node)listCell2.Info;
                INodeData nodeData2 = dataProvider.GetNodeData(node3);
                if (IsDistanceRelevant(nodeData2, nodeData))
                {
                    double num = GetNodeThickness(node2, nodeData, dataProvider) +
                                GetNodeThickness(node3, nodeData2, dataProvider);
                    bool flag = false;
                    // Example: both in-edges trace back to one source whose ports sit at relative
                    // X 10 and -5, with thicknesses 2 and 3, so the gap is 15 + 5 = 20; equal port
                    // X values give 0 without thickness added.
                    if (node3.InDegree == 1 && node2.InDegree == 1)
                    {
                        Edge edge5 = node2.FirstInEdge;
                        Edge edge6 = node3.FirstInEdge;
                        // Mapped through array, each in-edge becomes its chain's first segment, so
                        // Source is the real node rather than a bend.
                        edge5 = array[edge5.Index];
                        edge6 = array[edge6.Index];
                        if (edge5.Source == edge6.Source)
                        {
                            double num2 = Math.Abs(graph.GetSourcePointRel(edge5).X -
                                          graph.GetSourcePointRel(edge6).X);
                            if (num2 > 0.0)
                            {
                                num2 += num;
                            }

                            distances.SetDouble(node2, num2);
                            flag = true;
                        }
                    }

                    if (node3.OutDegree == 1 && node2.OutDegree == 1)
                    {
                        Edge edge7 = node2.FirstOutEdge;
                        Edge edge8 = node3.FirstOutEdge;
                        // Mapped through array2, each out-edge becomes its chain's last segment,
                        // whose Target is the real node.
                        edge7 = array2[edge7.Index];
                        edge8 = array2[edge8.Index];
                        if (edge7.Target == edge8.Target)
                        {
                            double num3 = Math.Abs(graph.GetTargetPointRel(edge7).X -
                                          graph.GetTargetPointRel(edge8).X);
                            if (num3 > 0.0)
                            {
                                num3 += num;
                            }

                            if (flag)
                            {
                                double existingDistance = distances.GetDouble(node2);
                                // The larger of the source-side and target-side gaps is kept.
                                if (num3 > existingDistance)
                                {
                                    distances.SetDouble(node2, num3);
                                }
                            }
                            else
                            {
                                distances.SetDouble(node2, num3);
                            }
                        }
                    }
                }

                node2 = node3;
                nodeData = nodeData2;
                listCell2 = listCell2.Succ();
            }
        }
    }

    /// <summary>
    /// True only when both types are among the five bend and proxy kinds; the outer switch has no
    /// default, so any other first type falls through to false.
    /// </summary>
    private bool IsDistanceRelevant(INodeData first, INodeData second)
    {
        sbyte type = (sbyte)first.Type;
        switch (type)
        {
            case (sbyte) NodeDataType.SideProxy:
            case (sbyte) NodeDataType.SameLayerSideProxy:
            case (sbyte) NodeDataType.Bend:
            case (sbyte) NodeDataType.SourceBackLoopProxy:
            case (sbyte) NodeDataType.TargetBackLoopProxy:
                type = (sbyte)second.Type;
                switch (type)
                {
                    case (sbyte) NodeDataType.SideProxy:
                    case (sbyte) NodeDataType.SameLayerSideProxy:
                    case (sbyte) NodeDataType.Bend:
                    case (sbyte) NodeDataType.SourceBackLoopProxy:
                    case (sbyte) NodeDataType.TargetBackLoopProxy:
                        return true;
                    default:
                        return false;
                }
        }

        return false;
    }

    public virtual double GetMinDistance(LayoutGraph graph, ILayer layer, ILayoutDataProvider dataProvider,
        Node pred, Node succ)
    {
        // With both neighbours present the predecessor's stored gap is returned, -1 if none was
        // computed; a missing neighbour at a layer end yields 0.
        if (pred != null && succ != null)
        {
            return distanceMap.GetDouble(pred);
        }

        return 0.0;
    }

    private static double GetNodeThickness(Node node, INodeData nodeData, ILayoutDataProvider dataProvider)
    {
        return HierarchicLayoutCore.GetNodeThickness(node, nodeData, dataProvider);
    }

    internal double DrawingDistance;

    private INodeMap distanceMap;
}
