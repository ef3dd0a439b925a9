/*
 * Lays out grouped graphs by turning each node's parent link into a temporary edge, so the core
 * layout sees group membership as ordinary edges. It first maps every node id to its node, then
 * adds an edge from each child to its resolved parent, runs the core layout, and removes exactly
 * those added edges. Ungrouped graphs go straight to the core layout. With no core layout set,
 * nothing happens in either case.
 */
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;

internal class GroupingAwareLayoutStage : LayoutStageBase
{
    public GroupingAwareLayoutStage() : base(null)
    {
    }

    public override void ApplyLayout(LayoutGraph graph)
    {
        // Only the grouped branch reads the node-id and parent-id providers.
        if (GroupingSupport.IsGrouped(graph))
        {
            ILayoutAlgorithm coreLayout = CoreLayout;
            if (coreLayout != null)
            {
                IDataProvider dataProvider = graph.GetDataProvider(GroupingKeys.NodeIdDpKey);
                IDataProvider dataProvider2 = graph.GetDataProvider(GroupingKeys.ParentNodeIdDpKey);
                // Maps each node id to its node. If two nodes share an id, the later one in cursor
                // order overwrites the earlier entry.
                IDictionary<object, object> dictionary = new HashMap();
                ObjectArrayList tempEdges;
                INodeCursor nodeCursor = graph.GetNodeCursor();
                while (nodeCursor.Ok)
                {
                    dictionary[dataProvider.Get(nodeCursor.Node)] = nodeCursor.Node;
                    nodeCursor.Next();
                }
                // The temporary edges are stored so that they can be removed after the layout. At
                // most one edge is added per node, so N is enough capacity.
                tempEdges = new ObjectArrayList(graph.N);
                INodeCursor nodeCursor2 = graph.GetNodeCursor();
                while (nodeCursor2.Ok)
                {
                    Node node = nodeCursor2.Node;
                    object key = dataProvider2.Get(node);
                    // Top-level nodes have no parent id and get no edge.
                    if (key != null)
                    {
                        Node parent = (Node)dictionary[key];
                        if (parent != null)
                        {
                            // The edge runs from child to parent. A child whose parent id finds no
                            // node gets no edge.
                            tempEdges.Add(graph.CreateEdge(node, parent));
                        }
                    }
                    nodeCursor2.Next();
                }
                // The temporary edges must exist during this call, which is why they are removed
                // only after it returns.
                coreLayout.ApplyLayout(graph);
                for (int i = 0; i < tempEdges.Count; i++)
                {
                    graph.RemoveEdge((Edge)tempEdges[i]);
                }
            }
        }
        else
        {
            ILayoutAlgorithm coreLayout2 = CoreLayout;
            if (coreLayout2 != null)
            {
                coreLayout2.ApplyLayout(graph);
                return;
            }
        }
    }
}
