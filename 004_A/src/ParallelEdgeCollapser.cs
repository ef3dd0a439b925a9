/*
 * Hides parallel edges of a Graph and keeps them for later. MergeParallelEdges visits each node
 * and records, in a node map, the first edge seen to each neighbour. Every later edge to the same
 * neighbour is listed under that first edge in parallelEdgeMap, pushed onto hiddenEdges and hidden
 * in the graph. MergeParallelEdges must run before ReleaseEdgeMap, which needs the graph and map
 * it stores. RestoreEdges only reports the hidden edges.
 */
using zaldaNia.Algorithms;

internal class ParallelEdgeCollapser
{
    public ParallelEdgeCollapser()
    {
        this.hiddenEdges = new EdgeList();
    }

    public virtual void MergeParallelEdges(Graph graph)
    {
        this.graph = graph;
        this.parallelEdgeMap = this.graph.CreateEdgeMap();
        INodeMap nodeMap = this.graph.CreateNodeMap();
        INodeCursor nodeCursor = this.graph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            Node node = nodeCursor.Node;
            IEdgeCursor edgeCursor = node.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                Edge edge = edgeCursor.Edge;
                Node opposite = edge.Opposite(node);
                // The node map is keyed by the opposite node and holds the first edge found from
                // the current node to it, the representative that the later parallel edges are
                // grouped under.
                Edge representative = (Edge)nodeMap.Get(opposite);
                // The test skips the representative itself if the cursor meets it again, so an
                // edge is never listed as parallel to itself.
                if (representative != edge)
                {
                    if (representative == null)
                    {
                        nodeMap.Set(opposite, edge);
                    }
                    else
                    {
                        if (this.parallelEdgeMap.Get(representative) == null)
                        {
                            this.parallelEdgeMap.Set(representative, new EdgeList());
                        }
                        ((EdgeList)this.parallelEdgeMap.Get(representative)).Add(edge);
                        this.hiddenEdges.Push(edge);
                        this.graph.Hide(edge);
                    }
                }
                edgeCursor.Next();
            }
            // Clears the map entry for every neighbour reached through the node's current edges,
            // so entries from this node do not make edges at the next node look parallel.
            IEdgeCursor resetCursor = node.GetEdgeCursor();
            while (resetCursor.Ok)
            {
                Node neighbor = resetCursor.Edge.Opposite(node);
                nodeMap.Set(neighbor, null);
                resetCursor.Next();
            }
            nodeCursor.Next();
        }
        this.graph.DisposeNodeMap(nodeMap);
    }

    /// <summary>
    /// Appends the edges collected in hiddenEdges to edges without calling any method on the graph.
    /// hiddenEdges is created once in the constructor and is never cleared, so repeated
    /// MergeParallelEdges calls add to the same list.
    /// </summary>
    public virtual void RestoreEdges(PlanarizedEmbedding embedding, EdgeList edges)
    {
        IEdgeCursor edgeCursor = this.hiddenEdges.Edges();
        while (edgeCursor.Ok)
        {
            edges.Add(edgeCursor.Edge);
            edgeCursor.Next();
        }
    }

    /// <summary>
    /// Uses the graph stored by MergeParallelEdges, so it throws a NullReferenceException if called
    /// before that method.
    /// </summary>
    public virtual void ReleaseEdgeMap()
    {
        this.graph.DisposeEdgeMap(this.parallelEdgeMap);
    }

    private EdgeList hiddenEdges;

    private IEdgeMap parallelEdgeMap;

    private Graph graph;
}
