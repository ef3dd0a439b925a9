/*
 * Holds per-edge arrays indexed by an edge's D (next, prev, capacity, cost, edgePairs) and a
 * Statistics object. i() goes through the intervals and walks each interval's edge cycle through
 * next and prev. When both sides hold four ranges, it raises cost to 10000 on the twins along
 * them. i() needs intervals, these arrays and sideStart and sideEnd (two rows of at least four
 * entries) set up beforehand. a() returns the statistics text, and a(Sa) stores the node map.
 */
namespace E {
    /// <summary> Framework class for successive shortest paths algorithm.
    /// </summary>
    internal sealed class HWk : HaN {
        private zaldaNia.jalsaTro.Algorithms.Graph graph;
        private int[] supply;
        private int[] cost;
        private int[] potential;
        private int[] distance;
        private int[] capacity;
        private HaP[] edgePairs;
        private int totalFlow;
        private int iterations;
        private HWk.Statistics statistics;
        private WX edgeMap;
        private Sa nodeMap;
        private Sy paths;
        private Sy intervals;
        private HZ[] next;
        private HZ[] prev;
        private HZ[][] sideStart;
        private HZ[][] sideEnd;
        public HWk() {
            statistics = new HWk.Statistics();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string a() {
            // Appending an empty string turns the Statistics into its ToString text.
            return statistics + "";
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void a(Sa b) {
            nodeMap = b;
        }
        public void i() {
            for (int b = 0; b < intervals.get_Count(); b++) {
                Sy interval = (Sy)intervals.J(b);
                if (interval.get_Count() == 0) {
                    continue;
                }
                /* search the first edge of the interval */
                HaP hec = (HaP)interval.J(0);
                HZ e = hec.d().s;
                HZ first = null;
                HZ candidate = null;
                int count = 0;
                // Walks forward with next from the interval's first edge. candidate keeps the
                // latest edge with capacity, and first becomes the twin of the first such edge, at
                // or after candidate, whose twin also has capacity. The bound of size+3 steps ends
                // the walk, and the interval is skipped if nothing is found.
                do {
                    if (capacity[e.D] > 0) {
                        candidate = e;
                    }
                    if (candidate != null && capacity[twin(e).D] > 0) {
                        first = twin(e);
                    }
                    e = next[e.D];
                    count++;
                } while (first == null && count < interval.get_Count() + 3);
                if (first == null) {
                    continue;
                }
                /* collect the sides of the interval */
                int k = 0;
                int side = 0;
                sideStart[0][0] = first;
                sideEnd[0][0] = first;
                // Walks backward with prev until it reaches first again. On side 0 the walked edge
                // is the side edge and its twin the turn edge; side 1 swaps these roles. A side
                // edge with capacity moves the current range's end. A turn edge with capacity
                // flips side and opens a new range, and k grows only when flipping back from side
                // 1 to 0.
                for (e = prev[first.D]; e != first; e = prev[e.D]) {
                    HZ sideEdge, turnEdge;
                    if (side != 0) {
                        turnEdge = e;
                        sideEdge = twin(e);
                    } else {
                        sideEdge = e;
                        turnEdge = twin(e);
                    }
                    if (capacity[sideEdge.D] > 0) {
                        sideEnd[side][k] = sideEdge;
                    }
                    if (capacity[turnEdge.D] > 0) {
                        k += side;
                        if (k > 3) {
                            throw new System.Exception("Too many intervals !!!!");
                        }
                        side = 1 - side;
                        sideStart[side][k] = turnEdge;
                        sideEnd[side][k] = turnEdge;
                    }
                }
                // Intervals where k ends below 3 are skipped, so cost changes only where both rows
                // hold four ranges.
                if (k != 3) {
                    continue;
                }
                for (int o = 0; o < 4; o++) {
                    // Side-0 ranges are walked backward and side-1 ranges forward, the same way
                    // they were collected. The stop edge itself does not get the cost.
                    for (HZ current = sideStart[0][o]; current != sideEnd[0][o]; current = prev[current.D]) {
                        cost[twin(current).D] = 10000;
                    }
                    for (HZ current = sideEnd[1][o]; current != sideStart[1][o]; current = next[current.D]) {
                        cost[twin(current).D] = 10000;
                    }
                }
            }
        }
        private HZ twin(HZ o) {
            // The pair is found through o.D, and whichever entry is not o is returned; if o is in
            // neither entry, pair[0] is returned.
            HZ[] pair = edgePairs[o.D].a();
            return pair[0] != o ? pair[0] : pair[1];
        }
        /// <summary>
        /// Counts augmentations and extractMins and keeps the stopwatch reading as text. reset
        /// clears these and sets time to "0" until readTime copies the stopwatch text.
        /// </summary>
        private sealed class Statistics {
            private string time;
            private Hd stopWatch;
            internal int augmentations;
            internal int extractMins;
            internal Statistics() {
                stopWatch = new Hd();
            }
            /// <summary> Resetting the counters and starting the stopwatch.</summary>
            public void reset() {
                augmentations = 0;
                extractMins = 0;
                time = "0";
                stopWatch.B();
                stopWatch.oP();
            }
            /// <summary> Reading the time of the stopwatch.</summary>
            public void readTime() {
                time = stopWatch + "";
            }
            public override string ToString() {
                return "\n" + "MinCostFlow-Statistics:" + "\n" + "   Time: " + time + "\n" + "   Augmentations : " + augmentations + "\n" + "   ExtractMins: " + extractMins;
            }
        }
    }
}
