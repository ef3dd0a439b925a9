/*
 * Bend flow solver that makes flow over the reverses of edges gathered from the tree far more
 * costly. Solve gives every network edge cost 1 and raises the reverse of each collected edge to
 * 50000, so one unit there costs as much as 50000 units elsewhere. It installs that map as the
 * cost provider, runs the base Solve and disposes the map. Embedding and Tree must be set first,
 * since collecting edges reads both.
 */
namespace Algorithms.Internal
{
    internal sealed class TreeBendFlowSolver : BendFlowSolver
    {
        private EmbeddingData embedding;
        private EmbeddingTree tree;

        public EmbeddingData Embedding
        {
            set { embedding = value; }
        }

        public EmbeddingTree Tree
        {
            set { tree = value; }
        }

        public override void Solve()
        {
            IEdgeMap costs = network.GetGraph().CreateEdgeMap();
            for (EdgeCursor edges = network.GetGraph().GetEdgeCursor(); edges.Ok; edges.Next())
            {
                Edge edge = edges.Edge;
                costs.SetInt(edge, 1);
            }
            for (EdgeCursor edges = CollectTreeEdges().GetEdgeCursor(); edges.Ok; edges.Next())
            {
                Edge edge = edges.Edge;
                costs.SetInt(network.GetReverseEdge(edge), 50000);
            }
            // The edge map is cast to IDataProvider, so the map returned by CreateEdgeMap must
            // implement that interface.
            CostProvider = (IDataProvider)costs;
            base.Solve();
            network.GetGraph().DisposeEdgeMap(costs);
        }

        private EdgeList CollectTreeEdges()
        {
            TreeEdgeCollector collector = new TreeEdgeCollector(this);
            TreeTraversal.DepthFirst(collector, tree);
            return collector.edges;
        }

        public TreeBendFlowSolver()
        {
        }

        /// <summary>
        /// Only tree nodes that are neither root nor leaf contribute, each adding every edge of its
        /// node's node edge list, which must be non-null for those nodes. An edge listed twice is
        /// added twice and only sets the same cost again.
        /// </summary>
        private sealed class TreeEdgeCollector : ITreeVisitor
        {
            private readonly TreeBendFlowSolver owner;
            internal EdgeList edges;

            public void Visit(ITreeNode treeNode)
            {
                if (treeNode.IsRoot())
                {
                    return;
                }
                if (treeNode.IsLeaf())
                {
                    return;
                }
                EmbeddingTreeNode embeddingNode = (EmbeddingTreeNode)treeNode;
                Node node = embeddingNode.Node;
                for (EdgeCursor cursor = owner.embedding.GetNodeEdgeList(node).GetEdgeCursor(); cursor.Ok; cursor.Next())
                {
                    Edge edge = cursor.Edge;
                    edges.Add(edge);
                }
            }

            public TreeEdgeCollector(TreeBendFlowSolver owner)
            {
                this.owner = owner;
                edges = new EdgeList();
            }
        }
    }
}
