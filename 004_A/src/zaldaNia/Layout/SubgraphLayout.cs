using Algorithms = zaldaNia.Algorithms;
namespace zaldaNia.Layout
{
    /// <summary>
    /// Layouter that allows to define a subset of the nodes that shall be affected by the core layout 
    /// algorithm.
    /// </summary>
    /// <remarks>
    /// By default, this stage checks if the node data provider added via <see cref="SubgraphLayout.AffectedNodesDpKey"/>
    /// contains affected nodes. Other nodes enwraped in such way are not changed then.
    /// </remarks>
    public class SubgraphLayout : LayoutStageBase
    {
        internal object affectedNodesKey;
        internal Algorithms.EdgeList hiddenEdges;
        internal Algorithms.NodeList hiddenNodes;

        /// <summary>
        /// Initializes a new instance of the <see cref="SubgraphLayout"/> class
        /// </summary>
        /// <remarks>
        /// The new instance uses the parameter <paramref name="coreLayouter"/> as its core layout 
        /// algorithm. The stage shall only affect those parts of the graph belonging to 
        /// the value set for key via the <see cref="AffectedNodesDpKey"/> property, that is the
        /// coreLayouter instance will not have any effect on any other nodes. 
        /// </remarks>
        /// <param name="coreLayouter">
        /// The core layout algorithm applied by this instance to affected nodes.
        /// </param>
        public SubgraphLayout(ILayoutAlgorithm coreLayouter = null) : base(null) {
            affectedNodesKey = LayoutKeys.AffectedNodesDpKey;
            hiddenEdges = new Algorithms.EdgeList();
            hiddenNodes = new Algorithms.NodeList();
            CoreLayout = coreLayouter;
        }

        /// <summary>
        /// Gets or sets the data provider key used to retrieve 
        /// the data provider associated with the subsection to be layouted (i.e. nodes
        /// with <see cref="Algorithms.IDataProvider.GetBool(object)"/> returning
        /// <see lang="true" />).
        /// </summary>
        /// <remarks>
        /// By default the key is <see cref="LayoutKeys.AffectedNodesDpKey"/>.
        /// </remarks>
        /// <value>
        /// The key.
        /// </value>
        public virtual object AffectedNodesDpKey
        {
            get { return affectedNodesKey; }
            set {
                // A null key is rejected, so Prepare always has a key to look up.
                if (value == null) {
                    throw new System.ArgumentException("null");
                }
                affectedNodesKey = value;
            }
        }

        /// <summary>
        /// Calls the core layout algorithm on the affected subgraph.
        /// </summary>
        /// <param name="graph">
        /// The graph to layout
        /// </param>
        public override void ApplyLayout(LayoutGraph graph) {
            // Without a core layout the graph is left untouched, and no nodes or edges are hidden.
            if (CoreLayout != null) {
                Prepare(graph);
                ApplyLayoutCore(graph);
                Cleanup(graph);
            }
        }

        /// <summary>
        /// Removes all "unaffected" nodes and edges from the graph in a manner that allows restoring them
        /// using <see cref="Cleanup"/>.
        /// </summary>
        /// <param name="graph">The input graph.</param>
        private void Prepare(Algorithms.Graph graph) {
            // Without a provider under the key nothing is hidden, so the core layout then runs on
            // the whole graph.
            Algorithms.IDataProvider adp = graph.GetDataProvider(AffectedNodesDpKey);
            if (adp != null) {
                // Edges are hidden before nodes, and any edge with one unaffected end goes, so the
                // core layout only sees edges whose two ends are both affected.
                Algorithms.IEdgeCursor ec = graph.GetEdgeCursor();
                for (; ec.Ok; ec.Next()) {
                    Algorithms.Edge edge = ec.Edge;
                    if (!adp.GetBool(edge.Source) || !adp.GetBool(edge.Target)) {
                        hiddenEdges.Push(edge);
                        graph.Hide(edge);
                    }
                }

                Algorithms.INodeCursor nc = graph.GetNodeCursor();
                for (; nc.Ok; nc.Next()) {
                    if (!adp.GetBool(nc.Node)) {
                        // Hidden nodes and edges are pushed onto lists so that Cleanup can restore
                        // exactly these and no others.
                        hiddenNodes.Push(nc.Node);
                        graph.Hide(nc.Node);
                    }
                }
            }
        }

        /// <summary>
        /// Restores the deleted nodes and edges.
        /// </summary>
        /// <param name="graph">The graph</param>
        private void Cleanup(Algorithms.Graph graph) {
            // Nodes are restored before edges because an edge can only be unhidden once both its
            // end nodes are back in the graph.
            while (!hiddenNodes.IsEmpty()) {
                graph.Unhide(hiddenNodes.PopNode());
            }
            while (!hiddenEdges.IsEmpty()) {
                graph.Unhide(hiddenEdges.PopEdge());
            }
        }
    }
}
