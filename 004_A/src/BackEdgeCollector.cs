/*
 * Runs a depth-first traversal of the embedding's graph, which collects and hides each non-tree
 * edge it reaches. It then creates mirror edges while walking the edge cursor from last to first,
 * traces faces, and makes the first edge's face the outer face. GetEdges returns the collected
 * edges.
 */
using zaldaNia.Algorithms;

internal class BackEdgeCollector : Dfs, IEdgeSource {
    private EdgeList backEdges;
    private Graph graph;

    public BackEdgeCollector() {
        backEdges = new EdgeList();
        graph = null;
    }

    public virtual void Attach(PlanarizedEmbedding embedding) {
        graph = embedding.Graph();
        Start(graph);
        IEdgeCursor edgeCursor = graph.GetEdgeCursor();
        edgeCursor.ToLast();
        while (edgeCursor.Ok) {
            embedding.CreateMirrorEdge(edgeCursor.Edge);
            edgeCursor.Prev();
        }
        embedding.TraceFaces();
        embedding.OuterFace(embedding.GetFace(graph.FirstEdge));
    }

    public virtual EdgeList GetEdges() {
        return backEdges;
    }

    protected override void PreTraverse(Edge edge, Node node, bool treeEdge) {
        if (!treeEdge) {
            backEdges.Add(edge);
            node.Graph.Hide(edge);
        }
    }
}
