using System;
using System.Collections.Generic;
using zaldaNia.Algorithms.Util;
using zaldaNia.Utils.Annotations;

namespace zaldaNia.Algorithms {
    /// <summary>
    /// Represents a planar embedding on a graph as an ordered list of faces.
    /// </summary>
    /// <remarks>
    /// The input graph has to be planar.
    /// </remarks>
    public sealed class PlanarEmbedding {
        private readonly List<IList<Dart>> faces = new List<IList<Dart>>();
        private readonly INodeMap nodesToRotationCounter;
        private readonly IEdgeMap originalEdgesToDart1;
        private readonly IEdgeMap edgesToDart2;
        private PlanarizedEmbedding representation;
        private IList<Dart> outerFace;

        /// <summary>
        /// Create a new embedding of the given graph. The graph has to be planar.
        /// </summary>
        public PlanarEmbedding(Graph graph) {
            // Planarity is checked before any map is allocated, so a non-planar graph fails fast
            // and leaves no half-built embedding behind.
            if (!IsPlanar(graph)) {
                throw new ArgumentException("Graph is not planar!");
            }

            nodesToRotationCounter = Maps.CreateHashedNodeMap();
            originalEdgesToDart1 = Maps.CreateHashedEdgeMap();
            edgesToDart2 = Maps.CreateHashedEdgeMap();

            // This must run last in the constructor because it fills the three maps created just
            // above.
            Realizer(graph);
        }

        /// <summary>
        /// Gets all faces of the embedding.
        /// </summary>
        public IList<IList<Dart>> Faces {
            get { return faces.AsReadOnly(); }
        }

        /// <summary>
        /// Gets a list of darts corresponding to the outer face of the embedding. The list of darts are given in order.
        /// </summary>
        public IList<Dart> OuterFace {
            get { return outerFace; }
        }

        /// <summary>
        /// Given a node, return a list of darts <b>emanating</b> from this node. The darts are ordered in clockwise
        /// manner starting at an arbitrary (but consistent) position.
        /// </summary>
        [NotNull]
        public IList<Dart> GetOutgoingDarts(Node node) {
            // Nodes with no recorded rotation get an empty list instead of null, which keeps the
            // NotNull contract.
            IList<Dart> darts = (IList<Dart>) nodesToRotationCounter.Get(node);
            return darts != null ? darts : ListUtilities.EmptyGenericList<Dart>.Empty;
        }

        /// <summary>
        /// Gets the darts corresponding to the original edge. 
        /// </summary>
        /// <returns>an array with two darts</returns>
        [NotNull]
        public Dart[] GetDarts(Edge edge) {
            Dart dart = (Dart) originalEdgesToDart1.Get(edge);
            // The opposite dart is only set once the second direction of the edge has been seen
            // while faces are built, so it may still be unset for an edge that appears in a single
            // face walk.
            return new[] { dart, dart.OppositeDart };
        }

        /// <summary>
        /// Given a dart, return the next dart in clockwise order around the face this dart belongs to.
        /// </summary>
        public Dart GetCyclicNext(Dart dart) {
            // The successor is found on the working copy through the dart's source edge and then
            // mapped back, so every copy edge must already have a dart in edgesToDart2.
            Edge edge = representation.GetNextEdgeAroundNode(dart.GetSourceEdge());
            return (Dart) edgesToDart2.Get(edge);
        }

        /// <summary>
        /// Given a dart, return the next dart in anticlockwise order around the face this dart belongs to.
        /// </summary>
        public Dart GetCyclicPrevious(Dart dart) {
            Edge edge = representation.GetPrevEdgeAroundNode(dart.GetSourceEdge());
            return (Dart) edgesToDart2.Get(edge);
        }

        /// <summary>
        /// Determines whether the given graph is planar.
        /// </summary>
        /// <param name="graph">The graph to check</param>
        /// <returns>true if the graph is planar</returns>
        public static bool IsPlanar(Graph graph) {
            return new PlanarityTester().IsPlanar(graph);
        }

        //****        
        //  computes an embedding of the graph                        
        //****
        
        void Realizer(Graph graph) {
            var graphBCopyStructure = Maps.CreateHashedNodeMap(); 
            var edgesToParentEdges = Maps.CreateHashedEdgeMap();

            // The solver works on a fresh copy so the caller's graph is never modified; the two
            // maps lead back from copy elements to the originals.
            Graph realizerGraph = Utility(graph, graphBCopyStructure, edgesToParentEdges);

            this.representation = new PlanarizedEmbedding(realizerGraph);
            PlanarSolver solver = new PlanarSolver();
            solver.SetTarget(representation);
            solver.Start();

            Transformation(realizerGraph, graphBCopyStructure, edgesToParentEdges, representation);
        }

        static Graph Utility(Graph graph, INodeMap copyToOriginalNodes, IEdgeMap copyToOriginalEdges) {
            var graphB = new Graph();
            Node[] nodeArray;
            for (var nodeEnumerator = graph.GetNodeCursor(); nodeEnumerator.Ok; nodeEnumerator.Next())
            {
                var node = nodeEnumerator.Node;
                var target = graphB.CreateNode();
                copyToOriginalNodes.Set(target, node);
            }
            // The node array is taken after all nodes are created, so its positions follow
            // creation order. An original edge finds its copied ends through the original nodes'
            // Index values, which assumes those indices run densely from zero in cursor order.
            nodeArray = graphB.GetNodeArray();
            for (var edgeEnumerator = graph.GetEdgeCursor(); edgeEnumerator.Ok; edgeEnumerator.Next())
            {
                var edge = edgeEnumerator.Edge;
                var target = graphB.CreateEdge(nodeArray[edge.Source.Index], nodeArray[edge.Target.Index]);
                copyToOriginalEdges.Set(target, edge);
            }
            return graphB;
        }

        void Transformation(Graph graph, IDataProvider copyToOriginalNodes, IDataProvider copyToOriginalEdges, PlanarizedEmbedding embedding) {
            Face embeddingOuterFace = embedding.OuterFace();
            IBendCursor faceCursor = embedding.GetFaceCursor();
            while (faceCursor.Ok)
            {
                Face face = faceCursor.GetBend();
                // Faces must be built before the rotation lists below, because that loop reads
                // darts from edgesToDart2 and only MakeFaceNodeMap writes them.
                IList<Dart> list = MakeFaceNodeMap(faceCursor.GetBend(), copyToOriginalEdges, embedding, edgesToDart2);
                faces.Add(list);
                // The outer face is found by equality with the solver's outer face; if nothing
                // matches, OuterFace stays null.
                if (face.Equals(embeddingOuterFace))
                {
                    this.outerFace = list;
                }
                faceCursor.Next();
            }
            for (var enumerator2 = graph.GetNodeCursor(); enumerator2.Ok; enumerator2.Next())
            {
                var node = enumerator2.Node;
                var source = (Node) copyToOriginalNodes.Get(node);
                List<Dart> queue = new List<Dart>();
                // The list is stored as a read-only wrapper before it is filled. Adding to the
                // underlying collection afterwards still shows through the stored view.
                nodesToRotationCounter.Set(source, queue.AsReadOnly());
                for (var enumerator3 = node.GetOutEdgeCursor(null); enumerator3.Ok; enumerator3.Next())
                {
                    var edge = enumerator3.Edge;
                    // Out-edges of the copy are stored in the order the solver left them, and that
                    // order is what GetOutgoingDarts returns.
                    queue.Add((Dart) edgesToDart2.Get(edge));
                }
            }
        }

        IList<Dart> MakeFaceNodeMap(Face face, IDataProvider copyToOriginalEdges, PlanarizedEmbedding embedding, IEdgeMap edgesToDarts) {
            var ilist = new List<Dart>();
            // Each dart gets the read-only view of its face list, which fills up as darts are
            // appended below.
            var list = ilist.AsReadOnly();
            for (var enumerator = face.GetEdgeCursor(); enumerator.Ok; enumerator.Next())
            {
                var edge = enumerator.Edge;
                var startsInTail = embedding.IsEdgeFlagged(edge);
                // For a flagged copy edge the original edge is reached through its linked edge;
                // startsInTail also records the direction of the dart.
                var originalEdge = (Edge) copyToOriginalEdges.Get(startsInTail ? embedding.GetLinkedEdge(edge) : edge);
                var dart = new Dart(originalEdge, startsInTail, list, edge);
                edgesToDarts.Set(edge, dart);
                // The first dart seen for an original edge is stored as the primary one. The
                // second is paired with it in both directions, so each original edge ends up with
                // exactly two darts.
                if (originalEdgesToDart1.Get(originalEdge) != null) {
                    var dart2 = (Dart) originalEdgesToDart1.Get(originalEdge);
                    dart2.SetOppositeDart(dart);
                    dart.SetOppositeDart(dart2);
                } else {
                    originalEdgesToDart1.Set(originalEdge, dart);
                }
                ilist.Add(dart);
            }
            return list;
        }
    }
}
