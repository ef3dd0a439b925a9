/*
 * Sends a requested amount of flow from source to target at minimum total cost by repeated
 * shortest-path augmentation, with each dart taking its capacity from the edge group it belongs
 * to. After each run, q looks for dart pairs in which both darts carry one unit. It measures the
 * flow path behind each dart by following the next-dart map, zeroes capacities along one side, and
 * solves again until no such pair is left. The final per-dart flow goes into the caller's flow map
 * and the cost is returned. p runs q and hands the whole problem to Dnj when a predecessor entry
 * on the path is not a dart.
 */
using System;
#pragma warning disable 109
namespace S {
    internal sealed class DRH : DRf {
        /// <summary>
        /// Group owning each dart, indexed by the dart's h; the block methods use it to find a
        /// dart's partner.
        /// </summary>
        protected DRw[] S;
        private zaldaNia.jalsaTro.Algorithms.Graph graph;
        private int[] capacities;
        private int[] costs;
        private int[] nodeValues;
        private int[] nodeMarks;
        private int[] flow;
        private int edgeCount;
        private int nodeCount;
        private DnR nodeQueue;
        private KD nodeList;
        private Dz[] previousDarts;
        private Dz[] nextDarts;
        private int[] residualCapacities;
        /// <summary>
        /// Predecessor of each node, indexed by node K and filled by Q; ComputeFlow needs a dart at
        /// every node on the way back from V.
        /// </summary>
        internal object[] P;
        /// <summary>
        /// A, ckv, V and ckw keep the flow amount, source, target and cost map of the current q
        /// call for ComputeFlow.
        /// </summary>
        internal int A;
        internal eP ckv;
        internal eP V;
        internal eL ckw;
        internal Dnu[] W;
        public
        int p(zaldaNia.jalsaTro.Algorithms.Graph network, eP source, eP target, eL costMap, eL flowMap, int flowAmount, KD edgeGroups, KD groupSets,
              eL nextDartMap, eL previousDartMap) {
            try {
                // An UnknownPredecessorException from q is caught here, and the same arguments are
                // solved again by a new Dnj.
                return this.q(network, source, target, costMap, flowMap, flowAmount, edgeGroups, groupSets, nextDartMap, previousDartMap);
            } catch (DRH.UnknownPredecessorException) {
                Dnj fallback = new Dnj();
                return fallback.p(network, source, target, costMap, flowMap, flowAmount, edgeGroups, groupSets, nextDartMap, previousDartMap);
            }
        }
        protected
        int q(zaldaNia.jalsaTro.Algorithms.Graph network, eP source, eP target, eL costMap, eL flowMap, int flowAmount, KD edgeGroups, KD groupSets,
              eL nextDartMap, eL previousDartMap) {
            this.A = flowAmount;
            this.ckv = source;
            this.V = target;
            this.edgeCount = network.M;
            this.nodeCount = network.H;
            this.graph = network;
            this.capacities = new int [this.edgeCount];
            this.costs = new int [this.edgeCount];
            this.nodeValues = new int [this.nodeCount];
            this.nodeMarks = new int [this.nodeCount];
            this.flow = new int [this.edgeCount];
            this.P = new object [this.nodeCount];
            this.residualCapacities = new int [this.edgeCount];
            this.previousDarts = new Dz [this.edgeCount];
            this.nextDarts = new Dz [this.edgeCount];
            this.ckw = costMap;
            this.S = new DRw [this.edgeCount];
            this.nodeList = new KD(network.H);
            this.nodeQueue = new DnR(this.nodeCount);
            // Every dart of a group gets the group's capacity, and a negative value throws before
            // any flow is computed.
            for (int groupIndex = 0; groupIndex < edgeGroups.Count; groupIndex++) {
                DRw group = (DRw) edgeGroups.A(groupIndex);
                for (eD darts = group.d(); darts.L; ((Df) darts).h()) {
                    Dz dart = darts.h;
                    int index = dart.h;
                    this.S[dart.h] = group;
                    this.capacities[index] = group.b();
                    if (this.capacities[index] < 0) {throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("found negative capacity");}
                }
            }
            // Previous and next darts are copied into arrays indexed by h, so path tracing reads
            // arrays instead of maps.
            for (eD edges = this.graph.pj(); edges.L; ((Df) edges).h()) {
                Dz edge = edges.h;
                this.previousDarts[edge.h] = (Dz) previousDartMap.u(edge);
                this.nextDarts[edge.h] = (Dz) nextDartMap.u(edge);
            }
            this.W = new Dnu [this.nodeCount];
            for (eR nodes = network.pL(); nodes.L; nodes.h()) {
                eP node = nodes.A;
                this.W[node.K] = new Dnu(node, node.K);
            }
            int result;
            int conflicts;
            // Capacities zeroed by the block methods stay zero across rounds, because ComputeFlow
            // rebuilds residuals from capacities each time.
            do {
                result = this.ComputeFlow();
                conflicts = 0;
                for (int setIndex = 0; setIndex < groupSets.Count; setIndex++) {
                    KD pairs = (KD) groupSets.A(setIndex);
                    bool blocked = false;
                    int firstTotal = 0;
                    int secondTotal = 0;
                    for (int pairIndex = 0; pairIndex < pairs.Count; pairIndex++) {
                        DRw pair = (DRw) pairs.A(pairIndex);
                        // Only pairs in which both darts carry exactly one unit count as
                        // conflicts.
                        if (this.flow[pair.T[0].h] != 1) {continue;}
                        if (this.flow[pair.T[1].h] != 1) {continue;}
                        conflicts++;
                        // The path is traced from the dart after T[0] while darts carry flow,
                        // summing the cost of each dart's group partner; the partner of the first
                        // dart without flow is added too.
                        Dz dart = this.nextDarts[pair.T[0].h];
                        int firstLength = 0;
                        for (; this.flow[dart.h] == 1; dart = this.nextDarts[dart.h]) {
                            firstLength += costMap.m(this.S[dart.h].a(dart));
                        }
                        firstLength += costMap.m(this.S[dart.h].a(dart));
                        int secondLength = 0;
                        dart = this.nextDarts[pair.T[1].h];
                        for (; this.flow[dart.h] == 1; dart = this.nextDarts[dart.h]) {
                            secondLength += costMap.m(this.S[dart.h].a(dart));
                        }
                        secondLength += costMap.m(this.S[dart.h].a(dart));
                        // Example: with firstLength 450 and secondLength 120, the first side is
                        // over 400, and since 120 < 450 the first paths are blocked; with equal
                        // lengths the second paths are blocked.
                        if (secondLength > 400 || firstLength > 400) {
                            if (secondLength >= firstLength) {
                                this.BlockSecondPaths(pair);
                            } else {
                                this.BlockFirstPaths(pair);
                            }
                            blocked = true;
                        }
                        secondTotal += secondLength;
                        firstTotal += firstLength;
                    }
                    // A set with any path over 400 skips this step; otherwise each conflicting
                    // pair in the set has its second paths blocked when secondTotal >= firstTotal,
                    // and its first paths otherwise.
                    if (blocked) {continue;}
                    for (int pairIndex = 0; pairIndex < pairs.Count; pairIndex++) {
                        DRw pair = (DRw) pairs.A(pairIndex);
                        if (this.flow[pair.T[0].h] != 1) {continue;}
                        if (this.flow[pair.T[1].h] != 1) {continue;}
                        if (secondTotal >= firstTotal) {
                            this.BlockSecondPaths(pair);
                        } else {
                            this.BlockFirstPaths(pair);
                        }
                    }
                }
            } while (conflicts > 0);
            // Flows are copied out by dart index, and the returned cost is the one from the last
            // ComputeFlow.
            for (eD edges = this.graph.pj(); edges.L; ((Df) edges).h()) {
                Dz edge = edges.h;
                int index = edge.h;
                flowMap.G(edge, this.flow[index]);
            }
            return result;
        }
        protected
        void BlockNextPaths(DRw pair) {
            Dz c = pair.T[0];
            while (this.flow[c.h] == 1) {
                this.capacities[this.S[c.h].a(c).h] = 0;
                c = this.nextDarts[c.h];
            }
            for (c = this.nextDarts[pair.T[1].h]; this.flow[c.h] == 1; c = this.nextDarts[c.h]) {
                this.capacities[this.S[c.h].a(c).h] = 0;
            }
        }
        protected
        void BlockFirstPaths(DRw pair) {
            // From T[0], each step zeroes the capacity of the current dart's group partner: going
            // forward while the dart carries flow, then backward from T[0]'s previous dart while
            // that partner carries flow.
            Dz c = pair.T[0];
            while (this.flow[c.h] == 1) {
                this.capacities[this.S[c.h].a(c).h] = 0;
                c = this.nextDarts[c.h];
            }
            for (c = this.previousDarts[pair.T[0].h]; this.flow[this.S[c.h].a(c).h] == 1; c = this.previousDarts[c.h]) {
                this.capacities[this.S[c.h].a(c).h] = 0;
            }
        }
        protected
        void BlockSecondPaths(DRw pair) {
            // Same walk as BlockFirstPaths, but starting from T[1].
            Dz c = pair.T[1];
            while (this.flow[c.h] == 1) {
                this.capacities[this.S[c.h].a(c).h] = 0;
                c = this.nextDarts[c.h];
            }
            for (c = this.previousDarts[pair.T[1].h]; this.flow[this.S[c.h].a(c).h] == 1; c = this.previousDarts[c.h]) {
                this.capacities[this.S[c.h].a(c).h] = 0;
            }
        }
        protected
        int ComputeFlow() {
            // Each call starts from zero flow, with residuals equal to the current capacities, so
            // the blocked capacities are the only state carried over between calls.
            int remaining = this.A;
            for (eD edges = this.graph.pj(); edges.L; ((Df) edges).h()) {
                Dz edge = edges.h;
                int index = edge.h;
                this.costs[index] = this.ckw.m(edge);
                this.residualCapacities[index] = this.capacities[index];
                this.flow[index] = 0;
            }
            for (int i = 0; i < this.nodeCount; i++) {
                this.nodeMarks[i] = 0;
            }
            while (remaining >= 1) {
                // Q fills P with the predecessor dart of each node, using the current costs,
                // residuals and flows.
                this.Q(this.ckv, this.V, this.costs, this.residualCapacities, this.flow, this.P);
                int amount = remaining;
                eP node = this.V;
                // Walking back from the target: a dart whose J is the current node is used
                // forward, limited by its residual, and the walk moves to its c; any other dart is
                // used backward, limited by its flow, and the walk moves to J.
                while (node != this.ckv) {
                    object predecessor = this.P[node.K];
                    if (!(predecessor is Dz)) {
                        throw new DRH.UnknownPredecessorException();
                    }
                    Dz dart = (Dz) predecessor;
                    int available;
                    if (node != dart.J) {
                        available = this.flow[dart.h];
                        node = dart.J;
                    } else {
                        available = this.residualCapacities[dart.h];
                        node = dart.c;
                    }
                    // amount becomes the smallest of remaining and all the limits; for example,
                    // remaining 3 with limits 5 and 2 gives 2, leaving 1 for the next round.
                    if (available < amount) {
                        amount = available;
                    }
                }
                node = this.V;
                // The second walk pushes amount along the path: forward darts gain flow and lose
                // residual, and backward darts give flow back.
                while (node != this.ckv) {
                    Dz dart = (Dz) this.P[node.K];
                    int index = dart.h;
                    if (node != dart.J) {
                        this.flow[index] -= amount;
                        this.residualCapacities[index] += amount;
                        node = dart.J;
                    } else {
                        this.flow[index] += amount;
                        this.residualCapacities[index] -= amount;
                        node = dart.c;
                    }
                }
                remaining -= amount;
            }
            // The cost is the sum over all darts of flow times cost.
            int totalCost = 0;
            for (eD edges = this.graph.pj(); edges.L; ((Df) edges).h()) {
                Dz edge = edges.h;
                int index = edge.h;
                totalCost += this.flow[index] * this.costs[index];
            }
            return totalCost;
        }
        [System.Serializable]
        internal sealed class UnknownPredecessorException : System.Exception {
            internal UnknownPredecessorException() : base("Unknown predecessor type !") {
            }
        }
    }
}
