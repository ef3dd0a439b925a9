/*
 * Solves a minimum-cost flow by repeated shortest paths. CYt.k reads capacities from edge groups
 * and costs from a map. It then pushes flow from source to sink one augmenting path at a time
 * until the supply is used, writes the flows to flowMap and returns their total cost.
 * FindShortestPath runs a Dijkstra-style search ordered by queue, over costs shifted by node
 * potentials that it updates after each search. After each augmentation, sl inspects cycles of
 * paired edges and raises some costs, which steers later searches. CYx and CYB form an indexed
 * binary min-heap whose entries track their own position, so they can be removed or re-keyed in
 * place.
 */
namespace H
{
    using System;
    using zaldaNia.jalsaTro.Algorithms;

    /// <summary>
    /// 1-based binary min-heap keyed on CYB.V. Slot 0 is a sentinel, and each entry's Q is kept
    /// equal to its slot, so V(CYB) and bx(CYB,int) can find it without searching.
    /// </summary>
    sealed class CYx
    {
        private CYB[] heap;
        private int size;

        public CYx(int n)
        {
            // n + 2 slots: slot 0 for the sentinel, 1..n for entries, and one more because bx
            // writes heap[size + 1].
            this.heap = new CYB[n + 2];
            this.size = 0;
        }

        public void M(int c, CYB cand)
        {
            size++;
            cand.V = c;
            cand.Q = size;
            // At most n entries fit. The new entry starts in slot size and moves up.
            C(size, cand);
        }

        public void M()
        {
            for (int n = 1; n <= size; n++) heap[n] = null;
            size = 0;
        }

        public void C(int pos, CYB cand)
        {
            // Putting cand in slot 0 stops the climb at the root: when parent reaches 0, k is cand
            // itself, and k.V > cand.V is false.
            heap[0] = cand;
            int parent = pos >> 1;
            CYB k = heap[parent];
            // Only parents with strictly larger keys move down, so an equal key stops the climb.
            while (k.V > cand.V)
            {
                heap[pos] = k;
                k.Q = pos;
                pos = parent;
                parent >>= 1;
                k = heap[parent];
            }
            heap[pos] = cand;
            cand.Q = pos;
        }

        public void bx(int pos, CYB cand)
        {
            int child = pos << 1;
            heap[size + 1] = heap[size];
            while (child <= size)
            {
                CYB k = heap[child];
                // Takes the smaller child; the right child is only looked at when child < size,
                // that is, when it exists.
                if ((child < size) && (heap[child + 1].V < k.V)) k = heap[child = child + 1];
                if (cand.V <= k.V) break;
                heap[pos] = k;
                k.Q = pos;
                pos = child;
                child <<= 1;
            }
            heap[pos] = cand;
            cand.Q = pos;
        }

        /// <summary>
        /// Removes c by moving the last entry into c's slot. That entry is sifted up when its key
        /// is not larger than c's and down otherwise; if c was the last entry, nothing moves.
        /// </summary>
        public void V(CYB c)
        {
            CYB l = heap[size];
            heap[size] = null;
            size--;
            if (c == l) { }
            else if (l.V <= c.V) C(c.Q, l);
            else bx(c.Q, l);
        }

        /// <summary>
        /// Only sifts up, so num must not exceed the old key or the heap order breaks.
        /// </summary>
        public void bx(CYB c, int num)
        {
            c.V = num;
            C(c.Q, c);
        }

        /// <summary>
        /// Returns the minimum without removing it. When the heap is empty this is null, because
        /// removal and clearing null the vacated slots.
        /// </summary>
        public CYB C()
        {
            return heap[1];
        }

        public bool a()
        {
            return size == 0;
        }

        public int Y()
        {
            return size;
        }
    }

    /// <summary>
    /// Heap entry: V is its key and Q its current slot, both maintained by CYx; M and h hold the
    /// node and int given at construction.
    /// </summary>
    sealed class CYB
    {
        internal int V;
        internal Ya M;
        internal int h;

        internal int Q;

        internal CYB(Ya u, int i)
        {
            M = u;
            h = i;
        }
    }

    sealed class CYt : CMC
    {
        sealed class Statistics
        {
            private string elapsed;
            private Cs timer;

            internal int Augmentations;
            internal int ExtractMins;

            private readonly CYt owner;

            //konstruktor
            public Statistics(CYt a)
            {
                owner = a;
                timer = new Cs();
            }

            //initialize
            public void Start()
            {
                // The counters are reset at the start of every k call, so the text reflects only
                // the last run.
                Augmentations = 0;
                ExtractMins = 0;
                elapsed = "0";
                timer.j();
                timer.X();
            }

            //ende
            public void Stop()
            {
                elapsed = CKf.Q<object>(timer, 372, 'Ī');
            }

            public override string ToString()
            {
                return "\nMinCostFlow-Statistics:\n" +
                       "   Time: " + elapsed +
                       "\n   Augmentations : " + Augmentations +
                       "\n   ExtractMins: " + ExtractMins;
            }
        }


        Graph graph;
        /// <summary>
        /// Per-edge arrays are indexed by edge.U and per-node arrays by node.U, and they are sized
        /// network.L and network.R, so those indices must stay below these counts.
        /// </summary>
        int[] capacities;
        int[] costs;
        int[] distances;
        /// <summary>
        /// Potentials persist across the searches of one k call. They start at 0 because k
        /// allocates the array fresh.
        /// </summary>
        int[] potentials;
        int[] flows;
        /// <summary>
        /// Each edge's CMG group supplies its capacity (b), a usage counter v checked against t,
        /// and the edge pair read by Partner.
        /// </summary>
        CMG[] groupOf;
        int edgeCount;
        int nodeCount;

        Statistics statistics;
        Kz queue;

        YG nodeLabels;
        YE reached;
        YE groupLists;

        /// <summary>
        /// Successor and predecessor of each edge, as read from nextMap and previousMap; sl walks
        /// them as cycles.
        /// </summary>
        YC[] nextEdges;
        YC[] previousEdges;
        /// <summary>
        /// Scratch space for sl: two sides by four intervals.
        /// </summary>
        YC[][] intervalStarts;
        YC[][] intervalEnds;


        public CYt()
        {
            statistics = new Statistics(this);
        }

        public string a()
        {
            return CKf.Q<object>(statistics, 358, 'ĸ');
        }

        /// <summary>
        /// The labels are only used in log and exception text, but a(Graph) and the negative-cost
        /// log lines dereference them.
        /// </summary>
        public void a(YG value)
        {
            nodeLabels = value;
        }

        /// <summary>
        /// A supply of 0 or less skips augmentation, so every flow is 0 and the returned cost is 0.
        /// </summary>
        public int k(Graph network, Ya source,
                     Ya sink, YY costMap,
                     YY flowMap, int supply,
                     YE edgeGroups, YE lists,
                     YY previousMap, YY nextMap)
        {
            edgeCount = network.L;
            nodeCount = network.R;
            graph = network;
            capacities = new int[edgeCount];
            costs = new int[edgeCount];
            distances = new int[nodeCount];
            groupOf = new CMG[edgeCount];
            potentials = new int[nodeCount];
            flows = new int[edgeCount];

            object[] predecessors = new object[nodeCount];
            int[] residuals = new int[edgeCount];
            nextEdges = new YC[edgeCount];
            previousEdges = new YC[edgeCount];
            intervalStarts = new YC[2][] { new YC[4], new YC[4] };
            intervalEnds = new YC[2][] { new YC[4], new YC[4] };

            groupLists = lists;
            reached = new YE(network.R);
            statistics.Start();
            queue = new GC(network);

            // An edge listed in no group keeps capacity 0, so its residual is 0 and the search
            // never uses it forward. A negative group capacity throws.
            for (int i = 0; i < edgeGroups.Count; i++)
            {
                CMG group = (CMG)edgeGroups.F(i);
                YU groupEdges = group.d();
                while (groupEdges.g)
                {
                    int index = groupEdges.v.U;
                    groupOf[index] = group;
                    capacities[index] = group.b();
                    if (capacities[index] < 0)
                    {
                        throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("found negative capacity");
                    }
                    groupEdges.e();
                }
            }

            int remaining = supply;
            YU edges = graph.AP();
            while (edges.g)
            {
                YC edge = edges.v;
                int index = edge.U;
                costs[index] = costMap.W(edge);
                residuals[index] = capacities[index];
                nextEdges[edge.U] = (YC)nextMap.D(edge);
                previousEdges[edge.U] = (YC)previousMap.D(edge);
                edges.e();
            }

            // Each pass finds one path and sends amount along it, until the supply is used up.
            while (remaining >= 1)
            {
                statistics.Augmentations++;
                FindShortestPath(source, sink, costs, residuals, flows, predecessors);

                // The bottleneck is the smallest residual, or room left in the group, on forward
                // edges and the smallest flow on edges used backwards, capped by the remaining supply.
                int amount = remaining;
                Ya node = sink;
                while (node != source)
                {
                    // When the search never reached the sink, predecessors[sink] is null, which
                    // fails the type check and throws.
                    object predecessor = predecessors[node.U];
                    if (!(predecessor is YC))
                    {
                        throw new System.Exception("Unknown predecesor type !");
                    }
                    YC edge = (YC)predecessor;
                    int limit;
                    // The predecessor edge was used backwards when node is not its R end; then the
                    // limit is its current flow. Example: remaining 5, a forward edge with
                    // residual 3 and group room 2, and a backward edge with flow 4 give amount 2.
                    if (node != edge.R)
                    {
                        limit = flows[edge.U];
                        node = edge.R;
                    }
                    else
                    {
                        limit = Math.Min(residuals[edge.U], groupOf[edge.U].t - groupOf[edge.U].v);
                        node = edge.J;
                    }
                    if (limit < amount) amount = limit;
                }

                node = sink;
                while (node != source)
                {
                    YC edge = (YC)predecessors[node.U];
                    int index = edge.U;
                    if (node == edge.R)
                    {
                        flows[index] += amount;
                        // Only forward use raises the group counter v, which the search compares
                        // against t to shut a full group.
                        groupOf[index].v += amount;
                        residuals[index] -= amount;
                        node = edge.J;
                    }
                    else
                    {
                        flows[index] -= amount;
                        residuals[index] += amount;
                        node = edge.R;
                    }
                }
                remaining -= amount;
                // sl may change costs after every augmentation, so the next search already sees
                // the new values.
                sl();
            }

            int totalCost = 0;
            YU flowEdges = graph.AP();
            while (flowEdges.g)
            {
                YC edge = flowEdges.v;
                int index = edge.U;
                // The costs array is used as it stands after the last sl call.
                totalCost += flows[index] * costs[index];

                flowMap.A(edge, flows[index]);
                flowEdges.e();
            }
            statistics.Stop();
            return totalCost;
        }

        void FindShortestPath(Ya source, Ya sink, int[] edgeCosts, int[] residuals, int[] edgeFlows, object[] predecessors)
        {
            queue.te();
            for (int i = 0; i < nodeCount; i++)
            {
                distances[i] = int.MaxValue;
                predecessors[i] = null;
            }
            reached.Clear();
            distances[source.U] = 0;
            queue.PA(source, 0);
            while (!queue.T)
            {
                statistics.ExtractMins++;

                Ya u = queue.tu();
                int v = u.U;
                reached.Add(u);
                if (sink == u) break;
                // The candidate value for neighbor w is distances[v] + potentials[v] -
                // potentials[w], plus the edge cost for forward use or minus it for backward use.
                int reducedBase = distances[v] + potentials[v];
                for (YC e = u.u; e != null; e = e.k)
                {
                    int index = e.U;
                    // Forward use needs one unit of residual and a group whose counter v is still
                    // below t.
                    if (residuals[index] < 1) continue;
                    if (groupOf[index].v >= groupOf[index].t) continue;
                    Ya target = e.R;
                    int w = target.U;
                    int num = reducedBase - potentials[w] + edgeCosts[index];

                    if (num >= distances[w]) continue;

                    if (distances[w] == int.MaxValue)
                    {
                        // A negative forward value is only logged: the node is not queued, yet its
                        // distance and predecessor are still set below.
                        if (num >= 0)
                            queue.PA(target, num);
                        else
                            Yf.i("insert: Out edges smaller 0: " + nodeLabels.D(u) + " -> " + nodeLabels.D(target) + " : " + num);
                    }
                    else
                    {
                        if (num >= 0)
                            queue.Pc(target, num);
                        else
                            Yf.i("decrease: Out edges smaller 0: " + nodeLabels.D(u) + " -> " + nodeLabels.D(target) + " : " + num);
                    }

                    distances[w] = num;
                    predecessors[w] = e;
                }
                for (YC e = u.O; e != null; e = e.P)
                {
                    int index = e.U;
                    if (edgeFlows[index] < 1) continue;
                    // Backward use needs flow on the edge, and only edges whose group.d().k is at
                    // most 1 are taken.
                    if (groupOf[index].d().k > 1) continue;
                    Ya target = e.J;
                    int w = target.U;
                    int num = reducedBase - potentials[w] - edgeCosts[index];

                    // Unlike forward edges, negative values here are logged and still passed to
                    // the queue.
                    if (num < 0) Yf.i("In edges smaller 0: " + num);

                    if (num >= distances[w]) continue;

                    if (distances[w] == int.MaxValue)
                        queue.PA(target, num);
                    else
                        queue.Pc(target, num);

                    distances[w] = num;
                    predecessors[w] = e;
                }
            }

            int sinkDistance = distances[sink.U];
            // Only extracted nodes change: each gets distances[w] - sinkDistance added. For
            // example, sinkDistance 7 and distance 3 add -4, and the sink itself adds 0. A sink
            // distance of 0 leaves all potentials unchanged.
            if (sinkDistance == 0) return;
            for (int i = 0; i < reached.Count; i++)
            {
                int w = ((Ya)reached.F(i)).U;
                potentials[w] += distances[w] - sinkDistance;
            }
        }

        /// <summary>
        /// For each group list, finds a start edge on the cycle of the list's first group. It
        /// splits the backward walk into runs by which edge of each pair carries flow, and when
        /// interval reaches 3 it sets the cost of the partners inside each run to 10000.
        /// </summary>
        public void sl()
        {
            for (int i = 0; i < groupLists.Count; i++)
            {
                YE list = (YE)groupLists.F(i);
                if (list.Count == 0) continue;
                CMG group = (CMG)list.F(0);
                YC e = group.d().v;
                YC start = null, anchor = null;
                int steps = 0;
                // Scans forward, remembering the last edge with flow as anchor. Once an anchor
                // exists, the partner of the current edge becomes start if it has flow. The cap of
                // list.Count + 3 steps ends the scan when no such edge turns up.
                do
                {
                    if (flows[e.U] > 0) anchor = e;
                    if (anchor != null && flows[Partner(e).U] > 0) start = Partner(e);
                    e = nextEdges[e.U];
                    steps++;
                }
                while (start == null && steps < list.Count + 3);

                if (start == null) continue;

                // A partner with flow flips side, and interval grows only on a flip from side 1
                // back to 0. Flips 1 to 7 give interval 0,1,1,2,2,3,3; an eighth flip makes it 4
                // and throws.
                int interval = 0;
                intervalStarts[0][0] = start;
                intervalEnds[0][0] = start;
                int side = 0;
                e = previousEdges[start.U];
                // The walk ends only on returning to start, so previousEdges must lead back to
                // start.
                while (e != start)
                {
                    YC own, partner;
                    if (side != 0)
                    {
                        partner = e;
                        own = Partner(e);
                    }
                    else
                    {
                        own = e;
                        partner = Partner(e);
                    }

                    // On the current side, intervalEnds holds the last own edge with flow seen in
                    // the run.
                    if (flows[own.U] > 0) intervalEnds[side][interval] = own;

                    if (flows[partner.U] > 0)
                    {
                        interval += side;
                        if (interval > 3) throw new System.Exception("Too many intervals !!!!");
                        side = 1 - side;
                        intervalStarts[side][interval] = partner;
                        intervalEnds[side][interval] = partner;
                    }
                    e = previousEdges[e.U];
                }

                if (interval != 3) continue;

                for (int n = 0; n < 4; n++)
                {
                    // Side-0 runs are walked backwards from start to end and side-1 runs forwards
                    // from end to start, matching how they were recorded. The end of a side-0 run
                    // and the start of a side-1 run are not changed.
                    for (YC o = intervalStarts[0][n]; o != intervalEnds[0][n]; o = previousEdges[o.U])
                    {
                        costs[Partner(o).U] = 10000;
                    }
                    for (YC p = intervalEnds[1][n]; p != intervalStarts[1][n]; p = nextEdges[p.U])
                    {
                        costs[Partner(p).U] = 10000;
                    }
                }
            }
        }

        /// <summary>
        /// Returns c[1] when b is c[0], otherwise c[0], so the group's a() array needs at least two
        /// edges.
        /// </summary>
        YC Partner(YC b)
        {
            YC[] c = groupOf[b.U].a();
            if (c[0] != b) return c[0];
            return c[1];
        }

        /// <summary>
        /// After a k call, checks 0 &lt;= flow &lt;= capacity for every edge and throws on the
        /// first violation.
        /// </summary>
        public void a(Graph graph)
        {
            Yf.i("");
            Yf.i("Check invariant");
            YU e = graph.AP();
            int j;
            while (e.g)
            {
                YC o = e.v;

                string s = nodeLabels.D(o.J) + " -> " + nodeLabels.D(o.R);

                j = o.U;

                if (flows[j] < 0)
                {
                    Yf.i("Negative flow");
                    throw new System.Exception("Negative flow: " + s);
                }
                if (flows[j] > capacities[j])
                {
                    Yf.i("Flow > capacity");
                    throw new System.Exception("flow > capacity: " + s);
                }
                e.e();
            }
        }
    }
}
