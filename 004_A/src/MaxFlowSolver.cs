/*
 * Computes a maximum flow from a source to a sink on integer capacities using a two-phase
 * push-relabel method. ComputeMaxFlow calls Initialize, which copies capacities into edge-indexed
 * arrays, saturates the source's out-edges and labels nodes by residual distance to the sink. A
 * node iterator then hands out nodes one at a time to be pushed from and relabelled. Phase 1 moves
 * excess toward the sink. Once no node is pending, nodes cut off from the sink are relabelled by
 * distance from the source, and phase 2 returns their excess along edges that carry flow. The
 * labels, excess and flow arrays, the shared queue and the iterator persist in fields between
 * these steps, and the final edge flows are written to the caller's edge map.
 */
using System;
using zaldaNia.Algorithms;

internal class MaxFlowSolver {
    /// <summary>
    /// A capacity equal to this value counts as unbounded; Initialize rescales such edges to
    /// scaledInfinity, and the results are mapped back to this value.
    /// </summary>
    private const int Infinity = 2147483647;
    private Node[] nodes;
    private Edge[] edges;
    /// <summary>
    /// In phase 1, a value below nodeCount is a residual distance to the sink, and nodeCount marks
    /// a node that cannot reach it; in phase 2, source-side nodes hold nodeCount plus their
    /// distance from the source, and maxLabel marks a node not yet reached.
    /// </summary>
    private int[] labels;
    /// <summary>
    /// Inflow minus outflow per node; the source's entry goes negative once Initialize saturates
    /// its out-edges.
    /// </summary>
    private int[] excess;
    private int[] edgeFlow;
    private int[] capacity;
    /// <summary>
    /// Number of nodes holding each phase-1 label below nodeCount; the relabel step uses it to see
    /// when a level becomes empty.
    /// </summary>
    private int[] labelCounts;
    private int nodeCount;
    private int edgeCount;
    private Node source;
    private Node sink;
    private int phase;
    private int maxLabel;
    private int scaledInfinity;
    private INodeIterator nodeIterator;
    /// <summary>
    /// Stays true unless SetLevelTracker supplies an iterator, so Initialize only builds its own
    /// NodeBucketQueue when none was given.
    /// </summary>
    private bool ownsIterator;
    /// <summary>
    /// Nodes that could not reach the sink when phase 1 ended; phase 2 global relabels reset these
    /// nodes to maxLabel before recomputing distances.
    /// </summary>
    private NodeList sourceSideNodes;
    /// <summary>
    /// Breadth-first work list shared by both distance computations and the gap step; each of them
    /// runs until the list is empty.
    /// </summary>
    private NodeList queue;
    private MaxFlowStatistics statistics;
    private bool hasInfiniteCapacity;
    private int globalRelabelInterval;
    private int relabelFrequency;
    /// <summary>
    /// Inspection count at which the next global relabel replaces an ordinary relabel; it moves up
    /// by globalRelabelInterval each time.
    /// </summary>
    private int nextGlobalRelabel;

    public MaxFlowSolver() {
        // With the default of 5, a graph of 100 edges gets a global relabel about every 500 edge
        // inspections.
        relabelFrequency = 5;
        statistics = new MaxFlowStatistics();
        ownsIterator = true;
    }

    public virtual string GetStatistics() {
        return statistics.ToString();
    }

    public virtual int GetRelabelFrequency() {
        return relabelFrequency;
    }

    /// <summary>
    /// Initialize reads this value, so a change takes effect on the next ComputeMaxFlow call.
    /// </summary>
    public virtual void SetRelabelFrequency(int frequency) {
        relabelFrequency = frequency;
    }

    internal virtual void SetLevelTracker(INodeIterator iterator) {
        ownsIterator = false;
        nodeIterator = iterator;
    }

    /// <summary>
    /// Returns the flow value reaching the sink, or Infinity when it reaches the scaled bound. The
    /// flow map is filled only when the source has out-edges and the sink has in-edges; otherwise
    /// it returns 0 and leaves the map untouched.
    /// </summary>
    public virtual int ComputeMaxFlow(Graph graph, Node sourceNode, Node sinkNode, IDataProvider capacities, IEdgeMap flowMap) {
        statistics.Reset();
        if (sinkNode == sourceNode) {
            throw new InvalidGraphStructureException("source == sink");
        }
        if (sourceNode.OutDegree != 0 && sinkNode.InDegree != 0) {
            Initialize(graph, sourceNode, sinkNode, capacities);
            while (true) {
                Node node = nodeIterator.GetNode();
                // A null node means nothing is pending. In phase 1, every label is reset to
                // nodeCount and sink distances are recomputed. Nodes still at nodeCount cannot
                // reach the sink, so they are recorded, marked maxLabel and labelled from the
                // source for phase 2.
                if (node == null) {
                    if (phase == 2) {
                        break;
                    }
                    for (int k = 0; k < nodeCount; k++) {
                        labels[k] = nodeCount;
                    }
                    ComputeSinkDistances();
                    for (int l = 0; l < nodeCount; l++) {
                        if (labels[l] == nodeCount) {
                            sourceSideNodes.Add(nodes[l]);
                            labels[l] = maxLabel;
                        }
                    }
                    phase = 2;
                    ComputeSourceDistances();
                    continue;
                }
                int index = node.Index;
                // The sink keeps its excess. In phase 1, a node cut off from the sink waits for
                // phase 2.
                if (node == sink || (labels[index] == nodeCount && phase == 1)) {
                    continue;
                }
                int flow = excess[index];
                int label = labels[index];
                int minLabel = Infinity;
                // Out-edges are only used while the node can still reach the sink. In phase 2,
                // labels are at least nodeCount, so excess only travels backward over in-edges
                // that carry flow.
                if (labels[index] < nodeCount) {
                    IEdgeCursor iedgeCursor = node.GetOutEdgeCursor();
                    while (iedgeCursor.Ok) {
                        statistics.inspectionCount++;
                        Edge edge = iedgeCursor.Edge;
                        int index2 = edge.Index;
                        int residual = capacity[index2] - edgeFlow[index2];
                        if (residual != 0) {
                            Node target = edge.Target;
                            int index3 = target.Index;
                            int targetLabel = labels[index3];
                            // Any lower-labelled target is eligible. A target with zero excess is
                            // registered with the iterator before it receives flow, so it will be
                            // visited later.
                            if (targetLabel < label) {
                                statistics.pushCount++;
                                if (excess[index3] == 0) {
                                    nodeIterator.ReplaceAt(target, targetLabel);
                                }
                                if (flow <= residual) {
                                    excess[index3] += flow;
                                    edgeFlow[index2] += flow;
                                    flow = 0;
                                    break;
                                }
                                excess[index3] += residual;
                                edgeFlow[index2] += residual;
                                flow -= residual;
                            } else if (targetLabel < minLabel) {
                                minLabel = targetLabel;
                            }
                        }
                        iedgeCursor.Next();
                    }
                }
                // Leftover excess is returned by cancelling flow on in-edges whose tail has a
                // lower label; this is the reverse residual arc.
                if (flow > 0) {
                    IEdgeCursor iedgeCursor2;
                    for (iedgeCursor2 = node.GetInEdgeCursor(); iedgeCursor2.Ok; iedgeCursor2.Next()) {
                        statistics.inspectionCount++;
                        Edge edge2 = iedgeCursor2.Edge;
                        int index4 = edge2.Index;
                        if (edgeFlow[index4] == 0) {
                            continue;
                        }
                        Node source = edge2.Source;
                        int index5 = source.Index;
                        int sourceLabel = labels[index5];
                        if (sourceLabel < label) {
                            statistics.pushCount++;
                            if (excess[index5] == 0) {
                                nodeIterator.ReplaceAt(source, sourceLabel);
                            }
                            if (flow <= edgeFlow[index4]) {
                                edgeFlow[index4] -= flow;
                                excess[index5] += flow;
                                flow = 0;
                                break;
                            }
                            excess[index5] += edgeFlow[index4];
                            flow -= edgeFlow[index4];
                            edgeFlow[index4] = 0;
                        } else if (sourceLabel < minLabel) {
                            minLabel = sourceLabel;
                        }
                    }
                }
                // Whatever could not be pushed stays as excess; zero means the node is finished
                // for now.
                excess[index] = flow;
                if (flow <= 0) {
                    continue;
                }
                // Below the threshold, the node is relabelled directly; past it, all labels are
                // rebuilt and the node is picked up again through its positive excess.
                if (statistics.inspectionCount <= nextGlobalRelabel) {
                    statistics.relabelCount++;
                    if (phase == 1) {
                        // The decrement always runs. If other nodes still share the old label and
                        // minLabel + 1 stays below nodeCount, the node moves just above its lowest
                        // residual neighbour. Example: with nodeCount 6, label 2 shared with
                        // another node and minLabel 3, the new label is 4.
                        if (--labelCounts[label] != 0 && minLabel < nodeCount - 1) {
                            labels[index] = ++minLabel;
                            labelCounts[minLabel]++;
                            nodeIterator.InsertAt(node, minLabel);
                            continue;
                        }
                        // Otherwise the node is cut off from the sink. It gets nodeCount, which is
                        // not counted in labelCounts because that array has only nodeCount slots.
                        labels[index] = nodeCount;
                        // If no residual neighbour had a label below nodeCount, the node alone is
                        // cut off and no propagation is needed.
                        if (minLabel >= nodeCount) {
                            continue;
                        }
                        // Breadth-first walk over residual arcs: out-edges below capacity and
                        // in-edges carrying flow. Every node reached that still has a label below
                        // nodeCount is set to nodeCount and removed from labelCounts.
                        queue.Add(node);
                        while (!queue.IsEmpty()) {
                            Node node2 = queue.PopNode();
                            statistics.gapCount++;
                            for (IEdgeCursor iedgeCursor3 = node2.GetOutEdgeCursor(); iedgeCursor3.Ok; iedgeCursor3.Next()) {
                                Edge edge3 = iedgeCursor3.Edge;
                                int index7 = edge3.Index;
                                Node target2 = edge3.Target;
                                int index8 = target2.Index;
                                if (edgeFlow[index7] < capacity[index7] && labels[index8] < nodeCount) {
                                    queue.Add(target2);
                                    labelCounts[labels[index8]]--;
                                    labels[index8] = nodeCount;
                                }
                            }
                            for (IEdgeCursor iedgeCursor4 = node2.GetInEdgeCursor(); iedgeCursor4.Ok; iedgeCursor4.Next()) {
                                Edge edge4 = iedgeCursor4.Edge;
                                int index9 = edge4.Index;
                                Node source2 = edge4.Source;
                                int index10 = source2.Index;
                                if (edgeFlow[index9] > 0 && labels[index10] < nodeCount) {
                                    queue.Add(source2);
                                    labelCounts[labels[index10]]--;
                                    labels[index10] = nodeCount;
                                }
                            }
                        }
                        continue;
                    }
                    // Phase 2 relabel has no level counts or gap step: the node simply moves one
                    // above its lowest residual neighbour.
                    labels[index] = ++minLabel;
                    nodeIterator.InsertAt(node, minLabel);
                    continue;
                }
                // Global relabel. Phase 1 rebuilds sink distances from scratch, and
                // ComputeSinkDistances re-registers every node with positive excess.
                nextGlobalRelabel += globalRelabelInterval;
                statistics.globalRelabelCount++;
                nodeIterator.MoveNext();
                if (phase == 1) {
                    for (int i = 0; i < nodeCount; i++) {
                        labels[i] = nodeCount;
                    }
                    ComputeSinkDistances();
                    // Phase 2 starts early only if no nodes remain queued. Otherwise phase 1 goes
                    // on and the loop does the switch itself once the queue is empty.
                    if (!nodeIterator.HasNext()) {
                        for (int j = 0; j < nodeCount; j++) {
                            if (labels[j] == nodeCount) {
                                sourceSideNodes.Add(nodes[j]);
                                labels[j] = maxLabel;
                            }
                        }
                        phase = 2;
                        ComputeSourceDistances();
                    }
                    continue;
                }
                // Phase 2 only rebuilds the source-side labels, because nodes that can reach the
                // sink keep their labels.
                for (INodeCursor nodeCursor = sourceSideNodes.Nodes(); nodeCursor.Ok; nodeCursor.Next()) {
                    labels[nodeCursor.Node.Index] = maxLabel;
                }
                ComputeSourceDistances();
            }
            // Edges whose flow equals scaledInfinity are reported with the original Infinity
            // value; all others report their flow exactly.
            for (int e = 0; e < edgeCount; e++) {
                if (hasInfiniteCapacity && edgeFlow[e] == scaledInfinity) {
                    flowMap.SetInt(edges[e], Infinity);
                } else {
                    flowMap.SetInt(edges[e], edgeFlow[e]);
                }
            }
            statistics.CaptureElapsed();
            int sinkIndex = sink.Index;
            // A sink excess at or above scaledInfinity can only come from an unbounded path,
            // because finite capacities sum to less than scaledInfinity.
            if (hasInfiniteCapacity && excess[sinkIndex] >= scaledInfinity) {
                return Infinity;
            }
            return excess[sinkIndex];
        }
        statistics.CaptureElapsed();
        return 0;
    }

    /// <summary>
    /// Resets all per-run state, validates capacities, builds the preflow and the initial
    /// sink-distance labels. The caller must have ruled out source equal to sink.
    /// </summary>
    private void Initialize(Graph graph, Node sourceNode, Node sinkNode, IDataProvider capacities) {
        source = sourceNode;
        sink = sinkNode;
        nodeCount = graph.NodeCount;
        edgeCount = graph.EdgeCount;
        // Labels use the range 0 to 2n-1: below n in phase 1, and n to 2n-1 for source-side nodes
        // in phase 2.
        maxLabel = 2 * nodeCount - 1;
        phase = 1;
        nodes = graph.GetNodeArray();
        edges = new Edge[edgeCount];
        labels = new int[nodeCount];
        excess = new int[nodeCount];
        edgeFlow = new int[edgeCount];
        capacity = new int[edgeCount];
        if (ownsIterator) {
            nodeIterator = new NodeBucketQueue(maxLabel);
        }
        queue = new NodeList();
        sourceSideNodes = new NodeList();
        // Inspections between global relabels scale with graph size. Example: frequency 5 and 40
        // edges give 200.
        globalRelabelInterval = relabelFrequency * edgeCount;
        nextGlobalRelabel = globalRelabelInterval;
        scaledInfinity = 0;
        hasInfiniteCapacity = false;
        IEdgeCursor edgeCursor = graph.GetEdgeCursor();
        while (edgeCursor.Ok) {
            Edge edge = edgeCursor.Edge;
            int index = edge.Index;
            int @int = capacities.GetInt(edge);
            if (@int < 0) {
                throw new InvalidGraphStructureException("found negative capacity");
            }
            // scaledInfinity first holds the largest finite capacity; edges given as Infinity are
            // only flagged here.
            if (@int == Infinity) {
                hasInfiniteCapacity = true;
            } else if (@int > scaledInfinity) {
                scaledInfinity = @int;
            }
            edges[index] = edge;
            capacity[index] = @int;
            edgeCursor.Next();
        }
        if (hasInfiniteCapacity) {
            // The new bound exceeds the sum of all finite capacities. Example: finite capacities 3
            // and 7 with three edges give 7 * 3 + 1 = 22, which then replaces Infinity on the
            // unbounded edge. A product that wraps negative raises the exception below.
            scaledInfinity = scaledInfinity * edgeCount + 1;
            if (scaledInfinity < 0) {
                throw new Exception("MaxFlow Error:  Integer-Overflow by infinity scaling!");
            }
            for (int i = 0; i < edgeCount; i++) {
                if (capacity[i] == Infinity) {
                    capacity[i] = scaledInfinity;
                }
            }
        }
        // The source's out-edges are saturated to form the initial preflow, moving their capacity
        // into the targets' excess.
        for (IEdgeCursor outEdgeCursor = source.GetOutEdgeCursor(); outEdgeCursor.Ok; outEdgeCursor.Next()) {
            Edge edge2 = outEdgeCursor.Edge;
            int index2 = edge2.Index;
            int num = capacity[index2];
            if (num != 0) {
                edgeFlow[index2] = num;
                excess[edge2.Target.Index] += num;
                excess[source.Index] -= num;
            }
        }
        // ComputeSinkDistances only labels nodes whose label is at least nodeCount, so every label
        // is reset first.
        for (int j = 0; j < nodeCount; j++) {
            labels[j] = nodeCount;
        }
        ComputeSinkDistances();
    }

    /// <summary>
    /// Breadth-first search from the sink backward along residual arcs. Callers must set labels to
    /// nodeCount first. Reached nodes get their distance, with the sink at 0 and its unsaturated
    /// predecessors at 1, and are counted in a freshly allocated labelCounts. Those with positive
    /// excess are inserted into the iterator; unreached nodes keep nodeCount.
    /// </summary>
    private void ComputeSinkDistances() {
        queue.Add(sink);
        labels[sink.Index] = 0;
        labelCounts = new int[nodeCount];
        labelCounts[0] = 1;
        while (!queue.IsEmpty()) {
            Node node = queue.PopNode();
            int index = node.Index;
            int num = labels[index] + 1;
            IEdgeCursor iedgeCursor = node.GetOutEdgeCursor();
            while (iedgeCursor.Ok) {
                Edge edge = iedgeCursor.Edge;
                int index2 = edge.Index;
                // An out-edge carrying flow gives its target a reverse residual arc back to this
                // node.
                if (edgeFlow[index2] != 0) {
                    Node target = edge.Target;
                    int index3 = target.Index;
                    if (labels[index3] >= nodeCount) {
                        labels[index3] = num;
                        queue.Add(target);
                        labelCounts[num]++;
                        if (excess[index3] > 0) {
                            nodeIterator.InsertAt(target, num);
                        }
                    }
                }
                iedgeCursor.Next();
            }
            IEdgeCursor iedgeCursor2 = node.GetInEdgeCursor();
            while (iedgeCursor2.Ok) {
                Edge edge2 = iedgeCursor2.Edge;
                int index4 = edge2.Index;
                // An in-edge below capacity is a residual arc from its tail to this node.
                if (capacity[index4] != edgeFlow[index4]) {
                    Node source = edge2.Source;
                    int index5 = source.Index;
                    if (labels[index5] >= nodeCount) {
                        labels[index5] = num;
                        queue.Add(source);
                        labelCounts[num]++;
                        if (excess[index5] > 0) {
                            nodeIterator.InsertAt(source, num);
                        }
                    }
                }
                iedgeCursor2.Next();
            }
        }
    }

    /// <summary>
    /// Breadth-first search from the source forward along edges that carry flow, visiting only
    /// nodes marked maxLabel. A node at distance d gets label nodeCount + d and is inserted into
    /// the iterator if it holds excess.
    /// </summary>
    private void ComputeSourceDistances() {
        queue.Add(source);
        labels[source.Index] = nodeCount;
        while (!queue.IsEmpty()) {
            Node node = queue.PopNode();
            int index = node.Index;
            int num = labels[index] + 1;
            IEdgeCursor iedgeCursor = node.GetOutEdgeCursor();
            while (iedgeCursor.Ok) {
                Edge edge = iedgeCursor.Edge;
                int index2 = edge.Index;
                if (edgeFlow[index2] != 0) {
                    Node target = edge.Target;
                    int index3 = target.Index;
                    if (labels[index3] == maxLabel) {
                        labels[index3] = num;
                        if (excess[index3] > 0) {
                            nodeIterator.InsertAt(target, num);
                        }
                        queue.Add(target);
                    }
                }
                iedgeCursor.Next();
            }
        }
    }

    /// <summary>
    /// Counters that the solver increments directly, plus elapsed time taken between Reset and
    /// CaptureElapsed.
    /// </summary>
    internal class MaxFlowStatistics {
        private string elapsedTime;
        private ElapsedTimer timer;
        internal int relabelCount;
        internal int pushCount;
        internal int inspectionCount;
        internal int globalRelabelCount;
        internal int gapCount;

        internal MaxFlowStatistics() {
            timer = new ElapsedTimer();
        }

        /// <summary>
        /// Runs at the start of every ComputeMaxFlow call. If the run ends in an exception,
        /// elapsedTime stays "0".
        /// </summary>
        public virtual void Reset() {
            relabelCount = 0;
            pushCount = 0;
            inspectionCount = 0;
            globalRelabelCount = 0;
            gapCount = 0;
            elapsedTime = "0";
            timer.Start();
            timer.Reset();
        }

        /// <summary>
        /// Called on both return paths of ComputeMaxFlow to freeze the timer reading into the
        /// report.
        /// </summary>
        public virtual void CaptureElapsed() {
            elapsedTime = timer.ToString();
        }

        /// <summary>
        /// Multi-line report of time and each counter, beginning with a newline.
        /// </summary>
        public override string ToString() {
            return "\nMaxFlow-Statistics:\n   Time: " + elapsedTime + "\n   Pushes: " + pushCount.ToString() + "\n   Inspections: " + inspectionCount.ToString() + "\n   Relabels: " + relabelCount.ToString() + "\n   GlobalRelabels: " + globalRelabelCount.ToString() + "\n   Gaps: " + gapCount.ToString();
        }
    }
}
