/*
 * Routes a required amount of integer flow from source to sink at minimum cost, with capacities
 * taken from edge groups, then repeatedly forbids chains of edges and solves again. ComputeFlow
 * augments along successive shortest paths found by FindShortestPaths, a Dijkstra search over
 * costs made non-negative by node potentials. SolveInternal looks at each group whose two edges
 * both carry flow 1, zeroes partner capacities along one chain, and repeats until no such group
 * remains. Per-edge and per-node arrays are indexed by the U of edges and nodes.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
using N=zaldaNia.jalsaTro.Algorithms.Node;

namespace H {
    internal sealed class MinCostFlowSolver : CMC {
        /// <summary>
        /// Maps each edge index to the group it was read from; edges in no group keep null here and
        /// capacity 0.
        /// </summary>
        protected EdgeGroup[] groupOfEdge;
        private zaldaNia.jalsaTro.Algorithms.Graph graph;
        private int[] capacities;
        private int[] edgeCosts;
        private int[] distances;
        /// <summary>
        /// Node potentials carried across searches within one ComputeFlow call; ComputeFlow resets
        /// them to 0 before its first path.
        /// </summary>
        private int[] potentials;
        private int[] flows;
        private int edgeCount;
        private int nodeCount;
        private CYx queue;
        private YE settledNodes;
        private YC[] previousLinks;
        private YC[] nextLinks;
        private int[] residuals;
        /// <summary>
        /// Holds the edge used to reach each node in the last search, or null; typed object, so
        /// ComputeFlow checks for YC before use.
        /// </summary>
        internal object[] predecessors;
        internal int requiredFlow;
        internal Ya source;
        internal Ya sink;
        internal YY costProvider;
        /// <summary>
        /// One entry per node index, built once and reused by every search so the same entry can be
        /// inserted or have its key lowered.
        /// </summary>
        internal CYB[] queueEntries;
        /// <summary>
        /// If SolveInternal throws UnknownPredecessorException, which ComputeFlow does when the
        /// sink's predecessor chain holds something other than a YC edge, such as null for an
        /// unreached sink, the whole problem goes to a new CYt with the same arguments.
        /// </summary>
        public int k(zaldaNia.jalsaTro.Algorithms.Graph inputGraph, Ya sourceNode, Ya sinkNode, YY costMap, YY flowMap,
                     int flowValue, YE groupList, YE groupSetList, YY nextLinkMap, YY previousLinkMap) {
            CYt fallback;
            try {
                return SolveInternal(inputGraph, sourceNode, sinkNode, costMap, flowMap, flowValue, groupList,
                                     groupSetList, nextLinkMap, previousLinkMap);
            } catch (MinCostFlowSolver.UnknownPredecessorException) {
                fallback = new CYt();
                return fallback.k(inputGraph, sourceNode, sinkNode, costMap, flowMap, flowValue, groupList,
                                  groupSetList, nextLinkMap, previousLinkMap);
            }
        }
        protected int SolveInternal(zaldaNia.jalsaTro.Algorithms.Graph inputGraph, Ya sourceNode, Ya sinkNode, YY costMap,
                                    YY flowMap, int flowValue, YE groupList, YE groupSetList, YY nextLinkMap,
                                    YY previousLinkMap) {
            requiredFlow = flowValue;
            source = sourceNode;
            sink = sinkNode;
            edgeCount = inputGraph.L;
            this.nodeCount = inputGraph.R;
            graph = inputGraph;
            capacities = new int[edgeCount];
            edgeCosts = new int[edgeCount];
            distances = new int[this.nodeCount];
            potentials = new int[this.nodeCount];
            flows = new int[edgeCount];
            predecessors = new object[this.nodeCount];
            residuals = new int[edgeCount];
            previousLinks = new YC[edgeCount];
            nextLinks = new YC[edgeCount];
            costProvider = costMap;
            groupOfEdge = new EdgeGroup[edgeCount];
            settledNodes = new YE(inputGraph.R);
            queue = new CYx(this.nodeCount);
            // Every edge listed in a group takes that group's capacity, and a negative value
            // aborts with InvalidGraphStructureException. An edge in two groups ends with the
            // later group's capacity and entry.
            for (int groupIndex = 0; groupIndex < groupList.Count; groupIndex++) {
                EdgeGroup group = (EdgeGroup) groupList.F(groupIndex);
                for (YU cursor = group.GetEdgeCursor(); cursor.g; cursor.e()) {
                    YC edge = cursor.v;
                    int index = edge.U;
                    groupOfEdge[edge.U] = group;
                    capacities[index] = group.GetCapacity();
                    if (capacities[index] < 0) {
                        throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("found negative capacity");
                    }
                }
            }
            for (YU edges = graph.AP(); edges.g; edges.e()) {
                YC edge = edges.v;
                previousLinks[edge.U] = (YC) previousLinkMap.D(edge);
                nextLinks[edge.U] = (YC) nextLinkMap.D(edge);
            }
            queueEntries = new CYB[this.nodeCount];
            for (YK nodes = inputGraph.z(); nodes.g; nodes.e()) {
                Ya node = nodes.u;
                queueEntries[node.U] = new CYB(node, node.U);
            }
            int totalCost;
            int saturatedGroups;
            // Capacities zeroed by the blocking steps persist, because ComputeFlow rebuilds
            // residuals from capacities each round; the loop ends after a round finds no group
            // with both edges at flow 1, and totalCost is the cost of that last flow.
            do {
                totalCost = ComputeFlow();
                saturatedGroups = 0;
                for (int setIndex = 0; setIndex < groupSetList.Count; setIndex++) {
                    YE groupSet = (YE) groupSetList.F(setIndex);
                    bool blocked = false;
                    int firstTotal = 0;
                    int secondTotal = 0;
                    for (int memberIndex = 0; memberIndex < groupSet.Count; memberIndex++) {
                        EdgeGroup group = (EdgeGroup) groupSet.F(memberIndex);
                        if (flows[group.Edges[0].U] != 1 || flows[group.Edges[1].U] != 1) {
                            continue;
                        }
                        saturatedGroups++;
                        // From the link after each of the group's edges, walks nextLinks while
                        // flow is 1, summing each visited edge's partner cost, plus the partner of
                        // the first edge whose flow is not 1.
                        YC edge = nextLinks[group.Edges[0].U];
                        int firstCost = 0;
                        while (flows[edge.U] == 1) {
                            firstCost += costMap.W(groupOfEdge[edge.U].GetOther(edge));
                            edge = nextLinks[edge.U];
                        }
                        firstCost += costMap.W(groupOfEdge[edge.U].GetOther(edge));
                        int secondCost = 0;
                        edge = nextLinks[group.Edges[1].U];
                        while (flows[edge.U] == 1) {
                            secondCost += costMap.W(groupOfEdge[edge.U].GetOther(edge));
                            edge = nextLinks[edge.U];
                        }
                        secondCost += costMap.W(groupOfEdge[edge.U].GetOther(edge));
                        // A chain costing over 400 is blocked at once on the costlier side, ties
                        // going to the second: firstCost 150 and secondCost 450 block the second
                        // chain. Its totals still count, but blocked makes the set-wide pass below
                        // skip this set.
                        if (secondCost > 400 || firstCost > 400) {
                            if (secondCost >= firstCost) {
                                BlockSecondChain(group);
                            } else {
                                BlockFirstChain(group);
                            }
                            blocked = true;
                        }
                        secondTotal += secondCost;
                        firstTotal += firstCost;
                    }
                    // With nothing blocked in this set, each saturated group is blocked on the
                    // side with the larger set total; firstTotal 300 and secondTotal 300 block the
                    // second chain of every such group.
                    if (!blocked) {
                        for (int memberIndex = 0; memberIndex < groupSet.Count; memberIndex++) {
                            EdgeGroup group = (EdgeGroup) groupSet.F(memberIndex);
                            if (flows[group.Edges[0].U] != 1 || flows[group.Edges[1].U] != 1) {
                                continue;
                            }
                            if (secondTotal >= firstTotal) {
                                BlockSecondChain(group);
                            } else {
                                BlockFirstChain(group);
                            }
                        }
                    }
                }
            } while (saturatedGroups > 0);
            // Only the flow of the final round is written to flowMap.
            for (YU edges = graph.AP(); edges.g; edges.e()) {
                YC edge = edges.v;
                int index = edge.U;
                flowMap.A(edge, flows[index]);
            }
            return totalCost;
        }
        /// <summary>
        /// Forbids partners along the chain through Edges[0], starting with the group's own other
        /// edge: forward, it zeroes each partner while the edge itself has flow 1; backward from
        /// the previous link, it zeroes partners while the partner has flow 1. Zeroed partners
        /// carry no flow in the next ComputeFlow.
        /// </summary>
        protected void BlockFirstChain(EdgeGroup group) {
            YC edge = group.Edges[0];
            while (flows[edge.U] == 1) {
                capacities[groupOfEdge[edge.U].GetOther(edge).U] = 0;
                edge = nextLinks[edge.U];
            }
            edge = previousLinks[group.Edges[0].U];
            while (flows[groupOfEdge[edge.U].GetOther(edge).U] == 1) {
                capacities[groupOfEdge[edge.U].GetOther(edge).U] = 0;
                edge = previousLinks[edge.U];
            }
        }
        protected void BlockSecondChain(EdgeGroup group) {
            YC edge = group.Edges[1];
            while (flows[edge.U] == 1) {
                capacities[groupOfEdge[edge.U].GetOther(edge).U] = 0;
                edge = nextLinks[edge.U];
            }
            edge = previousLinks[group.Edges[1].U];
            while (flows[groupOfEdge[edge.U].GetOther(edge).U] == 1) {
                capacities[groupOfEdge[edge.U].GetOther(edge).U] = 0;
                edge = previousLinks[edge.U];
            }
        }
        /// <summary>
        /// Starts from zero flow, residuals equal to the current capacities and costs read again
        /// from costProvider, and returns the sum of flow times cost over all edges; a requiredFlow
        /// of 0 or less gives cost 0.
        /// </summary>
        protected int ComputeFlow() {
            int remaining = requiredFlow;
            for (YU edges = graph.AP(); edges.g; edges.e()) {
                YC edge = edges.v;
                int index = edge.U;
                edgeCosts[index] = costProvider.W(edge);
                residuals[index] = capacities[index];
                flows[index] = 0;
            }
            for (int nodeIndex = 0; nodeIndex < this.nodeCount; nodeIndex++) {
                potentials[nodeIndex] = 0;
            }
            while (remaining >= 1) {
                FindShortestPaths(source, sink, edgeCosts, residuals, flows, predecessors);
                int amount = remaining;
                Ya node = sink;
                while (node != source) {
                    object predecessor = predecessors[node.U];
                    // This first walk only checks types and finds the bottleneck, so the second
                    // walk can cast without checking.
                    if (!(predecessor is YC)) {
                        throw new MinCostFlowSolver.UnknownPredecessorException(this);
                    }
                    YC edge = (YC) predecessor;
                    int index = edge.U;
                    int available;
                    // Reaching node at the edge's J end means the edge was used backwards, so its
                    // current flow bounds the amount; otherwise its residual does. Example:
                    // remaining 3 and a forward residual of 1 on the path give amount 1.
                    if (node != edge.R) {
                        available = flows[index];
                        node = edge.R;
                    } else {
                        available = residuals[index];
                        node = edge.J;
                    }
                    if (available < amount) {
                        amount = available;
                    }
                }
                node = sink;
                while (node != source) {
                    int nodeIndex = node.U;
                    YC edge = (YC) predecessors[nodeIndex];
                    int index = edge.U;
                    if (node != edge.R) {
                        flows[index] -= amount;
                        residuals[index] += amount;
                        node = edge.R;
                    } else {
                        flows[index] += amount;
                        residuals[index] -= amount;
                        node = edge.J;
                    }
                }
                // Each round moves at least 1 unit, since the search only records edges with
                // residual or flow of at least 1.
                remaining -= amount;
            }
            int cost = 0;
            for (YU edges = graph.AP(); edges.g; edges.e()) {
                YC edge = edges.v;
                int index = edge.U;
                cost += flows[index] * edgeCosts[index];
            }
            return cost;
        }
        /// <summary>
        /// Dijkstra from start over outgoing edges with residual of at least 1 and, backwards,
        /// incoming edges with flow of at least 1, stopping once target is settled; distances are
        /// reduced by potentials, so a neighbor gets d(u) + p(u) - p(v) + cost.
        /// </summary>
        private void FindShortestPaths(Ya start, Ya target, int[] costs, int[] residual, int[] flow,
                                       object[] pathPredecessors) {
            queue.M();
            for (int nodeIndex = 0; nodeIndex < this.nodeCount; nodeIndex++) {
                distances[nodeIndex] = int.MaxValue;
                pathPredecessors[nodeIndex] = null;
            }
            settledNodes.Clear();
            distances[start.U] = 0;
            queue.M(0, queueEntries[start.U]);
            while (!queue.a()) {
                CYB entry = queue.C();
                queue.V(entry);
                Ya node = entry.M;
                int currentIndex = entry.h;
                settledNodes.Add(node);
                if (target == node) {
                    break;
                }
                int baseDistance = distances[currentIndex] + potentials[currentIndex];
                for (YC edge = node.u; edge != null; edge = edge.k) {
                    int edgeIndex = edge.U;
                    if (residual[edgeIndex] < 1) {
                        continue;
                    }
                    Ya neighbor = edge.R;
                    int neighborIndex = neighbor.U;
                    int distance = baseDistance - potentials[neighborIndex] + costs[edgeIndex];
                    if (distance >= distances[neighborIndex]) {
                        continue;
                    }
                    if (distances[neighborIndex] != int.MaxValue) {
                        queue.bx(queueEntries[neighborIndex], distance);
                    } else {
                        queue.M(distance, queueEntries[neighborIndex]);
                    }
                    distances[neighborIndex] = distance;
                    pathPredecessors[neighborIndex] = edge;
                }
                // Incoming edges with flow can be cancelled, so they are followed toward edge.J at
                // the negated cost.
                for (YC edge = node.O; edge != null; edge = edge.P) {
                    int edgeIndex = edge.U;
                    if (flow[edgeIndex] < 1) {
                        continue;
                    }
                    Ya neighbor = edge.J;
                    int neighborIndex = neighbor.U;
                    int distance = baseDistance - potentials[neighborIndex] - costs[edgeIndex];
                    if (distance >= distances[neighborIndex]) {
                        continue;
                    }
                    if (distances[neighborIndex] != int.MaxValue) {
                        queue.bx(queueEntries[neighborIndex], distance);
                    } else {
                        queue.M(distance, queueEntries[neighborIndex]);
                    }
                    distances[neighborIndex] = distance;
                    pathPredecessors[neighborIndex] = edge;
                }
            }
            int targetDistance = distances[target.U];
            // With non-negative reduced costs every settled node then also has distance 0, so the
            // update below would add nothing.
            if (targetDistance == 0) {
                return;
            }
            // Only settled nodes move, by their distance minus the target's: with target distance
            // 5, a settled node at 2 drops by 3, the target itself by 0, and unsettled nodes keep
            // their potential.
            for (int settledIndex = 0; settledIndex < settledNodes.Count; settledIndex++) {
                int index = ((Ya) settledNodes.F(settledIndex)).U;
                potentials[index] += distances[index] - targetDistance;
            }
        }
        public MinCostFlowSolver() {
        }
        [System.Serializable]
        internal sealed class UnknownPredecessorException : System.Exception {
            private readonly MinCostFlowSolver solver;
            internal UnknownPredecessorException(MinCostFlowSolver solver) : base("Unknown predecessor type !") {
                this.solver = solver;
            }
        }
    }
}
