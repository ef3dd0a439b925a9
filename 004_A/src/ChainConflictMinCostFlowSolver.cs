/// <summary>
/// Routes a requested amount of flow from source to target at the lowest total cost over edges
/// grouped into chains, then withdraws capacity to settle groups of chains whose two end edges both
/// carry flow. SolveCore gives every edge of a chain that chain's capacity and then calls
/// ComputeMinCostFlow. ComputeMinCostFlow runs successive shortest paths over the residual graph,
/// using ComputeShortestPaths, a heap search with node potentials. After each solve, conflicting
/// chains have one side zeroed by AugmentLeftBranch or AugmentRightBranch, and the flow is solved
/// again from scratch until no group member has both end edges used. If a path walk meets no
/// predecessor edge, ComputeEdgePath hands the whole problem to FallbackMinCostFlowSolver.
/// </summary>
internal class ChainConflictMinCostFlowSolver : IEdgeLayoutAlgorithm {
    /// <summary>
    /// Chain owning each edge index, filled in SolveCore; edges outside every chain stay null, and
    /// the length and branch walks call GetMappedEdge on it, so they rely on each walked edge
    /// belonging to a chain.
    /// </summary>
    protected FlowEdgeChain[] EdgeOwners;
    private zaldaNia.Algorithms.Graph graph;
    /// <summary>
    /// Per-edge capacity taken from the owning chain; edges in no chain keep 0, so they never carry
    /// flow, and the branch methods set entries to 0 to block edges in later solves.
    /// </summary>
    private int[] capacities;
    private int[] costs;
    private int[] distances;
    /// <summary>
    /// Node potentials that make reduced costs usable by the heap search; reset to 0 by each
    /// ComputeMinCostFlow call and adjusted after each search.
    /// </summary>
    private int[] potentials;
    /// <summary>
    /// Flow per edge from the latest solve; the conflict checks and branch walks treat the value 1
    /// as "edge in use".
    /// </summary>
    private int[] flows;
    private int edgeCount;
    private int nodeCount;
    private MinHeap heap;
    /// <summary>
    /// Nodes popped by the current search; only these receive potential updates.
    /// </summary>
    private ObjectArrayList visitedNodes;
    private zaldaNia.Algorithms.Edge[] previousEdges;
    private zaldaNia.Algorithms.Edge[] nextEdges;
    private int[] residualCapacities;
    /// <summary>
    /// Edge last used to reach each node in the latest search, or null for nodes it never reached.
    /// </summary>
    internal object[] Predecessors;
    internal int RequestedFlow;
    internal zaldaNia.Algorithms.Node Source;
    internal zaldaNia.Algorithms.Node Target;
    internal zaldaNia.Algorithms.IEdgeMap CostMap;
    /// <summary>
    /// One heap entry per node, built once per SolveCore and reused by every search.
    /// </summary>
    internal HeapEntry[] HeapNodes;
    private zaldaNia.Algorithms.AbortHandler abortHandler;
    private const int AbortCheckInterval = 50;
    /// <summary>
    /// Only UnknownPredecessorException is caught; other exceptions pass through. SolveCore writes
    /// flowMap only after its loop ends, so a failed attempt leaves flowMap unwritten before the
    /// fallback runs with the same arguments.
    /// </summary>
    public virtual int ComputeEdgePath(zaldaNia.Algorithms.Graph graph, zaldaNia.Algorithms.Node source, zaldaNia.Algorithms.Node target, zaldaNia.Algorithms.IEdgeMap costMap, zaldaNia.Algorithms.IEdgeMap flowMap, int requestedFlow, ObjectArrayList chains, ObjectArrayList chainGroups, zaldaNia.Algorithms.IEdgeMap nextEdgeMap, zaldaNia.Algorithms.IEdgeMap previousEdgeMap) {
        try {
            return SolveCore(graph, source, target, costMap, flowMap, requestedFlow, chains, chainGroups, nextEdgeMap, previousEdgeMap);
        } catch (ChainConflictMinCostFlowSolver.UnknownPredecessorException) {
            return new FallbackMinCostFlowSolver().ComputeEdgePath(graph, source, target, costMap, flowMap, requestedFlow, chains, chainGroups, nextEdgeMap, previousEdgeMap);
        }
    }
    protected virtual int SolveCore(zaldaNia.Algorithms.Graph graph, zaldaNia.Algorithms.Node source, zaldaNia.Algorithms.Node target, zaldaNia.Algorithms.IEdgeMap costMap, zaldaNia.Algorithms.IEdgeMap flowMap, int requestedFlow, ObjectArrayList chains, ObjectArrayList chainGroups, zaldaNia.Algorithms.IEdgeMap nextEdgeMap, zaldaNia.Algorithms.IEdgeMap previousEdgeMap) {
        RequestedFlow = requestedFlow;
        Source = source;
        Target = target;
        edgeCount = graph.EdgeCount;
        nodeCount = graph.NodeCount;
        this.graph = graph;
        capacities = new int[edgeCount];
        costs = new int[edgeCount];
        distances = new int[nodeCount];
        potentials = new int[nodeCount];
        flows = new int[edgeCount];
        Predecessors = new object[nodeCount];
        residualCapacities = new int[edgeCount];
        previousEdges = new zaldaNia.Algorithms.Edge[edgeCount];
        nextEdges = new zaldaNia.Algorithms.Edge[edgeCount];
        CostMap = costMap;
        EdgeOwners = new FlowEdgeChain[edgeCount];
        visitedNodes = new ObjectArrayList(graph.NodeCount);
        heap = new MinHeap(nodeCount);
        abortHandler = zaldaNia.Algorithms.AbortHandler.GetFromGraph(this.graph);
        int cost, conflicts, chainIndex;
        FlowEdgeChain chain;
        zaldaNia.Algorithms.IEdgeCursor chainEdges;
        zaldaNia.Algorithms.Edge chainEdge;
        int edgeIndex;
        // An edge listed in two chains ends up with the later chain as owner and its capacity.
        for (chainIndex = 0; chainIndex < chains.Count; chainIndex++) {
            chain = (FlowEdgeChain)chains[chainIndex];
            chainEdges = chain.GetEdgeCursor();
            while (chainEdges.Ok) {
                chainEdge = chainEdges.Edge;
                edgeIndex = chainEdge.Index;
                EdgeOwners[chainEdge.Index] = chain;
                capacities[edgeIndex] = chain.GetCapacity();
                if (capacities[edgeIndex] < 0) {
                    throw new zaldaNia.Algorithms.InvalidGraphStructureException("found negative capacity");
                }
                chainEdges.Next();
            }
        }
        // Copies the neighbor maps into arrays so the walks below can step by edge index.
        zaldaNia.Algorithms.IEdgeCursor edges = this.graph.GetEdgeCursor();
        zaldaNia.Algorithms.Edge edge;
        while (edges.Ok) {
            edge = edges.Edge;
            previousEdges[edge.Index] = (zaldaNia.Algorithms.Edge)previousEdgeMap.Get(edge);
            nextEdges[edge.Index] = (zaldaNia.Algorithms.Edge)nextEdgeMap.Get(edge);
            edges.Next();
        }
        HeapNodes = new HeapEntry[nodeCount];
        zaldaNia.Algorithms.INodeCursor nodes = graph.GetNodeCursor();
        zaldaNia.Algorithms.Node node;
        while (nodes.Ok) {
            node = nodes.Node;
            HeapNodes[node.Index] = new HeapEntry(node, node.Index);
            nodes.Next();
        }
        // Each pass re-solves from scratch with the capacities left by the previous pass, so
        // blocked edges stay blocked.
        do {
            cost = ComputeMinCostFlow();
            conflicts = 0;
            for (int groupIndex = 0; groupIndex < chainGroups.Count; groupIndex++) {
                ObjectArrayList group = (ObjectArrayList)chainGroups[groupIndex];
                bool augmented = false;
                int leftTotal = 0;
                int rightTotal = 0;
                int memberIndex;
                FlowEdgeChain member;
                zaldaNia.Algorithms.Edge current;
                int leftLength, rightLength;
                for (memberIndex = 0; memberIndex < group.Count; memberIndex++) {
                    member = (FlowEdgeChain)group[memberIndex];
                    // A member conflicts when both of its end edges carry flow 1.
                    if (flows[member.EndEdges[0].Index] == 1 && flows[member.EndEdges[1].Index] == 1) {
                        conflicts++;
                        // Starts after EndEdges[0], sums mapped-edge costs while flow is 1, then
                        // also adds the first edge whose flow is not 1. For example, costs 150 and
                        // 200 followed by a stopping edge of 100 give 450. The walk relies on
                        // nextEdges never yielding null before it stops.
                        current = nextEdges[member.EndEdges[0].Index];
                        leftLength = 0;
                        while (flows[current.Index] == 1) {
                            leftLength += costMap.GetInt(EdgeOwners[current.Index].GetMappedEdge(current));
                            current = nextEdges[current.Index];
                        }
                        leftLength += costMap.GetInt(EdgeOwners[current.Index].GetMappedEdge(current));
                        rightLength = 0;
                        current = nextEdges[member.EndEdges[1].Index];
                        while (flows[current.Index] == 1) {
                            rightLength += costMap.GetInt(EdgeOwners[current.Index].GetMappedEdge(current));
                            current = nextEdges[current.Index];
                        }
                        rightLength += costMap.GetInt(EdgeOwners[current.Index].GetMappedEdge(current));
                        // One side longer than 400 decides at once, and the longer side is
                        // blocked. With left 450 and right 120, right < left, so AugmentLeftBranch
                        // runs; on a tie, the right branch is blocked.
                        if (rightLength > 400 || leftLength > 400) {
                            if (rightLength < leftLength) {
                                AugmentLeftBranch(member);
                            } else {
                                AugmentRightBranch(member);
                            }
                            augmented = true;
                        }
                        // The totals include every conflicting member, including those already
                        // blocked above.
                        rightTotal += rightLength;
                        leftTotal += leftLength;
                    }
                }
                int otherIndex;
                FlowEdgeChain other;
                // If no member passed 400, every conflicting member is blocked on the same side,
                // the one with the larger group total. Otherwise the remaining conflicts wait for
                // the next pass, which re-solves first.
                if (!augmented) {
                    for (otherIndex = 0; otherIndex < group.Count; otherIndex++) {
                        other = (FlowEdgeChain)group[otherIndex];
                        if (flows[other.EndEdges[0].Index] == 1 && flows[other.EndEdges[1].Index] == 1) {
                            if (rightTotal < leftTotal) {
                                AugmentLeftBranch(other);
                            } else {
                                AugmentRightBranch(other);
                            }
                        }
                    }
                }
            }
        } while (conflicts > 0);
        // Stores the flows of the final solve; the returned cost is also from that solve.
        zaldaNia.Algorithms.IEdgeCursor resultEdges = this.graph.GetEdgeCursor();
        while (resultEdges.Ok) {
            zaldaNia.Algorithms.Edge resultEdge = resultEdges.Edge;
            int resultIndex = resultEdge.Index;
            flowMap.SetInt(resultEdge, flows[resultIndex]);
            resultEdges.Next();
        }
        return cost;
    }
    /// <summary>
    /// Zeroes capacities from EndEdges[0] itself and from the edge after EndEdges[1], following
    /// nextEdges while flow is 1.
    /// </summary>
    protected virtual void ResetPathFlows(FlowEdgeChain chain) {
        zaldaNia.Algorithms.Edge current = chain.EndEdges[0];
        while (flows[current.Index] == 1) {
            capacities[EdgeOwners[current.Index].GetMappedEdge(current).Index] = 0;
            current = nextEdges[current.Index];
        }
        current = nextEdges[chain.EndEdges[1].Index];
        while (flows[current.Index] == 1) {
            capacities[EdgeOwners[current.Index].GetMappedEdge(current).Index] = 0;
            current = nextEdges[current.Index];
        }
    }
    /// <summary>
    /// Zeroes capacities forward from EndEdges[0] inclusive via nextEdges, then backward from the
    /// edge before it via previousEdges. Only capacities change; the next ComputeMinCostFlow copies
    /// them into the residuals and rebuilds the flows.
    /// </summary>
    protected virtual void AugmentLeftBranch(FlowEdgeChain chain) {
        zaldaNia.Algorithms.Edge current = chain.EndEdges[0];
        while (flows[current.Index] == 1) {
            capacities[EdgeOwners[current.Index].GetMappedEdge(current).Index] = 0;
            current = nextEdges[current.Index];
        }
        current = previousEdges[chain.EndEdges[0].Index];
        // The backward walk tests the flow of the mapped edge, not of current.
        while (flows[EdgeOwners[current.Index].GetMappedEdge(current).Index] == 1) {
            capacities[EdgeOwners[current.Index].GetMappedEdge(current).Index] = 0;
            current = previousEdges[current.Index];
        }
    }
    /// <summary>
    /// Mirrors AugmentLeftBranch, starting from EndEdges[1].
    /// </summary>
    protected virtual void AugmentRightBranch(FlowEdgeChain chain) {
        zaldaNia.Algorithms.Edge current = chain.EndEdges[1];
        while (flows[current.Index] == 1) {
            capacities[EdgeOwners[current.Index].GetMappedEdge(current).Index] = 0;
            current = nextEdges[current.Index];
        }
        current = previousEdges[chain.EndEdges[1].Index];
        while (flows[EdgeOwners[current.Index].GetMappedEdge(current).Index] == 1) {
            capacities[EdgeOwners[current.Index].GetMappedEdge(current).Index] = 0;
            current = previousEdges[current.Index];
        }
    }
    /// <summary>
    /// Successive shortest paths: each round finds a cheapest residual path, pushes its bottleneck
    /// amount along it, and repeats until RequestedFlow units are routed.
    /// </summary>
    protected virtual int ComputeMinCostFlow() {
        int remaining = RequestedFlow;
        int totalCost;
        zaldaNia.Algorithms.IEdgeCursor edges = graph.GetEdgeCursor();
        zaldaNia.Algorithms.Edge edge;
        int edgeIndex;
        // Costs are re-read and flows cleared on every call, so each pass starts from zero flow.
        while (edges.Ok) {
            edge = edges.Edge;
            edgeIndex = edge.Index;
            costs[edgeIndex] = CostMap.GetInt(edge);
            residualCapacities[edgeIndex] = capacities[edgeIndex];
            flows[edgeIndex] = 0;
            edges.Next();
        }
        int nodeIndex;
        for (nodeIndex = 0; nodeIndex < nodeCount; nodeIndex++) {
            potentials[nodeIndex] = 0;
        }
        int available, augment;
        zaldaNia.Algorithms.Node current;
        object predecessor;
        zaldaNia.Algorithms.Edge pathEdge;
        int pathIndex, currentIndex;
        zaldaNia.Algorithms.Edge stepEdge;
        int stepIndex;
        // When Source equals Target, the walks below do nothing and the whole remaining amount is
        // taken in one round.
        while (remaining >= 1) {
            ComputeShortestPaths(Source, Target, costs, residualCapacities, flows, Predecessors);
            augment = remaining;
            current = Target;
            // The first walk finds the bottleneck. An edge entered at its target was used forward
            // and is limited by its residual; otherwise it was used backward and is limited by its
            // current flow.
            while (current != Source) {
                predecessor = Predecessors[current.Index];
                // A null predecessor also fails this test, so an unreachable target throws here
                // and triggers the fallback.
                if (!(predecessor is zaldaNia.Algorithms.Edge)) {
                    throw new ChainConflictMinCostFlowSolver.UnknownPredecessorException();
                }
                pathEdge = (zaldaNia.Algorithms.Edge)predecessor;
                pathIndex = pathEdge.Index;
                if (current == pathEdge.Target) {
                    available = residualCapacities[pathIndex];
                    current = pathEdge.Source;
                } else {
                    available = flows[pathIndex];
                    current = pathEdge.Target;
                }
                if (available < augment) {
                    augment = available;
                }
            }
            // The second walk applies the amount along the same path, raising flow on forward
            // edges and cancelling it on backward ones.
            current = Target;
            while (current != Source) {
                currentIndex = current.Index;
                stepEdge = (zaldaNia.Algorithms.Edge)Predecessors[currentIndex];
                stepIndex = stepEdge.Index;
                if (current == stepEdge.Target) {
                    flows[stepIndex] += augment;
                    residualCapacities[stepIndex] -= augment;
                    current = stepEdge.Source;
                } else {
                    flows[stepIndex] -= augment;
                    residualCapacities[stepIndex] += augment;
                    current = stepEdge.Target;
                }
            }
            // The search only crosses edges with residual or flow of at least 1, so each round
            // routes at least one unit.
            remaining -= augment;
        }
        totalCost = 0;
        zaldaNia.Algorithms.IEdgeCursor costEdges = graph.GetEdgeCursor();
        while (costEdges.Ok) {
            int index = costEdges.Edge.Index;
            totalCost += flows[index] * costs[index];
            costEdges.Next();
        }
        return totalCost;
    }
    /// <summary>
    /// Dijkstra-style search over the residual graph: forward edges with spare capacity and
    /// backward edges that carry flow. It stops as soon as end is popped.
    /// </summary>
    private void ComputeShortestPaths(zaldaNia.Algorithms.Node start, zaldaNia.Algorithms.Node end, int[] edgeCosts, int[] residuals, int[] edgeFlows, object[] predecessors) {
        heap.Clear();
        zaldaNia.Algorithms.Node node;
        zaldaNia.Algorithms.Edge edge;
        int nodeIndex, neighborIndex, edgeIndex, distance, checkCounter, endDistance;
        for (int i = 0; i < nodeCount; i++) {
            distances[i] = int.MaxValue;
            predecessors[i] = null;
        }
        visitedNodes.Clear();
        distances[start.Index] = 0;
        heap.Add(0, HeapNodes[start.Index]);
        // The counter is tested before decrementing, so the abort handler runs on pop 51, then pop
        // 102, and so on.
        checkCounter = AbortCheckInterval;
        while (!heap.IsEmpty()) {
            if (checkCounter-- == 0) {
                abortHandler.Check();
                checkCounter = AbortCheckInterval;
            }
            HeapEntry entry = heap.Peek();
            heap.Remove(entry);
            node = entry.GraphNode;
            nodeIndex = entry.NodeIndex;
            visitedNodes.Add(node);
            if (end == node) {
                break;
            }
            // Adds the node's potential; subtracting the neighbor's potential below turns edge
            // costs into reduced costs.
            int reduced = distances[nodeIndex] + potentials[nodeIndex];
            edge = node.FirstOutEdge;
            for (; edge != null; edge = edge.NextOutEdge) {
                edgeIndex = edge.Index;
                if (residuals[edgeIndex] >= 1) {
                    neighborIndex = edge.Target.Index;
                    distance = reduced - potentials[neighborIndex] + edgeCosts[edgeIndex];
                    if (distance < distances[neighborIndex]) {
                        // A distance of MaxValue means the node was never queued, so it is added
                        // rather than decreased.
                        if (distances[neighborIndex] == int.MaxValue) {
                            heap.Add(distance, HeapNodes[neighborIndex]);
                        } else {
                            heap.DecreaseKey(HeapNodes[neighborIndex], distance);
                        }
                        distances[neighborIndex] = distance;
                        predecessors[neighborIndex] = edge;
                    }
                }
            }
            edge = node.FirstInEdge;
            for (; edge != null; edge = edge.NextInEdge) {
                edgeIndex = edge.Index;
                if (edgeFlows[edgeIndex] >= 1) {
                    neighborIndex = edge.Source.Index;
                    // Going backward along an edge undoes its flow, so its cost is subtracted.
                    distance = reduced - potentials[neighborIndex] - edgeCosts[edgeIndex];
                    if (distance < distances[neighborIndex]) {
                        if (distances[neighborIndex] == int.MaxValue) {
                            heap.Add(distance, HeapNodes[neighborIndex]);
                        } else {
                            heap.DecreaseKey(HeapNodes[neighborIndex], distance);
                        }
                        distances[neighborIndex] = distance;
                        predecessors[neighborIndex] = edge;
                    }
                }
            }
        }
        // Visited nodes were popped no later than end, so their distance is at most endDistance
        // and the change is never positive. With endDistance 7 and a node at 3, that potential
        // drops by 4. Unvisited nodes keep theirs.
        endDistance = distances[end.Index];
        if (endDistance == 0) {
            return;
        }
        for (int i = 0; i < visitedNodes.Count; i++) {
            neighborIndex = ((zaldaNia.Algorithms.Node)visitedNodes[i]).Index;
            potentials[neighborIndex] += distances[neighborIndex] - endDistance;
        }
    }
    public ChainConflictMinCostFlowSolver() {
    }
    /// <summary>
    /// Signals a missing predecessor edge on the target path; ComputeEdgePath catches it.
    /// </summary>
    [System.Serializable]
    internal class UnknownPredecessorException : System.Exception {
        internal UnknownPredecessorException() : base("Unknown predecessor type !") {
        }
    }
}
