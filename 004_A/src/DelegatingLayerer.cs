/*
 * Runs the held assigner once per AssignLayers call and turns its output into the graph's
 * layering: a temporary node map of layer indices, a returned layer count and a list of edges to
 * reverse.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Layout;
using zaldaNia.Layout.Hierarchic;

/// <summary>
/// Adapts an INodeLayerAssigner to ILayerer: builds the layers it reports and reverses the edges it
/// reports.
/// </summary>
internal class DelegatingLayerer : ILayerer
{
    public DelegatingLayerer(INodeLayerAssigner assigner)
    {
        if (assigner == null)
        {
            throw new ArgumentException();
        }

        layerAssigner = assigner;
    }

    public virtual void AssignLayers(LayoutGraph graph, ILayers layers, ILayoutDataProvider dataProvider)
    {
        EdgeList edgeList = new EdgeList();
        INodeMap nodeMap = graph.CreateNodeMap();
        int num = layerAssigner.AssignNodeLayer(graph, nodeMap, edgeList);
        for (int i = 0; i < num; i++)
        {
            // All layers exist before any node is added, so every index the assigner stores must
            // lie in 0 to num - 1.
            layers.Insert(LayerType.Normal, i);
        }

        INodeCursor nodeCursor = graph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            Node node = nodeCursor.Node;
            int layerIndex = nodeMap.GetInt(node);
            // Nodes join their layer in node-cursor order.
            layers.GetLayer(layerIndex).Add(node);
            nodeCursor.Next();
        }

        // Edges are reversed only after layering, so the assigner sees the original directions.
        for (ListCell listCell = edgeList.FirstCell; listCell != null; listCell = listCell.Succ())
        {
            graph.ReverseEdge((Edge)listCell.Info);
        }

        graph.DisposeNodeMap(nodeMap);
    }

    public virtual INodeLayerAssigner LayerAssigner
    {
        get
        {
            return layerAssigner;
        }
        set
        {
            if (value == null)
            {
                throw new ArgumentException();
            }

            layerAssigner = value;
        }
    }

    private INodeLayerAssigner layerAssigner;
}
