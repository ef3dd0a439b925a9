/*
 * Computes betweenness centrality by counting shortest paths from every node in turn and then
 * pushing dependency values back along those paths. Node scores, edge scores, or both are added
 * into the maps the caller passes in. Each of the six public entry points first runs a search from
 * every source: breadth-first search when the graph is unweighted, or a priority-queue search over
 * edgeWeights when it is weighted. The search records per-node path counts, predecessor lists and
 * a stack of nodes in the order they were reached. The stack is then unwound from its last index,
 * and each node's dependency is spread over its predecessors. The private helpers share a single
 * overflow check, a queue insert-or-update step and the rule that turns a raw weight into a
 * length.
 */
using zaldaNia.jalsaTro.Algorithms;

using A;

namespace A
{
    // Calculates betweenness centrality indices for the nodes and edges of a graph.
    // This computation is based on
    // "A Faster Algorithm for Betweenness Centrality"
    // Journal of Mathematical Sociology 25(2):163-177, 2001
    internal class PNR
    {
        // small floating point value
        internal const double tf = 0.0001;

        /// <summary>
        /// Instances hold no state: the only field is a constant and every method is static, so
        /// each call builds and owns its own working maps.
        /// </summary>
        public PNR()
        {
        }

        // node centrality for unweighted graphs
        protected internal static void R(
            zaldaNia.jalsaTro.Algorithms.Graph graph,
            KRR centrality,
            bool directed)
        {
            // When graph.LA is zero the method returns before allocating anything, so centrality
            // keeps whatever values the caller put in it.
            if (graph.LA == 0)
            {
                return;
            }
            // These working maps are allocated once per call and reset for every source. The cost
            // per source is one reset pass over all nodes plus one BFS.
            int nodeCount = graph.RA;
            // the numbers of shortest paths (aka sigmas)
            KRR pathCount = UZL.R(new double[nodeCount]);
            // Distances are ints. A value of -1 marks a node that this source has not reached yet,
            // and 0 marks the source itself.
            KRR distance = UZL.R(new int[nodeCount]);
            // Each entry holds a list of predecessor nodes. The list is replaced by a fresh one
            // for every source, so lists from an earlier source never carry over.
            KRR predecessors = UZL.R((object[])new KRA[nodeCount]);
            KRR dependency = UZL.R(new double[nodeCount]);

            // Every node serves once as the BFS source. centrality is never cleared here, so each
            // source's contribution is added on top of the values already in it.
            for (IRR sources = graph.CA(); sources.Q; sources.P())
            {
                // start node for BFS
                VAR startNode = sources.IR;
                // used for storing the traversal order of BFS
                DXR stack = new KRA();

                // * initial settings for BFS start here *
                for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
                {
                    VAR node = nodes.IR;
                    // A fresh list is needed because the reverse pass walks these lists, and stale
                    // entries from the previous source would misdirect dependency.
                    predecessors.D(node, new KRA());
                    dependency.Q(node, 0d);
                    // The source starts with one path (to itself) and distance 0. Every other node
                    // starts with zero paths and distance -1, so any count it gets comes from BFS.
                    if (node == startNode)
                    {
                        pathCount.Q(node, 1d);
                        distance.P(node, 0);
                    }
                    else
                    {
                        pathCount.Q(node, 0d);
                        distance.P(node, -1);
                    }
                }
                // * initial settings for BFS end here *

                ZLA queue = new ZLA(nodeCount);
                // The BFS dequeues nodes in nondecreasing distance order. The stack therefore ends
                // up ordered by distance, which the reverse pass depends on.
                queue.R(startNode);
                while (!queue.L())
                {
                    VAR node = (VAR)queue.W();
                    // A node is pushed when it is dequeued, not when it is discovered. Its path
                    // count is final at that point, because all its predecessors sit one level
                    // closer and were dequeued earlier.
                    stack.K(node);

                    for (OXR edge = node.OR; edge != null; edge = edge.AR)
                    {
                        VAR adjNode = edge.P;
                        // check whether adjNode has been visited before
                        if (distance.F(adjNode) < 0)
                        {
                            // On first discovery, adjNode is enqueued one level deeper than node.
                            // Later edges into adjNode only add paths; they never change its
                            // distance.
                            queue.R(adjNode);
                            distance.P(adjNode, distance.F(node) + 1);
                        }
                        // This test also runs right after discovery, so the discovering node is
                        // counted as well. Edges to nodes on the same or an earlier level fail it
                        // and add neither paths nor predecessors. A parallel edge passes twice, so
                        // node is then listed twice and its paths are added twice.
                        if (distance.F(adjNode) == distance.F(node) + 1)
                        {
                            // If the sum overflows it becomes positive infinity, which compares
                            // greater than double.MaxValue, so the method throws instead of
                            // storing infinity.
                            if (pathCount.G(adjNode) + pathCount.G(node) > double.MaxValue)
                            {
                                throw new System.ArithmeticException("Number of Paths between "
                                    + startNode + " and " + adjNode + " overflows double");
                            }
                            // sigma(adjNode) += sigma(node). For example, if two nodes at level 1
                            // each have one path and both link to t, then t ends with 1 + 1 = 2
                            // shortest paths.
                            pathCount.Q(adjNode, pathCount.G(adjNode) + pathCount.G(node));
                            // add node to the set of predecessors of adjNode
                            KRA temp = (KRA)predecessors.O(adjNode);
                            temp.K(node);
                            predecessors.D(adjNode, temp);
                        }
                    }

                    // and now the same thing for undirected graphs
                    if (!directed)
                    {
                        // When directed is false, the second edge list of node is walked as well,
                        // taking the Q end of each edge. Every edge is thereby usable from both of
                        // its ends.
                        for (OXR edge = node.KR; edge != null; edge = edge.LR)
                        {
                            VAR adjNode = edge.Q;
                            if (distance.F(adjNode) < 0)
                            {
                                queue.R(adjNode);
                                distance.P(adjNode, distance.F(node) + 1);
                            }
                            if (distance.F(adjNode) == distance.F(node) + 1)
                            {
                                if (pathCount.G(adjNode) + pathCount.G(node) > double.MaxValue)
                                {
                                    throw new System.ArithmeticException("Number of Paths between "
                                        + startNode + " and " + adjNode + " overflows double");
                                }
                                pathCount.Q(adjNode, pathCount.G(adjNode) + pathCount.G(node));
                                KRA temp = (KRA)predecessors.O(adjNode);
                                temp.K(node);
                                predecessors.D(adjNode, temp);
                            }
                        }
                    }
                }

                // do reverse traversal to assign the betweenness centrality
                while (!stack.P)
                {
                    // The node at the last index is handled first. That is the farthest remaining
                    // node, so all nodes it could pass dependency to have been handled already and
                    // its own dependency is complete.
                    VAR currentNode = (VAR)stack.SA(stack.Count - 1);
                    DXR temp2 = (DXR)predecessors.O(currentNode);

                    // distribute dependencies to all predecessors of currentNode
                    for (int dependencyLength = temp2.Count; dependencyLength != 0; dependencyLength--)
                    {
                        // Predecessors are walked from the end of the list. Order does not change
                        // the sums except for floating-point rounding.
                        VAR predecessorNode = (VAR)temp2.UA(dependencyLength - 1);
                        // delta(p) += sigma(p) / sigma(w) * (1 + delta(w)). For the chain a->b->c
                        // with source a: c gives b 1 * (1 + 0) / 1 = 1, then b gives a 1 * (1 + 1)
                        // / 1 = 2.
                        double value = dependency.G(predecessorNode)
                            + pathCount.G(predecessorNode) * (1d + dependency.G(currentNode)) / pathCount.G(currentNode);
                        // An infinite dependency would poison every later sum and every later
                        // source, so the method stops here with an exception.
                        if (value == double.PositiveInfinity)
                        {
                            throw new System.ArithmeticException("Centrality index of " + predecessorNode + " too high");
                        }
                        dependency.Q(predecessorNode, value);
                    }

                    // The source's own dependency is the sum over every node it reaches. That is
                    // not a betweenness share, so the source is skipped. In the chain example, b
                    // gains 1 from source a and c gains 0.
                    if (currentNode != startNode)
                    {
                        // Only the current source's dependency is added. The dependency map is
                        // zeroed again before the next source.
                        double value = centrality.G(currentNode) + dependency.G(currentNode);
                        if (value == double.PositiveInfinity)
                        {
                            throw new System.ArithmeticException("Centrality index of " + currentNode + " too high");
                        }
                        centrality.Q(currentNode, value);
                    }
                }
            }
            // All four working maps are passed to graph.AL once every source has been processed.
            graph.AL(pathCount);
            graph.AL(dependency);
            graph.AL(predecessors);
            graph.AL(distance);
        }

        // node centrality for weighted graphs
        protected internal static void R(
            zaldaNia.jalsaTro.Algorithms.Graph graph,
            KRR centrality,
            BXR edgeWeights,
            bool directed)
        {
            // Same early exit as the unweighted variant. Nothing is allocated and centrality is
            // untouched.
            if (graph.LA == 0)
            {
                return;
            }
            // Unlike the BFS version, distance here holds doubles. settled marks nodes whose
            // distance is final for the current source.
            int nodeCount = graph.RA;
            // the numbers of shortest paths (aka sigmas)
            KRR pathCount = UZL.R(new double[nodeCount]);
            KRR predecessors = UZL.R((object[])new KRA[nodeCount]);
            KRR dependency = UZL.R(new double[nodeCount]);
            // the temp shortest path values (aka pie)
            KRR distance = UZL.R(new double[nodeCount]);
            // whether a node has been visited
            KRR settled = UZL.R(new bool[nodeCount]);
            // store nodes here for Dijkstra
            CFL queue = new CFL(graph);

            // One full search and one backward pass run per source. The queue object is shared
            // across all sources and reset for each one.
            for (IRR sources = graph.CA(); sources.Q; sources.P())
            {
                VAR startNode = sources.IR;
                DXR stack = new KRA();

                for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
                {
                    VAR node = nodes.IR;
                    predecessors.D(node, new KRA());
                    dependency.Q(node, 0d);
                    pathCount.Q(node, 0d);
                    // double.MaxValue acts as the unreached marker. Any finite length compares
                    // below it, so the first relaxation of a node always takes the "shorter"
                    // branch.
                    distance.Q(node, double.MaxValue);
                    settled.Z(node, false);
                }

                // * initial settings for Dijkstra start here *
                distance.Q(startNode, 0d);
                pathCount.Q(startNode, 1d);
                // The source is settled at once and never enters the queue. Its neighbours are
                // seeded directly by the two loops below.
                settled.Z(startNode, true);
                // queue.T() runs before any node of the new source is inserted, so entries left
                // from the previous source never take part in this search.
                queue.T();
                for (OXR edge = startNode.OR; edge != null; edge = edge.AR)
                {
                    VAR target = edge.P;
                    // The helper replaces any weight below tf with 1. Zero and negative weights
                    // therefore never produce zero-length or negative steps.
                    double length = PNR.R(edgeWeights, edge);
                    // An infinite or NaN seed length throws here, before it can become a distance.
                    PNR.R(length, target);
                    double oldDistance = distance.G(target);
                    // A length within tf of the current label counts as an equally short path. For
                    // example, labels 5.00003 and 5.00008 tie, so the source joins the
                    // predecessors and the distance stays 5.00003.
                    if (System.Math.Abs(length - oldDistance) < tf)
                    {
                        // add startNode to the set of predecessors of target
                        ((DRA)predecessors.O(target)).K(startNode);
                    }
                    else if (length < oldDistance)
                    {
                        // A strictly shorter length lowers the label, inserts or repositions the
                        // target in the queue, and resets its predecessors to just the source.
                        distance.Q(target, length);
                        PNR.R(queue, target, length);
                        DRA temp = (DRA)predecessors.O(target);
                        temp.Clear();
                        temp.K(startNode);
                    }
                }
                // The same seeding for incoming edges, used in undirected mode.
                if (!directed)
                {
                    // In undirected mode, the edges in the source's second list are seeded too.
                    // The neighbour is taken from each edge's Q end.
                    for (OXR edge = startNode.KR; edge != null; edge = edge.LR)
                    {
                        VAR source = edge.Q;
                        double length = PNR.R(edgeWeights, edge);
                        PNR.R(length, source);
                        double oldDistance = distance.G(source);
                        if (System.Math.Abs(length - oldDistance) < tf)
                        {
                            ((DRA)predecessors.O(source)).K(startNode);
                        }
                        else if (length < oldDistance)
                        {
                            distance.Q(source, length);
                            PNR.R(queue, source, length);
                            DRA temp = (DRA)predecessors.O(source);
                            temp.Clear();
                            temp.K(startNode);
                        }
                    }
                }
                // The source is pushed first, so it sits at the bottom of the stack and is handled
                // last in the backward pass.
                stack.K(startNode);
                // * initial settings for Dijkstra end here *

                // Dijkstra proper
                while (!queue.U)
                {
                    // Each node taken from the queue is pushed and settled. Settled nodes are
                    // skipped by every later relaxation, so its distance and predecessor list are
                    // fixed from here on.
                    VAR node = queue.I();
                    double nodeDistance = distance.G(node);
                    stack.K(node);
                    settled.Z(node, true);

                    // the number of shortest paths is the sum over all predecessors
                    DXR nodePredecessors = (DXR)predecessors.O(node);
                    // Paths are summed when a node settles, not during relaxation. A predecessor
                    // list can be cleared when a shorter path appears, and only the list that
                    // survives should count. For example, predecessors with 2 and 3 paths give
                    // this node 5.
                    for (int i = nodePredecessors.Count; i != 0; i--)
                    {
                        pathCount.Q(node, pathCount.G(node) + pathCount.G((VAR)nodePredecessors.UA(i - 1)));
                    }
                    // The sum is checked once, after all predecessors have been added.
                    PNR.R(pathCount.G(node), node);

                    for (OXR edge = node.OR; edge != null; edge = edge.AR)
                    {
                        VAR target = edge.P;
                        // Settled targets are skipped. This keeps their labels and predecessor
                        // lists frozen after they have been pushed onto the stack.
                        if (settled.K(target))
                        {
                            continue;
                        }
                        double oldDistance = distance.G(target);
                        // Every length is at least tf, so relaxing through node never yields a
                        // label below node's own distance.
                        double newDistance = nodeDistance + PNR.R(edgeWeights, edge);
                        PNR.R(newDistance, node);
                        // Ties use the same tf tolerance as the seeding loops. node becomes an
                        // additional predecessor, and the target's label and queue position stay
                        // unchanged.
                        if (System.Math.Abs(newDistance - oldDistance) < tf)
                        {
                            // another shortest path, add node to the predecessors of target
                            ((DRA)predecessors.O(target)).K(node);
                        }
                        else if (newDistance < oldDistance)
                        {
                            // node becomes the only predecessor. Any predecessors kept under the
                            // old, longer label are discarded, together with the paths they would
                            // have added.
                            distance.Q(target, newDistance);
                            PNR.R(queue, target, newDistance);
                            // node becomes the single predecessor of target
                            DRA temp = (DRA)predecessors.O(target);
                            temp.Clear();
                            temp.K(node);
                        }
                    }

                    // and now the same thing for undirected graphs
                    if (!directed)
                    {
                        // The undirected pass repeats the relaxation over node's second edge list,
                        // reaching each neighbour through the edge's Q end.
                        for (OXR edge = node.KR; edge != null; edge = edge.LR)
                        {
                            VAR source = edge.Q;
                            if (settled.K(source))
                            {
                                continue;
                            }
                            double oldDistance = distance.G(source);
                            double newDistance = nodeDistance + PNR.R(edgeWeights, edge);
                            PNR.R(newDistance, node);
                            if (System.Math.Abs(newDistance - oldDistance) < tf)
                            {
                                ((DRA)predecessors.O(source)).K(node);
                            }
                            else if (newDistance < oldDistance)
                            {
                                distance.Q(source, newDistance);
                                PNR.R(queue, source, newDistance);
                                DRA temp = (DRA)predecessors.O(source);
                                temp.Clear();
                                temp.K(node);
                            }
                        }
                    }
                }

                // The stack holds nodes in settle order, which is nondecreasing distance.
                // Unwinding from the last index therefore reaches each node only after every node
                // whose predecessors include it.
                while (!stack.P)
                {
                    VAR currentNode = (VAR)stack.SA(stack.Count - 1);
                    DXR temp3 = (DXR)predecessors.O(currentNode);

                    // distribute dependencies to all predecessors of currentNode
                    for (int dependencyLength = temp3.Count; dependencyLength != 0; dependencyLength--)
                    {
                        VAR predecessorNode = (VAR)temp3.UA(dependencyLength - 1);
                        // This is the same Brandes update as the BFS version. A node reached along
                        // two tied paths of 1 path each passes half of (1 + its dependency) to
                        // each predecessor.
                        double newOne = dependency.G(predecessorNode) + pathCount.G(predecessorNode) *
                                (1d + dependency.G(currentNode)) / pathCount.G(currentNode);
                        PNR.R(newOne, predecessorNode);
                        dependency.Q(predecessorNode, newOne);
                    }

                    // Only non-source nodes receive the source's dependency, because the source's
                    // own value sums over all the nodes it reaches.
                    if (currentNode != startNode)
                    {
                        double value = centrality.G(currentNode) + dependency.G(currentNode);
                        PNR.R(value, currentNode);
                        centrality.Q(currentNode, value);
                    }
                }
            }
        }

        // edge centrality for unweighted graphs
        protected internal static void R(
            zaldaNia.jalsaTro.Algorithms.Graph graph,
            NXR edgeCentrality,
            bool directed)
        {
            // With graph.LA at zero there is nothing to visit and edgeCentrality is left as it is.
            if (graph.LA == 0)
            {
                return;
            }
            // Unlike the node-only versions, predecessor lists here store the edges used to reach
            // a node. The node at the far end is recovered from each edge in the backward pass.
            int nodeCount = graph.RA;
            KRR pathCount = UZL.R(new double[nodeCount]);
            KRR distance = UZL.R(new int[nodeCount]);
            // predecessor edges
            KRR predecessors = UZL.R((object[])new KRA[nodeCount]);
            // edgeDependency is an edge map sized by graph.LA, created through UZL.L rather than
            // the node-map factory UZL.R.
            NXR edgeDependency = UZL.L(new double[graph.LA]);
            KRR dependency = UZL.R(new double[nodeCount]);

            // traversal of all nodes in the graph
            for (IRR sources = graph.CA(); sources.Q; sources.P())
            {
                VAR startNode = sources.IR;
                DXR stack = new KRA();

                // * initial settings for BFS start here *
                for (PXR edges = graph.GA(); edges.Q; edges.P())
                {
                    // Each edge's dependency is reset for the new source before the search starts.
                    edgeDependency.Q(edges.UR, 0d);
                }
                for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
                {
                    VAR node = nodes.IR;
                    predecessors.D(node, new KRA());
                    dependency.Q(node, 0d);
                    if (node == startNode)
                    {
                        pathCount.Q(node, 1d);
                        distance.P(node, 0);
                    }
                    else
                    {
                        pathCount.Q(node, 0d);
                        distance.P(node, -1);
                    }
                }
                // * initial settings for BFS end here *

                ZLA queue = new ZLA(nodeCount);
                queue.R(startNode);
                while (!queue.L())
                {
                    VAR current = (VAR)queue.W();
                    stack.K(current);

                    for (OXR n = current.OR; n != null; n = n.AR)
                    {
                        VAR nVar1 = n.P;
                        // An unreached node is enqueued one level beyond current, exactly as in
                        // the node-only BFS.
                        if (distance.F(nVar1) < 0)
                        {
                            queue.R(nVar1);
                            distance.P(nVar1, distance.F(current) + 1);
                        }

                        // look through the shortest paths in adjacent nodes
                        if (distance.F(nVar1) == distance.F(current) + 1)
                        {
                            // If the path-count sum becomes infinite it exceeds double.MaxValue
                            // and throws.
                            if (pathCount.G(nVar1) + pathCount.G(current) > double.MaxValue)
                            {
                                throw new System.ArithmeticException("Number of Paths between " + startNode +
                                    " and " + nVar1 + " overflows double");
                            }

                            // sigma(nVar1) += sigma(current). current is final because it was
                            // dequeued after all of its own predecessors.
                            pathCount.Q(nVar1, pathCount.G(nVar1) + pathCount.G(current));

                            // add the edge to the predecessors of nVar1
                            KRA temp = (KRA)predecessors.O(nVar1);
                            // The edge is stored, not just the node. Parallel edges between the
                            // same two nodes therefore stay distinct, and each receives its own
                            // share.
                            temp.K(n);
                            predecessors.D(nVar1, temp);
                        }
                    }

                    // and now the same thing for undirected graphs
                    if (!directed)
                    {
                        // In undirected mode, edges in current's second list are also followed,
                        // toward their Q end.
                        for (OXR ns = current.KR; ns != null; ns = ns.LR)
                        {
                            VAR nsVar2 = ns.Q;
                            if (distance.F(nsVar2) < 0)
                            {
                                queue.R(nsVar2);
                                distance.P(nsVar2, distance.F(current) + 1);
                            }

                            if (distance.F(nsVar2) == distance.F(current) + 1)
                            {
                                if (pathCount.G(nsVar2) + pathCount.G(current) > double.MaxValue)
                                {
                                    throw new System.ArithmeticException("Number of Paths between " + startNode +
                                        " and " + nsVar2 + " overflows double");
                                }

                                pathCount.Q(nsVar2, pathCount.G(nsVar2) + pathCount.G(current));

                                KRA temp = (KRA)predecessors.O(nsVar2);
                                temp.K(ns);
                                predecessors.D(nsVar2, temp);
                            }
                        }
                    }
                }

                // now begin to count betweenness centrality measure for all edges
                while (!stack.P)
                {
                    // Nodes are handled from the last index backward, farthest first, so each
                    // node's dependency is complete before it is distributed.
                    VAR node = (VAR)stack.SA(stack.Count - 1);
                    DXR temp2 = (DXR)predecessors.O(node);

                    // distribute dependencies to all predecessors of node
                    for (int dependencyLength = temp2.Count - 1; dependencyLength >= 0; dependencyLength--)
                    {
                        // Predecessor edges are read from the end of the list, and predecessorNode
                        // is taken from the edge via H.
                        OXR edge = (OXR)temp2.UA(dependencyLength);
                        VAR predecessorNode = edge.H(node);
                        // This update divides before multiplying, unlike the node-only versions.
                        // The result is the same up to rounding.
                        dependency.Q(predecessorNode, dependency.G(predecessorNode) +
                                pathCount.G(predecessorNode) / pathCount.G(node) * (dependency.G(node) + 1d));
                        // The edge's share for this source is the same term just added to its tail
                        // node. In the chain a->b->c with source a, edge b->c gets 1 * (0 + 1) = 1
                        // and edge a->b gets 1 * (1 + 1) = 2.
                        edgeDependency.Q(edge, pathCount.G(predecessorNode) / pathCount.G(node) *
                                (dependency.G(node) + 1d));
                        // No edge is excluded here. Even edges leaving the source receive their
                        // share, unlike the source node in the node versions.
                        edgeCentrality.Q(edge, edgeCentrality.G(edge) + edgeDependency.G(edge));
                    }
                }
            }
        }

        // edge centrality for weighted graphs
        protected internal static void R(
            zaldaNia.jalsaTro.Algorithms.Graph graph,
            NXR edgeCentrality,
            BXR edgeWeights,
            bool directed)
        {
            // An early return when graph.LA is zero, leaving edgeCentrality unchanged.
            if (graph.LA == 0)
            {
                return;
            }
            // a value close to zero
            double epsilon = 0.01;
            // Ties in this method use epsilon 0.01, much looser than tf. Labels 2.004 and 2.0
            // count as equal here, but would not in the weighted node-only method.
            int nodeCount = graph.RA;
            KRR pathCount = UZL.R(new double[nodeCount]);
            // distance holds final labels, copied from tentativeDistance when a node settles.
            // tentativeDistance holds the labels that relaxation lowers.
            KRR distance = UZL.R(new double[nodeCount]);
            // predecessor edges
            KRR predecessors = UZL.R((object[])new KRA[nodeCount]);
            // the preliminary shortest path values (aka pie)
            KRR tentativeDistance = UZL.R(new double[nodeCount]);
            // the visiting flags of yet processed nodes
            KRR visited = UZL.R(new bool[nodeCount]);
            KRR dependency = UZL.R(new double[nodeCount]);
            NXR edgeDependency = UZL.L(new double[graph.LA]);
            // the queue which stores nodes to be processed for Dijkstra
            CFL queue = new CFL(graph);

            // One search plus one backward pass runs per source, and edgeCentrality accumulates
            // over all of them.
            for (IRR sources = graph.CA(); sources.Q; sources.P())
            {
                VAR startNode = sources.IR;
                DXR stack = new KRA();

                for (PXR edges = graph.GA(); edges.Q; edges.P())
                {
                    edgeDependency.Q(edges.UR, 0d);
                }
                for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
                {
                    VAR node = nodes.IR;
                    predecessors.D(node, new KRA());
                    dependency.Q(node, 0d);
                    // The source is marked visited and given distance 0. Its tentative label is
                    // not reset, but visited nodes are skipped during relaxation.
                    if (node == startNode)
                    {
                        pathCount.Q(node, 1d);
                        distance.Q(node, 0d);
                        visited.Z(node, true);
                    }
                    else
                    {
                        visited.Z(node, false);
                        pathCount.Q(node, 0d);
                        distance.Q(node, double.MaxValue);
                        // Non-source tentative labels start at MaxValue, so the first real length
                        // always takes the shorter-path branch.
                        tentativeDistance.Q(node, double.MaxValue);
                    }
                }

                // queue.T() runs before the new source's neighbours are inserted.
                queue.T();
                // for every edge leaving the start node
                for (OXR adjEdgeIter = startNode.OR; adjEdgeIter != null; adjEdgeIter = adjEdgeIter.AR)
                {
                    VAR edgeTarget = adjEdgeIter.P;
                    // An infinite raw weight on an edge leaving the source throws before it is
                    // turned into a length.
                    if (edgeWeights.G(adjEdgeIter) == double.PositiveInfinity)
                    {
                        throw new System.ArithmeticException("Edge weight between " + startNode +
                            " and " + edgeTarget + " overflows double");
                    }
                    // The helper maps weights below tf to 1, so every step has positive length.
                    double length = PNR.R(edgeWeights, adjEdgeIter);
                    double oldDistance = tentativeDistance.G(edgeTarget);
                    // The list is fetched before the branch and written back afterwards on every
                    // path, including when neither branch changes it.
                    KRA temp = (KRA)predecessors.O(edgeTarget);
                    // Within epsilon counts as an equally short path, so the edge is added
                    // alongside the existing predecessor edges.
                    if (System.Math.Abs(length - oldDistance) < epsilon)
                    {
                        temp.K(adjEdgeIter);
                    }
                    else if (length < oldDistance)
                    {
                        // A shorter seed length lowers the label, inserts or updates the queue
                        // entry, and resets the predecessors to this edge.
                        tentativeDistance.Q(edgeTarget, length);
                        PNR.R(queue, edgeTarget, length);
                        temp.Clear();
                        temp.K(adjEdgeIter);
                    }
                    predecessors.D(edgeTarget, temp);
                }

                // and now the same thing for undirected edges
                if (!directed)
                {
                    // In undirected mode, the source's second edge list is seeded the same way,
                    // reaching each edge's Q end. This loop has no infinite-weight check.
                    for (OXR edgeItr = startNode.KR; edgeItr != null; edgeItr = edgeItr.LR)
                    {
                        VAR x = edgeItr.Q;
                        double length = PNR.R(edgeWeights, edgeItr);
                        double oldDistance = tentativeDistance.G(x);
                        KRA temp = (KRA)predecessors.O(x);
                        if (System.Math.Abs(length - oldDistance) < epsilon)
                        {
                            temp.K(edgeItr);
                        }
                        else if (length < oldDistance)
                        {
                            tentativeDistance.Q(x, length);
                            PNR.R(queue, x, length);
                            temp.Clear();
                            temp.K(edgeItr);
                        }
                        predecessors.D(x, temp);
                    }
                }
                // The source goes onto the stack first, so it is unwound last.
                stack.K(startNode);

                // until all nodes processed
                while (!queue.U)
                {
                    // Each node taken from the queue is pushed, given its final distance and
                    // marked visited. Later relaxations never revisit it.
                    VAR y = queue.I();
                    stack.K(y);
                    // Relaxations from y read this final distance rather than the tentative label.
                    distance.Q(y, tentativeDistance.G(y));
                    visited.Z(y, true);

                    DXR yPredecessors = (DXR)predecessors.O(y);
                    for (int i = yPredecessors.Count - 1; i >= 0; i--)
                    {
                        // Path counts are summed at settle time over the tail ends of the
                        // surviving predecessor edges. For example, two edges from nodes with 1
                        // and 4 paths give y 5.
                        pathCount.Q(y, pathCount.G(y) + pathCount.G(((OXR)yPredecessors.UA(i)).H(y)));
                    }
                    // Here overflow is detected after the sum by comparing with infinity, rather
                    // than before each addition.
                    if (pathCount.G(y) == double.PositiveInfinity)
                    {
                        throw new System.ArithmeticException("Number of Paths between "
                            + startNode + " and " + y + " overflows double");
                    }

                    for (OXR edge = y.OR; edge != null; edge = edge.AR)
                    {
                        VAR x = edge.P;
                        // Visited targets are skipped, which keeps their predecessor lists fixed
                        // once they have been stacked.
                        if (visited.K(x))
                        {
                            continue;
                        }
                        // The candidate label is y's final distance plus the step length.
                        double k = distance.G(y) + PNR.R(edgeWeights, edge);
                        double oldDistance = tentativeDistance.G(x);
                        // An infinite candidate throws with a message naming y, the node being
                        // expanded.
                        if (k == double.PositiveInfinity)
                        {
                            throw new System.ArithmeticException("Distance between "
                                + startNode + " and " + y + " overflows double");
                        }

                        // An equal-within-epsilon candidate adds this edge as another predecessor
                        // and leaves the label and queue position alone.
                        if (System.Math.Abs(k - oldDistance) < epsilon)
                        {
                            // another shortest path, add the edge to the predecessors of x
                            KRA temp = (KRA)predecessors.O(x);
                            temp.K(edge);
                            predecessors.D(x, temp);
                        }
                        else if (k < oldDistance)
                        {
                            // A shorter candidate lowers the label, updates the queue with it and
                            // makes this edge the sole predecessor.
                            tentativeDistance.Q(x, k);
                            PNR.R(queue, x, tentativeDistance.G(x));
                            // the edge becomes the single predecessor
                            KRA temp = (KRA)predecessors.O(x);
                            temp.Clear();
                            temp.K(edge);
                            predecessors.D(x, temp);
                        }
                    }

                    if (!directed)
                    {
                        // In undirected mode, edges in y's second list are relaxed toward their Q
                        // end under the same rules.
                        for (OXR edge = y.KR; edge != null; edge = edge.LR)
                        {
                            VAR x = edge.Q;
                            if (visited.K(x))
                            {
                                continue;
                            }
                            double k = distance.G(y) + PNR.R(edgeWeights, edge);
                            double oldDistance = tentativeDistance.G(x);
                            if (k == double.PositiveInfinity)
                            {
                                throw new System.ArithmeticException("Distance between "
                                    + startNode + " and " + y + " overflows double");
                            }

                            if (System.Math.Abs(k - oldDistance) < epsilon)
                            {
                                KRA temp = (KRA)predecessors.O(x);
                                temp.K(edge);
                                predecessors.D(x, temp);
                            }
                            else if (k < oldDistance)
                            {
                                tentativeDistance.Q(x, k);
                                PNR.R(queue, x, tentativeDistance.G(x));
                                KRA temp = (KRA)predecessors.O(x);
                                temp.Clear();
                                temp.K(edge);
                                predecessors.D(x, temp);
                            }
                        }
                    }
                }

                // Nodes are unwound from the last index, which is in reverse settle order.
                while (!stack.P)
                {
                    VAR currentNode = (VAR)stack.SA(stack.Count - 1);
                    DXR nodePredecessors = (DXR)predecessors.O(currentNode);

                    // distribute dependencies to all predecessors
                    for (int dependencyLength = nodePredecessors.Count - 1; dependencyLength >= 0; dependencyLength--)
                    {
                        OXR currentEdge = (OXR)nodePredecessors.UA(dependencyLength);
                        VAR predecessorNode = currentEdge.H(currentNode);

                        // delta(p) += sigma(p) / sigma(w) * (delta(w) + 1), accumulated on the
                        // predecessor node.
                        dependency.Q(predecessorNode, dependency.G(predecessorNode) +
                                pathCount.G(predecessorNode) / pathCount.G(currentNode) *
                                (dependency.G(currentNode) + 1d));

                        // The predecessor edge's share is stored for this source and then added to
                        // its running total.
                        edgeDependency.Q(currentEdge, pathCount.G(predecessorNode) / pathCount.G(currentNode) *
                                (dependency.G(currentNode) + 1d));
                        // Each edge appears in at most one node's predecessor list per source, so
                        // it is credited once per source.
                        edgeCentrality.Q(currentEdge, edgeCentrality.G(currentEdge) + edgeDependency.G(currentEdge));
                    }
                }
            }
        }

        // node and edge centrality for unweighted graphs
        protected internal static void R(
            zaldaNia.jalsaTro.Algorithms.Graph graph,
            KRR centrality,
            NXR edgeCentrality,
            bool directed)
        {
            // Returns at once when graph.LA is zero, leaving both maps unchanged.
            if (graph.LA == 0)
            {
                return;
            }
            int nodeCount = graph.RA;
            KRR pathCount = UZL.R(new double[nodeCount]);
            KRR distance = UZL.R(new int[nodeCount]);
            // predecessor edges
            KRR predecessors = UZL.R((object[])new KRA[nodeCount]);
            KRR dependency = UZL.R(new double[nodeCount]);
            NXR edgeDependency = UZL.L(new double[graph.LA]);
            // pathDependency gets the same update as dependency, with the operations in a
            // different order. It is the value used for the edge shares.
            KRR pathDependency = UZL.R(new double[nodeCount]);

            // for all nodes in the graph
            for (IRR sources = graph.CA(); sources.Q; sources.P())
            {
                // Every node is a BFS source once. Both centrality maps accumulate across sources.
                VAR startNode = sources.IR;
                DXR stack = new KRA();

                // * initial settings for BFS start here *
                for (PXR edges = graph.GA(); edges.Q; edges.P())
                {
                    // Edge dependencies are zeroed for the new source.
                    edgeDependency.Q(edges.UR, 0d);
                }
                for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
                {
                    VAR node = nodes.IR;
                    predecessors.D(node, new KRA());
                    dependency.Q(node, 0d);
                    // pathDependency is zeroed together with dependency, so the two start equal
                    // for every source.
                    pathDependency.Q(node, 0d);
                    if (node == startNode)
                    {
                        pathCount.Q(node, 1d);
                        distance.P(node, 0);
                    }
                    else
                    {
                        pathCount.Q(node, 0d);
                        distance.P(node, -1);
                    }
                }
                // * initial settings for BFS end here *

                ZLA queue = new ZLA(nodeCount);
                // The BFS dequeues in nondecreasing distance order, which gives the stack the
                // order the backward pass needs.
                queue.R(startNode);
                while (!queue.L())
                {
                    VAR current = (VAR)queue.W();
                    stack.K(current);

                    // for every edge going forwards
                    for (OXR n = current.OR; n != null; n = n.AR)
                    {
                        VAR successor = n.P;
                        if (distance.F(successor) < 0)
                        {
                            queue.R(successor);
                            distance.P(successor, distance.F(current) + 1);
                        }
                        // Only edges one level deeper add paths and a predecessor edge. Edges
                        // within a level or going back a level are ignored.
                        if (distance.F(successor) == distance.F(current) + 1)
                        {
                            if (pathCount.G(successor) + pathCount.G(current) > double.MaxValue)
                            {
                                throw new System.ArithmeticException("Number of Paths between " + startNode +
                                        " and " + successor + " overflows double");
                            }

                            pathCount.Q(successor, pathCount.G(successor) + pathCount.G(current));

                            KRA temp = (KRA)predecessors.O(successor);
                            // The edge itself is recorded, so parallel edges each receive their
                            // own share later.
                            temp.K(n);
                            predecessors.D(successor, temp);
                        }
                    }

                    // and now the same thing for undirected edges
                    if (!directed)
                    {
                        // When undirected, current's second edge list is followed as well, toward
                        // each edge's Q end.
                        for (OXR s = current.KR; s != null; s = s.LR)
                        {
                            VAR successor = s.Q;
                            if (distance.F(successor) < 0)
                            {
                                queue.R(successor);
                                distance.P(successor, distance.F(current) + 1);
                            }
                            if (distance.F(successor) == distance.F(current) + 1)
                            {
                                if (pathCount.G(successor) + pathCount.G(current) > double.MaxValue)
                                {
                                    throw new System.ArithmeticException("Number of Paths between " + startNode +
                                            " and " + successor + " overflows double");
                                }

                                pathCount.Q(successor, pathCount.G(successor) + pathCount.G(current));

                                KRA temp = (KRA)predecessors.O(successor);
                                temp.K(s);
                                predecessors.D(successor, temp);
                            }
                        }
                    }
                }

                while (!stack.P)
                {
                    // The farthest remaining node is handled first, so its dependency is final.
                    VAR node = (VAR)stack.SA(stack.Count - 1);
                    DXR myPredecessors = (DXR)predecessors.O(node);

                    for (int myPredecessorsSize = myPredecessors.Count - 1; myPredecessorsSize >= 0; myPredecessorsSize--)
                    {
                        // predecessorNode is obtained from the predecessor edge via H.
                        OXR currentEdge = (OXR)myPredecessors.UA(myPredecessorsSize);
                        VAR predecessorNode = currentEdge.H(node);

                        // This is the node dependency, multiplied before dividing, and it throws
                        // if it becomes infinite.
                        double value = dependency.G(predecessorNode) + pathCount.G(predecessorNode) *
                                (1d + dependency.G(node)) / pathCount.G(node);
                        if (value == double.PositiveInfinity)
                        {
                            throw new System.ArithmeticException("Centrality index of " + predecessorNode + " too high");
                        }
                        dependency.Q(predecessorNode, value);

                        // Same recurrence as the line above, but dividing first. For example,
                        // sigma(p) = 1, sigma(w) = 2, pathDependency(w) = 1 adds 1 / 2 * 2 = 1.
                        pathDependency.Q(predecessorNode, pathDependency.G(predecessorNode) +
                                pathCount.G(predecessorNode) / pathCount.G(node) * (pathDependency.G(node) + 1d));

                        // The edge share uses pathDependency, so it equals the amount just added
                        // to predecessorNode.
                        edgeDependency.Q(currentEdge, pathCount.G(predecessorNode) / pathCount.G(node) *
                                (pathDependency.G(node) + 1d));

                        // The edge total is not checked for infinity.
                        edgeCentrality.Q(currentEdge, edgeCentrality.G(currentEdge) + edgeDependency.G(currentEdge));
                    }

                    // Node scores skip the source, while edge scores above credit every
                    // predecessor edge.
                    if (node != startNode)
                    {
                        double value = centrality.G(node) + dependency.G(node);
                        if (value == double.PositiveInfinity)
                        {
                            throw new System.ArithmeticException("Centrality index of " + node + " too high");
                        }
                        centrality.Q(node, value);
                    }
                }
            }
        }

        // node and edge centrality for weighted graphs
        protected internal static void R(
            zaldaNia.jalsaTro.Algorithms.Graph graph,
            KRR centrality,
            NXR edgeCentrality,
            BXR edgeWeights,
            bool directed)
        {
            // Exits early when graph.LA is zero.
            if (graph.LA == 0)
            {
                return;
            }
            // a value close to zero
            double epsilon = 0.01;
            // epsilon 0.01 is the tie tolerance for the whole search. It is wider than tf, which
            // only governs short weights.
            int nodeCount = graph.RA;
            KRR pathCount = UZL.R(new double[nodeCount]);
            KRR distance = UZL.R(new double[nodeCount]);
            // predecessor edges
            KRR predecessors = UZL.R((object[])new KRA[nodeCount]);
            KRR dependency = UZL.R(new double[nodeCount]);
            // Tentative labels are lowered during relaxation. distance receives a node's final
            // label when it settles.
            KRR tentativeDistance = UZL.R(new double[nodeCount]);
            KRR visited = UZL.R(new bool[nodeCount]);
            KRR pathDependency = UZL.R(new double[nodeCount]);
            NXR edgeDependency = UZL.L(new double[graph.LA]);
            // for Dijkstra
            CFL queue = new CFL(graph);

            // In this method the variable named current is the source of the search, not the node
            // being expanded.
            for (IRR sources = graph.CA(); sources.Q; sources.P())
            {
                VAR current = sources.IR;
                // a stack is stored here, the nodes are ordered by their distance from the
                // start node of each iteration
                DXR stack = new KRA();

                for (PXR edges = graph.GA(); edges.Q; edges.P())
                {
                    edgeDependency.Q(edges.UR, 0d);
                }
                for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
                {
                    VAR node = nodes.IR;
                    predecessors.D(node, new KRA());
                    dependency.Q(node, 0d);
                    pathDependency.Q(node, 0d);
                    // The source starts with one path, distance 0, and visited set. All other
                    // nodes start unreached at MaxValue.
                    if (node == current)
                    {
                        pathCount.Q(node, 1d);
                        distance.Q(node, 0d);
                        visited.Z(node, true);
                    }
                    else
                    {
                        visited.Z(node, false);
                        pathCount.Q(node, 0d);
                        distance.Q(node, double.MaxValue);
                        tentativeDistance.Q(node, double.MaxValue);
                    }
                }

                // The shared queue is reset before this source's neighbours are inserted.
                queue.T();
                // for every edge adjacent to current node current
                for (OXR adjEdge = current.OR; adjEdge != null; adjEdge = adjEdge.AR)
                {
                    VAR edgeTarget = adjEdge.P;
                    // An infinite raw weight on an edge leaving the source throws here.
                    if (edgeWeights.G(adjEdge) == double.PositiveInfinity)
                    {
                        throw new System.ArithmeticException("Edge weight between " + current +
                            " and " + edgeTarget + " overflows double");
                    }
                    double length = PNR.R(edgeWeights, adjEdge);
                    double oldDistance = tentativeDistance.G(edgeTarget);
                    // The predecessor list is loaded and then stored back after the tie or
                    // shorter-path decision.
                    KRA temp = (KRA)predecessors.O(edgeTarget);
                    if (System.Math.Abs(length - oldDistance) < epsilon)
                    {
                        temp.K(adjEdge);
                    }
                    else if (length < oldDistance)
                    {
                        tentativeDistance.Q(edgeTarget, length);
                        PNR.R(queue, edgeTarget, length);
                        temp.Clear();
                        temp.K(adjEdge);
                    }
                    predecessors.D(edgeTarget, temp);
                }

                // and now the same thing for undirected edges
                if (!directed)
                {
                    // In undirected mode, the source's second edge list seeds each edge's Q end.
                    // There is no infinite-weight check on this loop.
                    for (OXR edgeItr = current.KR; edgeItr != null; edgeItr = edgeItr.LR)
                    {
                        VAR target = edgeItr.Q;
                        double length = PNR.R(edgeWeights, edgeItr);
                        double oldDistance = tentativeDistance.G(target);
                        KRA temp = (KRA)predecessors.O(target);
                        if (System.Math.Abs(length - oldDistance) < epsilon)
                        {
                            temp.K(edgeItr);
                        }
                        else if (length < oldDistance)
                        {
                            tentativeDistance.Q(target, length);
                            PNR.R(queue, target, length);
                            temp.Clear();
                            temp.K(edgeItr);
                        }
                        predecessors.D(target, temp);
                    }
                }
                // The source is pushed first, so it is unwound last.
                stack.K(current);

                // now repeat until all nodes visited
                while (!queue.U)
                {
                    // The node taken from the queue is pushed, given its final distance and marked
                    // visited.
                    VAR y = queue.I();
                    stack.K(y);
                    // Later relaxations from y read this final value.
                    distance.Q(y, tentativeDistance.G(y));
                    visited.Z(y, true);

                    DXR yPredecessors = (DXR)predecessors.O(y);
                    // Path counts are summed once, at settle time, over the surviving predecessor
                    // edges. Edges dropped earlier by a shorter path are not counted.
                    for (int i = yPredecessors.Count - 1; i >= 0; i--)
                    {
                        pathCount.Q(y, pathCount.G(y) + pathCount.G(((OXR)yPredecessors.UA(i)).H(y)));
                    }
                    // An infinite count throws, naming the source and y.
                    if (pathCount.G(y) == double.PositiveInfinity)
                    {
                        throw new System.ArithmeticException("Number of Paths between " + current +
                            " and " + y + " overflows double");
                    }

                    // look through edge list of this node y for node x
                    for (OXR edge = y.OR; edge != null; edge = edge.AR)
                    {
                        // x is the target of the edge
                        VAR x = edge.P;
                        if (visited.K(x))
                        {
                            continue;
                        }
                        // The candidate distance is y's final label plus the length returned by
                        // the helper.
                        double d = distance.G(y) + PNR.R(edgeWeights, edge);
                        double oldDistance = tentativeDistance.G(x);
                        if (d == double.PositiveInfinity)
                        {
                            throw new System.ArithmeticException("Distance between " + current +
                                " and " + y + " overflows double");
                        }

                        // A candidate within epsilon of the label keeps the label and adds the
                        // edge as another shortest-path predecessor.
                        if (System.Math.Abs(d - oldDistance) < epsilon)
                        {
                            // found another shortest path
                            KRA temp = (KRA)predecessors.O(x);
                            temp.K(edge);
                            predecessors.D(x, temp);
                        }
                        else if (d < oldDistance)
                        {
                            // update the shortest distance between start node and x
                            tentativeDistance.Q(x, d);
                            // The queue receives the lowered label, either as a new entry or as an
                            // update.
                            PNR.R(queue, x, tentativeDistance.G(x));
                            KRA temp = (KRA)predecessors.O(x);
                            temp.Clear();
                            temp.K(edge);
                            predecessors.D(x, temp);
                        }
                    }

                    // and now the same thing for undirected edges
                    if (!directed)
                    {
                        // In undirected mode, y's second edge list is relaxed under the same rules
                        // toward each edge's Q end.
                        for (OXR reverseEdge = y.KR; reverseEdge != null; reverseEdge = reverseEdge.LR)
                        {
                            VAR reverseEdgeSource = reverseEdge.Q;
                            if (visited.K(reverseEdgeSource))
                            {
                                continue;
                            }
                            // An infinite candidate throws, naming y as the node being expanded.
                            double newOne = distance.G(y) + PNR.R(edgeWeights, reverseEdge);
                            double oldDistance = tentativeDistance.G(reverseEdgeSource);
                            if (newOne == double.PositiveInfinity)
                            {
                                throw new System.ArithmeticException("Distance between " + current +
                                    " and " + y + " overflows double");
                            }

                            if (System.Math.Abs(newOne - oldDistance) < epsilon)
                            {
                                KRA temp = (KRA)predecessors.O(reverseEdgeSource);
                                temp.K(reverseEdge);
                                predecessors.D(reverseEdgeSource, temp);
                            }
                            else if (newOne < oldDistance)
                            {
                                tentativeDistance.Q(reverseEdgeSource, newOne);
                                PNR.R(queue, reverseEdgeSource, tentativeDistance.G(reverseEdgeSource));
                                KRA temp = (KRA)predecessors.O(reverseEdgeSource);
                                temp.Clear();
                                temp.K(reverseEdge);
                                predecessors.D(reverseEdgeSource, temp);
                            }
                        }
                    }
                }

                // until stack is empty
                while (!stack.P)
                {
                    // Nodes are unwound from the last index, in reverse settle order.
                    VAR currentNode = (VAR)stack.SA(stack.Count - 1);
                    DXR nodePredecessors = (DXR)predecessors.O(currentNode);

                    // distribute dependencies to all predecessors
                    for (int myPredecessorsSize = nodePredecessors.Count - 1; myPredecessorsSize >= 0; myPredecessorsSize--)
                    {
                        OXR predecessorEdge = (OXR)nodePredecessors.UA(myPredecessorsSize);
                        VAR predecessorEdgeSourceNode = predecessorEdge.H(currentNode);

                        // This is the Brandes node dependency. An infinite result throws before it
                        // is stored.
                        double value = dependency.G(predecessorEdgeSourceNode) + pathCount.G(predecessorEdgeSourceNode) *
                                (1d + dependency.G(currentNode)) / pathCount.G(currentNode);
                        if (value == double.PositiveInfinity)
                        {
                            throw new System.ArithmeticException("Centrality index of " + predecessorEdgeSourceNode + " too high");
                        }
                        dependency.Q(predecessorEdgeSourceNode, value);

                        // pathDependency repeats the recurrence with division first, and it feeds
                        // the edge share below.
                        pathDependency.Q(predecessorEdgeSourceNode, pathDependency.G(predecessorEdgeSourceNode) +
                                pathCount.G(predecessorEdgeSourceNode) / pathCount.G(currentNode) *
                                (pathDependency.G(currentNode) + 1d));

                        // For example, if sigma(p) = 2, sigma(w) = 4 and pathDependency(w) = 3,
                        // the edge gets 2 / 4 * 4 = 2.
                        edgeDependency.Q(predecessorEdge, pathCount.G(predecessorEdgeSourceNode) / pathCount.G(currentNode) *
                                (pathDependency.G(currentNode) + 1d));

                        edgeCentrality.Q(predecessorEdge, edgeCentrality.G(predecessorEdge) + edgeDependency.G(predecessorEdge));
                    }

                    // The source is excluded from node scores only.
                    if (currentNode != current)
                    {
                        double value = centrality.G(currentNode) + dependency.G(currentNode);
                        if (value == double.PositiveInfinity)
                        {
                            throw new System.ArithmeticException("Centrality index of " + currentNode + " too high");
                        }
                        centrality.Q(currentNode, value);
                    }
                }
            }
        }

        // throws an exception if the value is too high for calculations with double variables
        private static void R(double value, object element)
        {
            // NaN is rejected as well as positive infinity. Negative infinity passes this check.
            if ((value == double.PositiveInfinity) || (double.IsNaN(value)))
            {
                throw new System.ArithmeticException("Value of element '" + element
                        + "' is too large.");
            }
        }

        // check whether a node has already been inserted in the queue if it has update the item,
        // otherwise insert it
        private static void R(CFL queue, VAR node, double value)
        {
            // Callers reach this only after finding a strictly shorter label. The existing entry's
            // value is therefore always replaced by a lower one.
            if (queue.W(node))
            {
                queue.F(node, value);
            }
            else
            {
                queue.M(node, value);
            }
        }

        // returns the length of an edge; lengths below tf count as 1
        private static double R(BXR edgeWeights, OXR edge)
        {
            // The raw weight is read for this edge, and the threshold below replaces small or
            // invalid lengths.
            double distance = edgeWeights.G(edge);
            // Any weight below tf, including 0 and negatives, becomes 1. For example, a weight of
            // -3 yields 1 and 0.00005 yields 1, while 0.0002 is kept.
            if (distance < tf)
            {
                return 1d;
            }
            return distance;
        }
    }
}
