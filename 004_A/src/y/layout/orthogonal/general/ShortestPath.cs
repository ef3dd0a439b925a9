/*
 * Min-cost flow class that keeps capacity, cost and flow arrays indexed by edge index, along with
 * face and edge group data for walking faces. PenalizeIntervals reads flow and the face links to
 * raise the cost of hops inside alternating flow intervals. getHop gives an edge's partner in its
 * group. CheckInvariant checks each edge's flow against 0 and its capacity. FlowStatistics records
 * the time and counts that Statistics prints.
 */
using System;

namespace y.layout.orthogonal.general
{
    sealed class ShortestPath : IMinCostFlow
    {
        private zaldaNia.jalsaTro.Algorithms.Graph graph;
        private int[] capacity;
        private int[] cost;
        private int[] excess;
        private int[] potential;
        private int[] flow;
        private EdgeGroup[] edgeGroups;
        private int nodeCount;
        private int edgeCount;
        private FlowStatistics statistics;
        private NodeHeap heap;
        private INodeMap nodeLabels;
        private IndexedList groups;
        private IndexedList faceLists;
        private Edge[] faceNext;
        private Edge[] cyclicNext;
        /// <summary>
        /// Two rows, one for each side of a face walk, each with interval slots indexed by j, which
        /// PenalizeIntervals keeps at most 3.
        /// </summary>
        private Edge[][] intervalStart;
        private Edge[][] intervalEnd;

        public ShortestPath()
        {
            statistics = new FlowStatistics();
        }

        public string Statistics
        {
            get { return statistics.ToString(); }
        }

        public INodeMap NodeLabels
        {
            set { nodeLabels = value; }
        }

        /// <summary>
        /// For each face, it first looks, within list.Count + 3 steps, for an edge whose hop carries
        /// flow once some edge with flow has been passed; that hop is the start. The walk then
        /// alternates sides to collect intervals. Only a face with exactly four intervals gets the
        /// 10000 cost on the hops inside them.
        /// </summary>
        public void PenalizeIntervals()
        {
            for (var c = 0; c < faceLists.Count; c++)
            {
                var list = (IndexedList)faceLists.ElementAt(c);
                if (list.Count == 0)
                    continue;
                // The search for a start begins at the first edge of the face's first group.
                var group = (EdgeGroup)list.ElementAt(0);
                var edge = group.Edges().Edge;
                Edge start = null;
                Edge withFlow = null;
                var steps = 0;
                do
                {
                    if (flow[edge.Index] > 0)
                        withFlow = edge;
                    if (withFlow != null && flow[getHop(edge).Index] > 0)
                        start = getHop(edge);
                    edge = faceNext[edge.Index];
                    steps++;
                }
                while (start == null && steps < list.Count + 3);
                // When the step limit passes without a start, the face is left unchanged.
                if (start == null)
                    continue;
                var j = 0;
                intervalStart[0][0] = start;
                intervalEnd[0][0] = start;
                // side switches between 0 and 1 each time a hop with flow is met. j grows only on
                // a switch from side 1 back to side 0, so both sides share interval number j.
                // Trace: [0][0], then [1][0], [0][1], [1][1] and so on; j reaches 3 once [0][3]
                // opens.
                var side = 0;
                edge = cyclicNext[start.Index];
                while (edge != start)
                {
                    Edge last, next;
                    // On side 0 the current edge can close an interval and its hop can open the
                    // next one; on side 1 the two roles swap.
                    if (side != 0)
                    {
                        next = edge;
                        last = getHop(edge);
                    }
                    else
                    {
                        last = edge;
                        next = getHop(edge);
                    }
                    // Each flow-carrying closing edge moves the end of the current interval
                    // forward.
                    if (flow[last.Index] > 0)
                        intervalEnd[side][j] = last;
                    if (flow[next.Index] > 0)
                    {
                        j += side;
                        // A fifth interval on a side aborts the run with an exception.
                        if (j > 3)
                            throw new Exception("Too many intervals !!!!");
                        side = 1 - side;
                        intervalStart[side][j] = next;
                        intervalEnd[side][j] = next;
                    }
                    edge = cyclicNext[edge.Index];
                }
                if (j != 3)
                    continue;
                for (var o = 0; o < 4; o++)
                {
                    // Side 0 intervals are walked forward by cyclicNext from start to end, and
                    // side 1 intervals by faceNext from end to start. The final edge of each walk
                    // is excluded, and each hop reached gets cost 10000.
                    for (var e = intervalStart[0][o]; e != intervalEnd[0][o]; e = cyclicNext[e.Index])
                        cost[getHop(e).Index] = 10000;
                    for (var e = intervalEnd[1][o]; e != intervalStart[1][o]; e = faceNext[e.Index])
                        cost[getHop(e).Index] = 10000;
                }
            }
        }

        /// <summary>
        /// Returns the other member of the edge's group, looking only at its first two edges, so
        /// the group must hold at least two.
        /// </summary>
        private Edge getHop(Edge edge)
        {
            var arr = edgeGroups[edge.Index].ToArray();
            if (arr[0] != edge)
                return arr[0];
            return arr[1];
        }

        /// <summary>
        /// Checks every edge of the given graph rather than the field, reading flow and capacity by
        /// edge index. nodeLabels must be set first, because each label is built before the checks
        /// run.
        /// </summary>
        public void CheckInvariant(zaldaNia.jalsaTro.Algorithms.Graph graph)
        {
            DebugTrace.Log(string.Empty);
            DebugTrace.Log("Check invariant");
            for (var ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
            {
                var edge = ec.Edge;
                var label = nodeLabels.Get(edge.Source) + " -> " + nodeLabels.Get(edge.Target);
                var index = edge.Index;
                if (flow[index] < 0)
                {
                    DebugTrace.Log("Negative flow");
                    throw new Exception("Negative flow: " + label);
                }
                if (flow[index] > capacity[index])
                {
                    DebugTrace.Log("Flow > capacity");
                    throw new Exception("flow > capacity: " + label);
                }
            }
        }

        private sealed class FlowStatistics
        {
            private string time;
            private TimeWatch timer;
            internal int augmentations;
            internal int extractMins;

            internal FlowStatistics()
            {
                timer = new TimeWatch();
            }

            /// <summary>
            /// Zeroes the counters and restarts the timer. Call it before a run so that Stop
            /// captures that run's time.
            /// </summary>
            public void Start()
            {
                augmentations = 0;
                extractMins = 0;
                time = "0";
                timer.Reset();
                timer.Start();
            }

            public void Stop()
            {
                // Stores the timer's text. Before the first Start, time is null, and ToString
                // prints it as empty.
                time = timer.ToString();
            }

            public override string ToString()
            {
                return string.Concat(new object[]
                {
                    "\nMinCostFlow-Statistics:\n   Time: ", time,
                    "\n   Augmentations : ", augmentations,
                    "\n   ExtractMins: ", extractMins
                });
            }
        }
    }
}
