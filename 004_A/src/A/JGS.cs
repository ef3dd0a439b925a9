/*
 * Computes a minimum-cost flow of a required amount between two nodes. It then repeatedly removes
 * capacity from cycle chains until no cycle group has a cycle whose two R edges both carry one
 * unit of flow. Each edge takes its capacity from the cycle it belongs to. S() then runs
 * successive shortest augmenting paths through ComputeShortestPaths with node potentials and
 * returns the total cost. If a path walk finds no predecessor edge, the exception it throws makes
 * CE repeat the whole computation with NXS.
 */
namespace A
{
    using System;

    internal class JGS : DGS
    {
        public JGS()
        {
        }

        /// <summary>
        /// The abort handler is polled when the countdown reads zero before its decrement, which
        /// happens on the 51st queue pop and every 51 pops after that.
        /// </summary>
        private const int AbortCheckInterval = 50;
        /// <summary>
        /// Per edge, the cycle that owns it, set from F. Edges in no cycle keep null and capacity
        /// 0, and where cycles overlap the last one listed wins.
        /// </summary>
        protected LWS[] bfk;
        private zaldaNia.jalsaTro.Algorithms.Graph graph;
        private int[] capacities;
        private int[] costs;
        private int[] distances;
        /// <summary>
        /// Per-node potentials. They start at 0 on each S() run and keep the shortest-path
        /// distances in reduced form.
        /// </summary>
        private int[] potentials;
        private int[] flows;
        private int edgeCount;
        private int nodeCount;
        private CWS queue;
        private IES visitedNodes;
        private ABE[] linkedEdges;
        private ABE[] parentEdges;
        /// <summary>
        /// Per edge, how much more flow may go forward. It starts at the capacity and falls as flow
        /// is pushed.
        /// </summary>
        private int[] residualCapacities;
        /// <summary>
        /// Per node, the edge by which the last shortest-path search reached it, or null if the
        /// search did not reach it.
        /// </summary>
        internal object[] U;
        /// <summary>
        /// O is the amount of flow to send, G the source node and W the target node.
        /// </summary>
        internal int O;
        internal KSE G;
        internal KSE W;
        internal XBE BE;
        internal YGS[] EE;
        private QX abortHandler;

        [System.Serializable]
        internal class UnknownPredecessorException : System.Exception
        {
            internal UnknownPredecessorException()
                : base("Unknown predecessor type !")
            {
            }
        }

        /// <summary>
        /// The exception can only come from the path walk in S(), and R is written only at the end
        /// of a run, so the NXS rerun starts with R untouched by this run.
        /// </summary>
        public virtual int CE(zaldaNia.jalsaTro.Algorithms.Graph S, KSE P, KSE L, 
            XBE T, XBE R, int K, IES F, IES V, XBE I, XBE Z)
        {
            try
            {
                return this.S(S, P, L, T, R, K, F, V, I, Z);
            } 
            catch (UnknownPredecessorException)
            {
                NXS fallback = new NXS();
                return fallback.CE(S, P, L, T, R, K, F, V, I, Z);
            }
        }
        
        protected virtual int S(zaldaNia.jalsaTro.Algorithms.Graph S, KSE P, 
            KSE L, XBE T, XBE R, 
            int K, IES F, IES V, XBE I, XBE Z)
        {
            this.O = K;
            this.G = P;
            this.W = L;
            this.edgeCount = S.SS;
            this.nodeCount = S.BS;
            this.graph = S;
            this.capacities = new int[this.edgeCount];
            this.costs = new int[this.edgeCount];
            this.distances = new int[this.nodeCount];
            this.potentials = new int[this.nodeCount];
            this.flows = new int[this.edgeCount];
            this.U = new object[this.nodeCount];
            this.residualCapacities = new int[this.edgeCount];
            this.linkedEdges = new ABE[this.edgeCount];
            this.parentEdges = new ABE[this.edgeCount];
            this.BE = T;
            this.bfk = new LWS[this.edgeCount];
            this.visitedNodes = new IES(S.BS);
            this.queue = new CWS(this.nodeCount);
            this.abortHandler = QX.EE(this.graph);

            // assign each edge its cycle and the cycle's capacity
            for (int cycleIndex = 0; cycleIndex < F.Count; ++cycleIndex)
            {
                LWS cycle = (LWS) F.NS(cycleIndex);
                YBE cycleEdges = cycle.T();

                while (cycleEdges.O)
                {
                    ABE edge = cycleEdges.PE;
                    this.bfk[edge.U] = cycle;
                    this.capacities[edge.U] = cycle.P();

                    // A negative cycle capacity stops the run with InvalidGraphStructureException.
                    if (this.capacities[edge.U] < 0)
                    {
                        throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException(
                            "found negative capacity");
                    }

                    cycleEdges.G();
                }
            }

            {
                YBE pdMapIter = this.graph.ZS();

                while (pdMapIter.O)
                {
                    ABE edge = pdMapIter.PE;

                    this.linkedEdges[edge.U] = (ABE) Z.Q(edge);
                    this.parentEdges[edge.U] = (ABE) I.Q(edge);
                    pdMapIter.G();
                }
            }

            EE = new YGS[this.nodeCount];

            {
                REE nIter = S.IS();

                while (nIter.O)
                {
                    KSE n = nIter.RE;

                    EE[n.U] = new YGS(n, n.U);
                    nIter.G();
                }
            }

            int cost;
            int changedCycles;

            // Each round recomputes the flow with the current capacities and then checks every
            // group. changedCycles counts cycles whose two R edges both carry exactly one unit,
            // and the loop stops once a round finds none.
            do
            {
                cost = this.S();
                changedCycles = 0;

                for (int groupIndex = 0; groupIndex < V.Count; ++groupIndex)
                {
                    IES group = (IES) V.NS(groupIndex);
                    bool adjusted = false;
                    int sourceTotal = 0;
                    int targetTotal = 0;

                    for (int i = 0; i < group.Count; ++i)
                    {
                        LWS cycle = (LWS) group.NS(i);

                        if (this.flows[cycle.R[0].U] != 1
                            || this.flows[cycle.R[1].U] != 1)
                            continue;

                        changedCycles++;

                        // cost of the saturated chain starting at the source edge
                        ABE edge = this.parentEdges[cycle.R[0].U];
                        int sourceCost = 0;

                        // Follows parent edges while they carry one unit, adding the T cost of the
                        // edge that each one's cycle maps it to. The first edge without a unit of
                        // flow still adds its cost after the loop.
                        while (this.flows[edge.U] == 1)
                        {
                            sourceCost += T.J(this.bfk[edge.U].S(edge));
                            edge = this.parentEdges[edge.U];
                        }

                        sourceCost += T.J(this.bfk[edge.U].S(edge));

                        // cost of the saturated chain starting at the target edge
                        int targetCost = 0;
                        edge = this.parentEdges[cycle.R[1].U];

                        while (this.flows[edge.U] == 1)
                        {
                            targetCost += T.J(this.bfk[edge.U].S(edge));
                            edge = this.parentEdges[edge.U];
                        }

                        targetCost += T.J(this.bfk[edge.U].S(edge));

                        // When either chain costs more than 400, one side is cut at once: the
                        // target side if its cost is at least the source's, otherwise the source
                        // side. Ties cut the target.
                        if (targetCost > 400 || sourceCost > 400)
                        {
                            if (targetCost >= sourceCost)
                                this.P(cycle);
                            else
                                this.S(cycle);

                            adjusted = true;
                        }

                        targetTotal += targetCost;
                        sourceTotal += sourceCost;
                    }

                    // A group with any such cut waits for the next round. Otherwise each of its
                    // saturated cycles is cut on the same side, chosen by comparing the group's
                    // summed target and source costs.
                    if (adjusted)
                        continue;

                    for (int i = 0; i < group.Count; ++i)
                    {
                        LWS cycle = (LWS) group.NS(i);

                        if (this.flows[cycle.R[0].U] != 1
                            || this.flows[cycle.R[1].U] != 1)
                            continue;

                        if (targetTotal >= sourceTotal)
                            this.P(cycle);
                        else
                            this.S(cycle);
                    }
                }
            }
            while (changedCycles > 0);

            {
                // The loop ended right after an S() run that made no cuts, so cost and the flows
                // written to R come from that same run.
                YBE flowIt = this.graph.ZS();

                while (flowIt.O)
                {
                    ABE edge = flowIt.PE;

                    R.G(edge, this.flows[edge.U]);
                    flowIt.G();
                }
            }

            return cost;
        }
        
        protected virtual void L(LWS S)
        {
            // Like S(LWS) and P(LWS), this zeroes the capacity of the edges that the owning cycles
            // map chain edges to. It walks the source chain from R[0] and the target chain from
            // the parent of R[1], and it follows no linked edges.
            ABE sni = S.R[0];
            
            while (flows[sni.U] == 1)
            {
                capacities[(bfk[sni.U].S(sni)).U] = 0;
                sni = parentEdges[sni.U];
            }
            
            ABE tni = parentEdges[S.R[1].U];
            
            while (flows[tni.U] == 1)
            {
                capacities[(bfk[tni.U].S(tni)).U] = 0;
                tni = parentEdges[tni.U];
            }
        }
        
        /// <summary>
        /// Cuts the saturated chain that starts at the source edge of the
        /// given cycle.
        /// </summary>
        protected virtual void S(LWS S)
        {
            // Capacity is zeroed on the edge that each chain edge's cycle maps it to, so the next
            // S() run can send no flow there.
            ABE sni = S.R[0];
            
            while (flows[sni.U] == 1)
            {
                capacities[bfk[sni.U].S(sni).U] = 0;
                sni = parentEdges[sni.U];
            }

            // Then follows linked edges from R[0] while the mapped edge carries one unit, zeroing
            // each mapped edge.
            sni = linkedEdges[S.R[0].U];
            
            while (flows[bfk[sni.U].S(sni).U] == 1)
            {
                capacities[bfk[sni.U].S(sni).U] = 0;
                sni = linkedEdges[sni.U];
            }
        }
        
        /// <summary>
        /// Cuts the saturated chain that starts at the target edge of the
        /// given cycle.
        /// </summary>
        protected virtual void P(LWS S)
        {
            ABE tni = S.R[1];
            
            while (flows[tni.U] == 1)
            {
                capacities[bfk[tni.U].S(tni).U] = 0;
                tni = parentEdges[tni.U];
            }

            // Mirror of S(LWS) for R[1]: the parent chain first, then the linked-edge chain,
            // zeroing the mapped edges.
            tni = linkedEdges[S.R[1].U];
            
            while (flows[bfk[tni.U].S(tni).U] == 1)
            {	
                capacities[bfk[tni.U].S(tni).U] = 0;
                tni = linkedEdges[tni.U];
            }
        }
        
        /// <summary>
        /// Pushes the required amount of flow along shortest augmenting
        /// paths and returns the resulting total cost.
        /// </summary>
        protected virtual int S()
        {
            // With O at 0 or below no path is searched, all flows stay 0 and the cost is 0.
            int remaining = this.O;
            
            YBE edgesIt = this.graph.ZS();

            while (edgesIt.O)
            {
                ABE e = edgesIt.PE;
                
                this.costs[e.U] = BE.J(e);
                // Residual capacity restarts from the current capacities, so cuts made since the
                // last run take effect.
                this.residualCapacities[e.U] = this.capacities[e.U];
                this.flows[e.U] = 0;
                edgesIt.G();
            }

            for (int i = 0; i < this.nodeCount; ++i)
            {
                this.potentials[i] = 0;
            }

            while (remaining >= 1)
            {
                ComputeShortestPaths(this.G, this.W, this.costs,
                    this.residualCapacities, this.flows, this.U);

                // determine the amount that can be pushed along the path
                int amount = remaining;
                KSE node = this.W;

                // Walks back from the target. A predecessor that enters the node forward is
                // limited by its residual capacity, and one used in reverse by its flow. A null
                // predecessor, as when the target was not reached, throws
                // UnknownPredecessorException.
                while (node != this.G)
                {
                    object predecessor = this.U[node.U];

                    if (!(predecessor is ABE))
                        throw new UnknownPredecessorException();

                    ABE edge = (ABE) predecessor;
                    int available;

                    if (node == edge.G)
                    {
                        available = this.residualCapacities[edge.U];
                        node = edge.O;
                    }
                    else
                    {
                        available = this.flows[edge.U];
                        node = edge.G;
                    }

                    // Example: with O = 3 and a path whose bottleneck is 2, this round sends 2 and
                    // the next round sends the remaining 1.
                    if (available < amount)
                        amount = available;
                }

                // push the flow
                node = this.W;

                while (node != this.G)
                {
                    ABE edge = (ABE) this.U[node.U];
                    int index = edge.U;

                    if (node == edge.G)
                    {
                        this.flows[index] += amount;
                        this.residualCapacities[index] -= amount;
                        node = edge.O;
                    }
                    else
                    {
                        this.flows[index] -= amount;
                        this.residualCapacities[index] += amount;
                        node = edge.G;
                    }
                }

                // Every edge on the path was relaxed only with residual capacity or flow of at
                // least 1, so amount is at least 1 and remaining always drops.
                remaining -= amount;
            }

            int m = 0;
            YBE edgeIt3 = this.graph.ZS();

            while (edgeIt3.O)
            {
                ABE edge = edgeIt3.PE;
                
                m += this.flows[edge.U] * this.costs[edge.U];
                edgeIt3.G();
            }

            return m;
        }
        
        /// <summary>
        /// Computes shortest paths with reduced costs from the source node
        /// and updates the node potentials.
        /// </summary>
        private void ComputeShortestPaths(KSE source, KSE target, int[] edgeCosts,
            int[] residual, int[] flow, object[] predecessors)
        {
            queue.T();

            for (int i = 0; i < nodeCount; ++i)
            {
                this.distances[i] = int.MaxValue;
                predecessors[i] = null;
            }
            
            visitedNodes.Clear();
            
            this.distances[source.U] = 0;
            queue.L(0, EE[source.U]);
            
            int checkCountdown = AbortCheckInterval;

            while (!queue.S())
            {
                if (checkCountdown-- == 0)
                {
                    abortHandler.O();
                    checkCountdown = AbortCheckInterval;
                }

                YGS entry = queue.P();
                queue.S(entry);

                KSE curNode = entry.P;
                int curIndex = entry.L;

                visitedNodes.M(curNode);

                // The search stops as soon as the target is taken from the queue; nodes not taken
                // by then stay out of visitedNodes.
                if (target == curNode) 
                    break;

                // Distances are kept in reduced form: a forward edge from u to v gives d(u) + p(u)
                // - p(v) + cost, and a reverse step over an edge with flow uses the negated cost.
                int reducedDistance = this.distances[curIndex] + this.potentials[curIndex];

                for (ABE edge = curNode.AE; edge != null; edge = edge.SE)
                {
                    if (residual[edge.U] < 1)
                        continue;

                    int opposite = edge.G.U;
                    int distance = reducedDistance - this.potentials[opposite] + edgeCosts[edge.U];

                    if (distance >= this.distances[opposite])
                        continue;

                    // A node with a finite distance is already queued, so its key is updated;
                    // otherwise it is inserted.
                    if (this.distances[opposite] != int.MaxValue)
                        queue.S(EE[opposite], distance);
                    else
                        queue.L(distance, EE[opposite]);

                    this.distances[opposite] = distance;
                    predecessors[opposite] = edge;
                }

                // Incoming edges that carry flow can be undone, moving back to their O end.
                for (ABE edge = curNode.IE; edge != null; edge = edge.CE)
                {
                    if (flow[edge.U] < 1)
                        continue;

                    int opposite = edge.O.U;
                    int distance = reducedDistance - this.potentials[opposite] - edgeCosts[edge.U];

                    if (distance >= this.distances[opposite])
                        continue;

                    if (this.distances[opposite] != int.MaxValue)
                        queue.S(EE[opposite], distance);
                    else
                        queue.L(distance, EE[opposite]);

                    this.distances[opposite] = distance;
                    predecessors[opposite] = edge;
                }
            }
            
            int m = this.distances[target.U]; 
            if (m == 0) 
                return;

            // Each visited node's potential changes by its distance minus the target's distance.
            // With the target at 7, a visited node at 3 gains -4 and the target itself gains 0; a
            // target distance of 0 leaves all potentials as they are.
            for (int nIt = 0; nIt < visitedNodes.Count; ++nIt)
            {
                KSE node = ((KSE)visitedNodes.NS(nIt));
                int nIdx = node.U;
                potentials[nIdx] += this.distances[nIdx] - m;
            }
        }	
    }
}
