using Algorithms = zaldaNia.Algorithms;
using Utils = System.Collections.Generic;
namespace zaldaNia.Layout
{
    /// <summary>
    /// Static class for arranging swimlanes.
    /// The procedure orders the swimlanes such that swimlanes connected by many edges
    /// are placed close to each other, using a randomized greedy swapping of neighboring swimlanes.
    ///
    /// Use <see cref="Swimlanes.ArrangeSwimlanes(zaldaNia.Algorithms.Graph, zaldaNia.Algorithms.IDataProvider)"/> to arrange the 
    /// swimlanes of the graph. The graph should be equipped with an IDataProvider that associates
    /// every node with a <see cref="SwimlaneRepresentative"/>. The resulting order is stored
    /// in the <see cref="SwimlaneRepresentative.SwimlanePos"/> of the representatives.
    /// </summary>
    public static class Swimlanes
    {
        /// <summary>
        /// Instances are data objects to be attached to the nodes of the 
        /// input graph, e.g. via a node data propvider.
        /// <para>
        /// The nodes are assumed to be associated with
        /// swimlanes such that all nodes which belong to the same swimlane are
        /// associated with the same object, so ideally all nodes associated with
        /// the same object correspond to one swimlane. In this context, by
        /// objects associated with swimlanes we refer to objects of
        /// the current class.
        /// </para>
        /// </summary>
        public class SwimlaneRepresentative
        {
            private int swimlanePos;
            private bool allowRearrangement;

            /// <summary>
            /// Initializes a new instance of the <see cref="SwimlaneRepresentative"/> class 
            /// </summary>
            /// <param name="swimlanePos">
            /// The pos of this new instance.
            /// </param>
            /// <param name="allowRearrangement">
            /// should be true iff the swimlane shall be placed freely by
            /// the swimlane algorithm.
            /// </param>
            public SwimlaneRepresentative(int swimlanePos, bool allowRearrangement) {
                this.swimlanePos = swimlanePos;
                this.allowRearrangement = allowRearrangement;
            }

            /// <summary>
            /// Gets or sets the swimlane pos.
            /// </summary>
            /// <value>
            /// The swimlane pos.
            /// </value>
            public virtual int SwimlanePos
            {
                get {
                    return swimlanePos;
                }
                set {
                    if (value < 0) {
                        throw new System.ArgumentException("Negative position: " + value);
                    }
                    swimlanePos = value;
                }
            }

            /// <summary>
            /// Gets or sets a value indicating whether [allow rearrangement].
            /// </summary>
            /// <value>
            ///   <c>true</c> if [allow rearrangement]; otherwise, <c>false</c>.
            /// </value>
            public virtual bool AllowRearrangement
            {
                get {
                    return allowRearrangement;
                }
                set {
                    allowRearrangement = value;
                }
            }
        }

        private const int INITIAL_ITERATIONS = 5;
        private const int INITIAL_ARRANGEMENT_MODE = EDGE_MIXTURES;

        /// <summary>
        /// Arranges the swimlanes of the graph.
        /// The parameter <paramref name="iterations"/> is <c>5</c> for this overload.
        /// </summary>
        /// <param name="graph">
        /// the graph which contains the nodes with attached
        /// node2Swimlane mapping
        /// </param>
        /// <param name="node2Swimlane">
        /// should be an IDataProvider that associated nodes with the swimlane representative
        /// </param>
        public static void ArrangeSwimlanes(Algorithms.Graph graph, Algorithms.IDataProvider node2Swimlane) {
            ArrangeSwimlanes(graph, node2Swimlane, INITIAL_ITERATIONS, (SwimlanesMode) INITIAL_ARRANGEMENT_MODE);
        }

        /// <summary>
        /// Arranges the swimlanes of the graph.
        /// </summary>
        /// <param name="graph">
        /// The graph containing the nodes of the groups/swimlanes specified by <paramref name="node2Swimlane"/>.
        /// </param>
        /// <param name="node2Swimlane">
        /// the data provider which associates every node with a swimlane representative
        /// </param>
        /// <param name="iterations">
        /// indicates the number of iterations that shall be performed (greater than 0)
        /// </param>
        /// <param name="mode">
        /// indicates the mode of arrangement; has to be one of
        /// ARRANGE_WITH_ANCHESTOR_GROUPS, NO_ANCHESTOR_GROUPS or EDGE_MIXTURES
        /// </param>
        /// <remarks>
        /// The nodes are assumed to be associated with
        /// swimlanes such that all nodes which belong to the same swimlane are
        /// associated with the same object, so ideally all nodes associated with
        /// the same object correspond to one swimlane. In this context, by
        /// swimlanes we refer to objects of type <see cref="SwimlaneRepresentative"/>.
        /// </remarks>
        public static void ArrangeSwimlanes(
            Algorithms.Graph graph,
            Algorithms.IDataProvider node2Swimlane,
            int iterations,
            SwimlanesMode mode) {

            if (graph == null || node2Swimlane == null)
                return;

            // The ordering works on a compact copy: one node per distinct representative, with
            // weighted edges between representatives, so the original graph is never changed.
            Algorithms.Graph gcopy = new Algorithms.Graph();
            Algorithms.IEdgeMap edgeWeights = gcopy.CreateEdgeMap();
            Algorithms.INodeMap bla = gcopy.CreateNodeMap();
            InitGraph(gcopy, edgeWeights, graph, node2Swimlane, bla, (int) mode);
            int[] positions = new int[gcopy.NodeCount];
            int[] originalPositions = new int[gcopy.NodeCount];
            double cost = double.MaxValue;

            // The fixed seed makes repeated runs on the same input give the same order.
            RandomSampler r = new RandomSampler(7L);

            Algorithms.Node[] ansestorNodes, otherNodes;
            Algorithms.INodeMap isGhostNode = Algorithms.Util.Maps.CreateIndexNodeMap(new bool[gcopy.NodeCount]);
            Algorithms.NodeList ansestorNodesAsList = new Algorithms.NodeList();
            Algorithms.NodeList otherNodesAsList = new Algorithms.NodeList();
            Algorithms.INodeCursor nc = gcopy.GetNodeCursor();
            for (; nc.Ok; nc.Next()) {
                Algorithms.Node node = nc.Node;
                SwimlaneRepresentative rep = (SwimlaneRepresentative) bla.Get(node);
                // Lanes that may be rearranged get shuffled on each restart; the others keep their
                // relative order, sorted by their current SwimlanePos.
                if (rep.AllowRearrangement) {
                    ansestorNodesAsList.Add(node);
                    isGhostNode.SetBool(node, false);
                }
                else {
                    otherNodesAsList.Add(node);
                    isGhostNode.SetBool(node, true);
                }
            }
            ansestorNodes = ansestorNodesAsList.ToNodeArray();
            otherNodes = otherNodesAsList.ToNodeArray();
            System.Collections.Generic.IComparer<object> edgeComp = new SwimlanePosComparer(bla);
            ArrayUtilities.SortArrayWithComparer(otherNodes, edgeComp);

            Algorithms.Node[] nodes = Merge(ansestorNodes, otherNodes, r);

            bool swapped;
            double swapDiff;
            for (int k = 0; k < iterations; k++) {
                // re-arrange nodes greedily:
                for (int j = 0; j < nodes.Length; j++) {
                    positions[nodes[j].Index] = j;
                }
                swapDiff = CalcCost(gcopy, edgeWeights, positions);
                do {
                    swapped = false;
                    for (int i = 1; i < nodes.Length; i++) {
                        // Two neighbouring fixed lanes are never swapped, which keeps fixed lanes
                        // in their given relative order.
                        if (isGhostNode.GetBool(nodes[i - 1]) && isGhostNode.GetBool(nodes[i])) {
                            continue;
                        }
                        double diff = CalcSwapDifference(nodes[i - 1], nodes[i],
                                positions, edgeWeights);
                        // A swap is taken only if it lowers the cost, and the pass repeats until a
                        // full sweep makes no swap, so each iteration ends in a local minimum.
                        if (diff < 0) {
                            // Positions are updated along with the array so that later swap
                            // differences in the same sweep see the new order.
                            positions[nodes[i - 1].Index]++;
                            positions[nodes[i].Index]--;
                            Algorithms.Node tmp = nodes[i - 1];
                            nodes[i - 1] = nodes[i];
                            nodes[i] = tmp;
                            // The running cost is kept by adding swap differences, not recomputed,
                            // so it stays comparable with the best cost found so far.
                            swapDiff += diff;
                            swapped = true;
                        }
                    }
                } while (swapped);
                // Only the cheapest ordering over all iterations is kept; with zero iterations no
                // ordering is stored and every position is written as 0.
                if (cost > swapDiff) {
                    for (int i = 0; i < positions.Length; i++) {
                        originalPositions[i] = positions[i];
                    }
                    cost = swapDiff;
                }
                // Each iteration restarts from a fresh random merge, so later iterations may find
                // a better local minimum.
                nodes = Merge(ansestorNodes, otherNodes, r);
            }

            Algorithms.INodeCursor nc2 = gcopy.GetNodeCursor();
            for (; nc2.Ok; nc2.Next()) {
                Algorithms.Node node = nc2.Node;
                SwimlaneRepresentative rep = (SwimlaneRepresentative) bla.Get(node);
                // Every representative gets a position in 0 to n-1, where n is the number of
                // distinct representatives.
                rep.SwimlanePos = originalPositions[node.Index];
            }
            gcopy.DisposeNodeMap(bla);
            gcopy.DisposeEdgeMap(edgeWeights);
            gcopy.Clear();
        }

        private sealed class SwimlanePosComparer : System.Collections.Generic.IComparer<object>
        {

            public SwimlanePosComparer(Algorithms.INodeMap representatives) {
                this.representatives = representatives;
            }

            readonly Algorithms.INodeMap representatives;

            /// <summary>
            /// The arguments are compacted nodes, looked up in the map to get their
            /// representatives.
            /// </summary>
            public int Compare(object edge1, object edge2) {
                SwimlaneRepresentative srep1 =
                        (SwimlaneRepresentative) representatives.Get(edge1);
                SwimlaneRepresentative srep2 =
                        (SwimlaneRepresentative) representatives.Get(edge2);
                if (srep1.SwimlanePos > srep2.SwimlanePos) {
                    return 1;
                } else if (srep1.SwimlanePos < srep2.SwimlanePos) {
                    return -1;
                } else {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Merges the specified node arrays.
        /// </summary>
        /// <param name="node0">The nodes that are shuffled before merging.</param>
        /// <param name="node1">The nodes that keep their order.</param>
        /// <param name="r">The random sampler.</param>
        /// <returns></returns>
        private static Algorithms.Node[] Merge(
            Algorithms.Node[] node0,
            Algorithms.Node[] node1,
            RandomSampler r) {

            r.Shuffle(node0);
            Algorithms.Node[] nodes = new Algorithms.Node[node0.Length + node1.Length];
            int i = 0;
            int j = 0;
            for (int k = 0; k < nodes.Length; k++) {
                // Each next slot takes from node0 with probability equal to its share of the nodes
                // left, so node1 keeps its order while node0 is spread randomly among it. With 2
                // left in node0 and 3 in node1, node0 is chosen with a chance of 2 in 5.
                int m = (node0.Length - i) + (node1.Length - j);
                if (r.Next(m) < (node0.Length - i)) {
                    nodes[k] = node0[i++];
                } else {
                    nodes[k] = node1[j++];
                }
            }
            return nodes;
        }

        /// <summary>
        /// Inits the graph.
        /// </summary>
        /// <param name="gcopy">The gcopy.</param>
        /// <param name="edgeWeights">The edge weights.</param>
        /// <param name="graph">The graph.</param>
        /// <param name="node2Swimlane">The node2 swimlane.</param>
        /// <param name="node2Representative">The node2 representative.</param>
        /// <param name="arrangmentMode">The arrangment mode.</param>
        private static void InitGraph(
            Algorithms.Graph gcopy,
            Algorithms.IEdgeMap edgeWeights,
            Algorithms.Graph graph,
            Algorithms.IDataProvider node2Swimlane,
            Algorithms.INodeMap node2Representative,
            int arrangmentMode) {

            System.Collections.Generic.IDictionary<object, object> group2Nodes = new HashMap();

            Algorithms.INodeCursor nc = graph.GetNodeCursor();
            for (; nc.Ok; nc.Next()) {
                Algorithms.Node node = nc.Node;
                object group = node2Swimlane.Get(node);
                // Nodes with no representative are skipped, and each representative gets exactly
                // one compact node, whatever the number of nodes mapped to it.
                if (group != null && !group2Nodes.ContainsKey(group)) {
                    Algorithms.Node ghost = gcopy.CreateNode();
                    group2Nodes[group] = ghost;
                    node2Representative.Set(ghost, group);
                }
            }

            // The matrix holds at most one edge per unordered pair of compact nodes, indexed by
            // lower then higher index, so repeated connections add weight rather than edges.
            Algorithms.Edge[][] addedEdges = (Algorithms.Edge[][])
                    LangSupport.NewJaggedArray(typeof(Algorithms.Edge), gcopy.NodeCount, gcopy.NodeCount);
            // In EDGE_MIXTURES mode both models add to the same edges, so weights from shared
            // groups and from edges are summed.
            if (arrangmentMode == EDGE_MIXTURES || arrangmentMode == ARRANGE_WITH_ANCHESTOR_GROUPS) {
                BuildModelWithAnchestorGroupNodes(graph, gcopy, node2Swimlane, group2Nodes, edgeWeights, addedEdges);
            }
            if (arrangmentMode == EDGE_MIXTURES || arrangmentMode == NO_ANCHESTOR_GROUPS) {
                BuildModelNormal(graph, gcopy, node2Swimlane, group2Nodes, edgeWeights, addedEdges);
            }
        }

        /// <summary>
        /// Builds the model normal.
        /// </summary>
        /// <param name="graph">The graph.</param>
        /// <param name="gcopy">The gcopy.</param>
        /// <param name="node2Swimlane">The node2 swimlane.</param>
        /// <param name="group2Nodes">The group2 nodes.</param>
        /// <param name="edgeWeights">The edge weights.</param>
        /// <param name="addedEdges">The added edges.</param>
        private static void BuildModelNormal(
            Algorithms.Graph graph,
            Algorithms.Graph gcopy,
            Algorithms.IDataProvider node2Swimlane,
            System.Collections.Generic.IDictionary<object, object> group2Nodes,
            Algorithms.IEdgeMap edgeWeights,
            Algorithms.Edge[][] addedEdges) {

            Algorithms.Node[] gNodes = gcopy.GetNodeArray();
            Algorithms.IEdgeCursor ec = graph.GetEdgeCursor();
            for (; ec.Ok; ec.Next()) {
                Algorithms.Edge edge = ec.Edge;
                object group1 = node2Swimlane.Get(edge.Source);
                object group2 = node2Swimlane.Get(edge.Target);
                if (group1 != null && group2 != null) {
                    Algorithms.Node n1 = (Algorithms.Node) group2Nodes[group1];
                    Algorithms.Node n2 = (Algorithms.Node) group2Nodes[group2];
                    // Edges inside one swimlane are ignored, since they cannot change the order
                    // cost.
                    if (n1 != n2) {
                        int idx1 = System.Math.Min(n1.Index, n2.Index);
                        int idx2 = System.Math.Max(n1.Index, n2.Index);
                        if (addedEdges[idx1][idx2] == null) {
                            Algorithms.Edge ghostEdge = gcopy.CreateEdge(gNodes[idx1], gNodes[idx2]);
                            addedEdges[idx1][idx2] = ghostEdge;
                            // Each original edge between two lanes adds 1 to the weight; three
                            // edges between lanes A and B give weight 3.
                            edgeWeights.SetInt(ghostEdge, 1);
                        } else {
                            Algorithms.Edge ghostEdge = addedEdges[idx1][idx2];
                            int k = edgeWeights.GetInt(ghostEdge);
                            edgeWeights.SetInt(ghostEdge, k + 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the model with anchestor group nodes.
        /// </summary>
        /// <param name="graph">The graph.</param>
        /// <param name="gcopy">The gcopy.</param>
        /// <param name="node2Swimlane">The node2 swimlane.</param>
        /// <param name="group2Nodes">The group2 nodes.</param>
        /// <param name="edgeWeights">The edge weights.</param>
        /// <param name="addedEdges">The added edges.</param>
        private static void BuildModelWithAnchestorGroupNodes(
            Algorithms.Graph graph,
            Algorithms.Graph gcopy,
            Algorithms.IDataProvider node2Swimlane,
            System.Collections.Generic.IDictionary<object, object> group2Nodes,
            Algorithms.IEdgeMap edgeWeights,
            Algorithms.Edge[][] addedEdges) {

            // Without grouping information this model adds nothing.
            if (!zaldaNia.Layout.Grouping.GroupingSupport.IsGrouped(graph))
                return;

            zaldaNia.Layout.Grouping.GroupingSupport gs =
                    new zaldaNia.Layout.Grouping.GroupingSupport(graph);
            Algorithms.INodeMap visited = gcopy.CreateNodeMap();

            Algorithms.INodeCursor nc = graph.GetNodeCursor();
            for (; nc.Ok; nc.Next()) {
                Algorithms.Node groupNode = nc.Node;
                if (!gs.IsGroupNode(groupNode))
                    continue;

                Algorithms.NodeList visitedNodes = new Algorithms.NodeList();
                Algorithms.INodeCursor nc2 = gs.GetDescendants(groupNode).Nodes();
                for (; nc2.Ok; nc2.Next()) {
                    Algorithms.Node node = nc2.Node;
                    if (gs.IsGroupNode(node))
                        continue;

                    object group = node2Swimlane.Get(node);
                    if (group == null)
                        continue;

                    Algorithms.Node partner = (Algorithms.Node) group2Nodes[group];
                    // The visited map collects each lane only once per group node and is reset
                    // after each group, so a lane shared by several groups counts once for each of
                    // them.
                    if (!visited.GetBool(partner)) {
                        visitedNodes.Add(partner);
                        visited.SetBool(partner, true);
                    }
                }

                Algorithms.Node[] gNodes = visitedNodes.ToNodeArray();
                {
                    for (int i = 0; i < gNodes.Length - 1; i++) {
                        Algorithms.Node n1 = gNodes[i];
                        for (int j = i + 1; j < gNodes.Length; j++) {
                            Algorithms.Node n2 = gNodes[j];
                            Algorithms.Node n1_ = n1.Index < n2.Index ? n1 : n2;
                            Algorithms.Node n2_ = n1.Index < n2.Index ? n2 : n1;
                            if (addedEdges[n1_.Index][n2_.Index] == null) {
                                Algorithms.Edge ghostEdge = gcopy.CreateEdge(n1_, n2_);
                                addedEdges[n1_.Index][n2_.Index] = ghostEdge;
                                // Each group node whose descendants fall in two lanes adds
                                // WEIGHT_FACTOR (10) to that pair, so lanes sharing a group count
                                // as much as ten connecting edges.
                                edgeWeights.SetInt(ghostEdge, WEIGHT_FACTOR);
                            } else {
                                Algorithms.Edge ghostEdge = addedEdges[n1_.Index][n2_.Index];
                                int k = edgeWeights.GetInt(ghostEdge);
                                edgeWeights.SetInt(ghostEdge, k + WEIGHT_FACTOR);
                            }
                        }
                    }
                }
                Algorithms.INodeCursor nc3 = visitedNodes.Nodes();
                for (; nc3.Ok; nc3.Next())
                    visited.SetBool(nc3.Node, false);
            }
            gs.Dispose();
            gcopy.DisposeNodeMap(visited);
        }

        /// <summary>
        /// Calculates the swap difference.
        /// </summary>
        /// <param name="node1">The first node.</param>
        /// <param name="node2">The second node.</param>
        /// <param name="positions">The positions.</param>
        /// <param name="edgeWeights">The edge weights.</param>
        /// <returns></returns>
        private static double CalcSwapDifference(Algorithms.Node node1,
                Algorithms.Node node2,
                int[] positions,
                Algorithms.IDataProvider edgeWeights) {

            int result = 0;
            int p1 = positions[node1.Index]; //target position node1
            int p2 = positions[node2.Index]; //target position node2

            Algorithms.IEdgeCursor ec0 = node1.GetEdgeCursor();
            for (; ec0.Ok; ec0.Next()) {
                Algorithms.Edge e = ec0.Edge;
                // The cost is the sum of weight times squared distance. Swapping adjacent lanes
                // moves node1 one step right and node2 one step left. Edges between the two lanes
                // are skipped because their distance stays 1.
                int p = positions[e.Opposite(node1).Index];
                if (p == p2)
                    continue;
                // With node1 at 2 and a neighbour at 5, moving to 3 changes that term by weight
                // times (4 - 9), that is minus 5 for weight 1.
                int difTarget = (int) (edgeWeights.GetInt(e) * (Sqr(p1 + 1, p) - Sqr(p1, p)));
                result += difTarget;
            }
            Algorithms.IEdgeCursor ec1 = node2.GetEdgeCursor();
            for (; ec1.Ok; ec1.Next()) {
                Algorithms.Edge e = ec1.Edge;
                int p = positions[e.Opposite(node2).Index];
                if (p == p1)
                    continue;
                int difOrig = (int) (edgeWeights.GetInt(e) * (Sqr(p2 - 1, p) - Sqr(p2, p)));
                result += difOrig;
            }
            return result;
        }

        /// <summary>
        /// Calculates the cost.
        /// </summary>
        /// <param name="graph">The graph.</param>
        /// <param name="edgeWeights">The edge weights.</param>
        /// <param name="positions">The positions.</param>
        /// <returns></returns>
        private static double CalcCost(Algorithms.Graph graph,
                Algorithms.IDataProvider edgeWeights, int[] positions) {

            double cost = 0;
            Algorithms.INodeCursor nc = graph.GetNodeCursor();
            for (; nc.Ok; nc.Next()) {
                Algorithms.Node src = nc.Node;
                int p0 = positions[src.Index];
                // Each compact edge is counted once, from its source, which gives the same total
                // as summing over all edges.
                Algorithms.IEdgeCursor ec = src.GetOutEdgeCursor(null);
                for (; ec.Ok; ec.Next()) {
                    Algorithms.Edge edge = ec.Edge;
                    Algorithms.Node tgt = edge.Target;
                    int p1 = positions[tgt.Index];
                    cost += edgeWeights.GetInt(edge) * Sqr(p0, p1);
                }
            }
            return cost;
        }

        private static double Sqr(int p1, int p2) {
            // Squaring the distance makes far-apart connected lanes cost more than several short
            // distances; a distance of 3 costs 9.
            return System.Math.Pow(System.Math.Abs(p1 - p2), 2);
        }

        private const int EDGE_MIXTURES = 2;
        private const int ARRANGE_WITH_ANCHESTOR_GROUPS = 1;
        private const int NO_ANCHESTOR_GROUPS = 0;

        private const int WEIGHT_FACTOR = 10;
    }
}
