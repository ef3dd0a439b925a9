/*
 * Inserts edges by routing each one through a dual graph with a shortest-path search, and can
 * reroute edges already inserted so they have fewer crossings. Each public entry point builds a
 * KSC dual from planarInfo, calls the protected router S(edge, style, dual, freeEdges) for each
 * edge, and hands the resulting path of original edges to edgeInserter. The router attaches a
 * temporary source and target node to the faces next to the edge's endpoints, fills the shared
 * edgeCosts buffer and runs the nested Dijkstra search. That search uses the SNC heap and the T
 * array of reusable ENC entries. The cost, distance and predecessor buffers are shared by every
 * call and are regrown by doubling, so their contents hold only until the next routing call.
 */
using System;
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

namespace A
{
    class CNC 
	{
		private AGS planarInfo;

        private FSC edgeInserter;

        /// <summary>
        /// Heap reused by every search; it is cleared at the start of each search rather than
        /// reallocated.
        /// </summary>
        internal SNC bqq;

        /// <summary>
        /// Heap entry per node index, kept between searches so SNC.S can refill an existing ENC
        /// instead of allocating one; grown by doubling like the other buffers.
        /// </summary>
        internal ENC[] T;

		/// <summary>
		/// Cost per dual edge index (ABE.U), filled by the router before each search; the rerouting
		/// loop reads it back after a routing call to count positive-cost edges on the found path,
		/// so it must not be refilled in between.
		/// </summary>
		private int[] edgeCosts;

        /// <summary>
        /// Distance per dual node index (KSE.U), written by the search; Int32.MaxValue after a
        /// search marks a node as unreached.
        /// </summary>
        private int[] distances;

        /// <summary>
        /// Edge by which the search reached each node index; null means the node was never reached.
        /// </summary>
        private ABE[] predecessors;

        /// <summary>
        /// Optional; while null, the costs set by JVC.P(edgeCosts, 1) are used without any
        /// override.
        /// </summary>
        private XBE costProvider;

        public CNC(AGS info)
		{
            costProvider = null;
            planarInfo = info;
			// Buffers start at twice the XE and ES counts of planarInfo.Q(); the router doubles
			// them on demand if the dual is larger, so these sizes are only a starting point.
			int t = 2 * planarInfo.Q().XE;
            edgeInserter = new FSC(info);
			edgeCosts = new int[2 * planarInfo.Q().ES];
			distances = new int[t];
            predecessors = new ABE[t];
			bqq = new SNC(t);
            T = new ENC[t];
		}
        /// <summary>
        /// With a provider set, every later route prices each dual edge by the provider's value for
        /// its original edge; passing null goes back to the baseline costs.
        /// </summary>
        public virtual void S(XBE provider)
        {
            costProvider = provider;
        }

        /// <summary>
        /// Routes and inserts the edges one after another in cursor order, all against one dual
        /// built for the whole list; when HDC.K(this) holds, planarInfo.U() is checked after every
        /// insertion and a failure aborts the loop with an exception, leaving earlier insertions in
        /// place.
        /// </summary>
        public virtual void P(UBE edges)
        {

            KSC dual = new KSC(planarInfo, edges);
            dual.L();

            YBE cursor = edges.DS();

            while (cursor.O)
            {
                ABE edge = cursor.PE;
                UBE path = S(edge, USC.E, dual, null);
                edgeInserter.S(path, edge);
                if (HDC.K(this) && !planarInfo.U())
                {
                    throw new Exception("Combinatorial Embedder failed !");
                }
                cursor.G();
            }
            dual.S();
            dual.LE();
        }

        /// <summary>
        /// Sums the lengths of the dual paths for the edges without inserting anything; an edge for
        /// which the router finds no path (null) adds nothing.
        /// </summary>
        public virtual int S(UBE edges)
        {
            int num = 0;
            KSC dual = new KSC(planarInfo, edges);
            dual.L();

            YBE cursor = edges.DS();

            while (cursor.O)
            {
                ABE edge = cursor.PE;
                UBE path = S(edge, USC.Q, dual, null);
                if (path != null)
                {
                    num = num + path.Count;                    
                }
                cursor.G();
            }
            dual.S();
            dual.LE();
            return num;
        }
        /// <summary>
        /// Routes and inserts a single edge using a freshly created dual.
        /// </summary>
        public virtual void L(ABE edge)
        {

            KSC dual = new KSC(planarInfo);
            UBE path = S(edge, USC.E, dual, null);
            edgeInserter.S(path, edge);
            dual.LE();
        }
        /// <summary>
        /// Finds a cheapest route for edge through the dual and returns it either as dual edges
        /// (USC.Q) or mapped back to original edges (USC.E); null means the target was unreachable.
        /// Dual edges listed in freeEdges cost 0, so crossing them is free.
        /// </summary>
        protected virtual UBE S(ABE edge, USC style, KSC dual, ABE[] freeEdges)
		{
			Graph gr = dual.Q();

            // Temporary terminals: source gets an edge to the face of each edge in edge.O's cursor
            // and target an edge from each face around edge.G, so the search may start and end in
            // any face next to either endpoint.
            KSE source = gr.IE();
            KSE target = gr.IE();

            YBE cursor = edge.O.JE();
            UBE path;
            while (cursor.O)
			{
                ABE sourceEdge = cursor.PE;
                KSE face = dual.S(planarInfo.G(sourceEdge));
                gr.ZE(source, face);

                cursor.G();
			}

            cursor = edge.G.JE();
            while (cursor.O)
            {
                ABE targetEdge = cursor.PE;
                KSE face = dual.S(planarInfo.G(targetEdge));
                gr.ZE(face, target);

                cursor.G();
            }

            // The terminals and their edges can push the dual past the buffer sizes; doubling
            // repeats until each buffer fits, e.g. 40 slots for 90 nodes grow to 80 and then 160,
            // and the old contents are not carried over.
            while (predecessors.Length < gr.XE)
            {
                predecessors = new ABE[2 * predecessors.Length];
            }
            while (edgeCosts.Length < gr.ES)
            {
                edgeCosts = new int[2 * edgeCosts.Length];
            }
            while (distances.Length < gr.XE)
            {
                distances = new int[2 * distances.Length];
            }
            JVC.P(edgeCosts, 1);
            // A cost is stored under the index of the original edge's dual counterpart, so each
            // original edge prices exactly one dual edge.
            if (costProvider != null)
            {
                YBE allEdges = planarInfo.Q().ZS();
                while (allEdges.O)
                {
                    ABE original = allEdges.PE;
                    ABE dualEdge = dual.P(original);
                    edgeCosts[dualEdge.U] = EdgeCost(original);
                    allEdges.G();
                }
            }

			// Used by the rerouting loop: the dual edges of the edge's current chain cost nothing,
			// so the search does not count the crossings it is about to remove.
			if (freeEdges != null)
			{
				int num = 0;
                for (; num < freeEdges.Length; num++)
				{
                    edgeCosts[freeEdges[num].U] = 0;
				}
			}
            // The search may stop as soon as target is settled, which leaves other distances
            // incomplete but target's distance final.
            S(gr, source, target, true, edgeCosts, distances, predecessors);
            path = GSE.J(source, target, predecessors);
			// The search starts every distance at Int32.MaxValue, so this value means the target
			// was never reached, whatever GSE.J built from the predecessors.
			if (distances[target.U] == Int32.MaxValue)
			{
				path = null;
			}
            if (path == null)
            {
                // In check mode an unreachable target throws only if source and target lie in one
                // connected component of the dual; otherwise null is returned.
                if (HDC.K(this))
                {
                    IEE components = gr.XS();
                    PEE.S(gr, components);
                    bool connected = components.J(source) == components.J(target);
                    gr.EC(components);
                    if (connected)
                    {
                        throw new Exception("Error computing shortest dual path");
                    }
                }
            }
            else
            {
                path.US();
                path.Remove(path.CE);
            }
			// The terminals are removed before returning, for null and non-null results alike, so
			// the shared dual is back in its earlier shape for the next edge.
			gr.QE(source);
			gr.QE(target);
			switch (style)
			{
				case USC.Q:
					return path;

				case USC.E:
                    return ToOriginalPath(dual, path);
			}
			// Reached only for a style other than USC.Q or USC.E.
			throw new Exception("Unknown return type style in EdgeRouter.routeEdge()");
        }
		/// <summary>
		/// When planarInfo.W(edge) holds, the provider is asked about planarInfo.U(edge) instead of
		/// edge itself.
		/// </summary>
		private int EdgeCost(ABE edge)
		{
			if (planarInfo.W(edge))
			{
				return costProvider.J(planarInfo.U(edge));
			}
            return costProvider.J(edge);
		}
        /// <summary>
        /// Maps dual edges back to original edges with dual.S, visiting them from the cursor
        /// position set by EE() and advancing with W(); a null path stays null and a path whose G
        /// is true gives an empty list.
        /// </summary>
        private UBE ToOriginalPath(KSC dual, UBE path)
		{
            UBE result = new UBE();
            if (path == null)
            {
                return null;
            }
            if (path.G == true)
            {
                return result;
            }
            ABE dualEdge = null;
            ABE original = null;
            YBE cursor = path.DS();
            cursor.EE();
            while (cursor.O)
            {
                dualEdge = cursor.PE;
                original = dual.S(dualEdge);
                result.V(original);
                cursor.W();
            }
            return result;
        }
        /// <summary>
        /// Repeatedly tries to lower the crossings of the listed edges, where an edge's current
        /// crossings are planarInfo.Z(edge).CE - 1. Each round reroutes at most one edge, the first
        /// that gains, and then starts over; it stops when a round reroutes nothing, no candidate
        /// is left, or maxRounds rounds have run (-1 means no limit).
        /// </summary>
        public virtual void S(int maxRounds, UBE edges)
		{
            bool done = false;
            int rounds = 0;
            int improvement = 0;
            KSC dual = new KSC(planarInfo);
            dual.L();
            QX tracker = QX.EE(planarInfo.Q());

            while (!done)
            {

				// Candidates are rebuilt each round because a reroute changes planarInfo; an edge
				// with CE 1 has 0 crossings and cannot improve, so it is dropped.
				UBE candidates = new UBE(edges.DS());
				YBE cursor = candidates.DS();
                while (cursor.O)
                {
                    ABE edge = cursor.PE;
                    YBE edgePath = planarInfo.Z(edge);
                    if (edgePath.CE == 1)
                    {
                        candidates.Remove(edge);
                    }
                    cursor.G();
                }
				if (candidates.Count == 0)
                {
                    break;
                }
                if (maxRounds != -1 && rounds >= maxRounds)
                {
                    break;
                }
                rounds++;
                // BNC sorts by descending CE, so edges with the most crossings are tried first.
                candidates.XE(new BNC(this));
                bool rerouted = false;
                cursor = candidates.DS();
                while (cursor.O)
                {
                    ABE edge = cursor.PE;
                    // Two slots per chain element: its dual edge and dual.U of that dual edge both
                    // get cost 0.
                    ABE[] freeEdges = new ABE[2 * planarInfo.Z(edge).CE];
                    int count = 0;
                    YBE edgePath = planarInfo.Z(edge);
                    while (edgePath.O)
                    {
                        ABE dualEdge = dual.P(edgePath.PE);
                        freeEdges[count++] = dualEdge;
                        freeEdges[count++] = dual.U(dualEdge);
                        edgePath.G();
                    }
                    UBE path = S(edge, USC.Q, dual, freeEdges);
                    // Counts only path edges that still have positive cost after the router's
                    // call, so free chain edges are not counted; edgeCosts must be read here
                    // before the next routing call refills it. Example: CE 4 gives 3 old
                    // crossings, and a path with one positive-cost edge gives 1, so improvement
                    // grows by 2.
                    int newCrossings = 0;
                    if (path.Count != 0)
                    {
                        YBE pathCursor = path.DS();
                        while (pathCursor.O)
                        {
                            if (edgeCosts[pathCursor.PE.U] > 0)
                            {
                                newCrossings++;
                            }
                            pathCursor.G();
                        }
                    }
                    int oldCrossings = planarInfo.Z(edge).CE - 1;
                    if (oldCrossings > newCrossings)
                    {
                        improvement += oldCrossings - newCrossings;
                        RemoveEdge(edge);
                        UBE newPath = S(edge, USC.E, dual, null);
                        edgeInserter.S(newPath, edge);
                        tracker.O();
                        rerouted = true;
                        // Leaves the candidate loop after one reroute, because planarInfo has
                        // changed and the remaining comparisons were computed against the old
                        // chains.
                        break;
                    }
                    cursor.G();
                }
                if (!rerouted)
                {
                    done = true;
                }
            }
            dual.S();
            dual.LE();

            // The total is only reported through HDC.T; nothing is returned.
            if (improvement == 0)
            {
                HDC.T(this, 0, "  no improvement gained by rerouting edges");
                return;
            }
            else
            {
                HDC.T(this, 0, "  improvement: " + improvement.ToString() + " crossing(s) less");
                return;
            }
		}
        /// <summary>
        /// Reroutes without a round limit.
        /// </summary>
        public virtual void L(UBE edges)
		{
            S(-1, edges);
		}       
		/// <summary>
		/// Takes edge's chain out of planarInfo: each chain element is passed to planarInfo.F, and
		/// the G node of every element not ending at edge.G is collected; the collected nodes go to
		/// planarInfo.R only after the whole chain has been walked.
		/// </summary>
		private void RemoveEdge(ABE edge)
        {
            VSE nodes = new VSE();
            ABE pathEdge;
            YBE cursor = planarInfo.Z(edge);
            while (cursor.O)
            {
                pathEdge = cursor.PE;
                if (pathEdge.G != edge.G)
                {
                    nodes.M(pathEdge.G);
                }
                planarInfo.F(pathEdge);
                cursor.G();
            }
            REE nodeCursor = nodes.OS();
            while (nodeCursor.O)
            {
                planarInfo.R(nodeCursor.RE);
                nodeCursor.G();
            }
        }

        /// <summary>
        /// Dijkstra search from ox over gr with weights w by edge index, writing distances to l and
        /// the reaching edge to bfEdges, both by node index; it returns as soon as tx leaves the
        /// heap. Weights must not be negative: a settled node keeps its bfEdges entry and is only
        /// updated through a decrease-key on its handle.
        /// </summary>
        public virtual void S(Graph gr, KSE ox, KSE tx, bool fgBackedge, int[] w, int[] l, ABE[] bfEdges)
		{
            int nodeCount = gr.XE;
            while (this.T.Length < nodeCount)
            {
                this.T = new ENC[2 * this.T.Length];
            }
            int i = 0;
			// Only the first XE slots are reset; the arrays may be longer after doubling.
			while (i < nodeCount)
			{
                bfEdges[i] = null;
                l[i] = Int32.MaxValue;
                i++;
            }
			int j = ox.U;
			l[j] = 0;
            bqq.T();
            // The source's ENC from an earlier search is reused if present.
            this.T[j] = bqq.S(0, ox, this.T[j], j);
			while (!bqq.S())
			{
				ENC entry = bqq.P();
				bqq.S(entry);
				KSE node = entry.P;
                if (node == tx)
                {
                    return;
                }
				int distance = l[entry.L];
				ABE edge = node.AE;
				while (edge != null)
				{
					KSE next = edge.G;
					int nextIndex = next.U;
					int newDistance = distance + w[edge.U];

					// A null bfEdges entry means the node has not been reached yet, so it is
					// inserted; ox is excluded because it never records a reaching edge but
					// already has distance 0.
					if (bfEdges[nextIndex] == null && next != ox)
					{
						l[nextIndex] = newDistance;
                        this.T[nextIndex] = bqq.S(newDistance, next, this.T[nextIndex], nextIndex);
                        bfEdges[nextIndex] = edge;
					}
					else if (newDistance < l[nextIndex])
					{
						// Shorter route to a queued node: its key is decreased in place through
						// the stored handle.
						l[nextIndex] = newDistance;
                        bqq.S(this.T[nextIndex], newDistance);
                        bfEdges[nextIndex] = edge;
					}
                    edge = edge.SE;
				}
			}
        }
		/// <summary>
		/// Binary min-heap of ENC entries keyed by ENC.S and stored from index 1; each entry's T
		/// holds its current slot, so callers can delete an entry or decrease its key directly.
		/// </summary>
		internal class SNC
		{
			private ENC[] heap;

            private int size;

            private int capacity;

			internal SNC(int initialCapacity)
			{
                // Two extra slots: index 0 for the sift-up sentinel and index size + 1, which
                // sift-down writes to.
                heap = new ENC[initialCapacity + 2];
                size = 0;
                capacity = initialCapacity;
			}

            /// <summary>
            /// Grows by 1024 slots when full, copying the old array; a non-null reuse entry is
            /// overwritten and inserted instead of allocating a new ENC.
            /// </summary>
            public virtual ENC S(int key, KSE node, ENC reuse, int index)
			{
                ENC innerTrinode = null;
                if (this.size == this.capacity)
                {
                    this.capacity += 1024;
                    ENC[] array = new ENC[this.capacity + 2];
                    Array.Copy(this.heap, 0, array, 0, this.heap.Length);
                    this.heap = array;
                }
                this.size++;
                if (reuse != null)
				{
                    innerTrinode = reuse;
                    reuse.S = key;
                    reuse.P = node;
                    reuse.T = this.size;
                    reuse.L = index;
                }
				else
				{
                    innerTrinode = new ENC(key, node, this.size, index);
				}
                this.P(this.size, innerTrinode);
				return innerTrinode;
			}

            /// <summary>
            /// Nulls only the used slots 1 to size and resets the count; capacity stays.
            /// </summary>
            public virtual void T()
			{
				int num = 1;
                while (num <= this.size)
                {
                    this.heap[num] = null;
                    num++;
                }
                this.size = 0;
			}

			/// <summary>
			/// Moves entry up from slot num while its parent's key is larger. Putting entry into
			/// heap[0] stops the loop at the root without a bounds check: at num 1 the parent index
			/// is 0, and entry's key is not larger than itself. Equal keys do not move up.
			/// </summary>
			public virtual void P(int num, ENC entry)
			{
                this.heap[0] = entry;
				int num2 = num / 2;
                ENC d = this.heap[num2];
                while (d.S > entry.S)
                {
                    this.heap[num] = d;
                    d.T = num;
                    num = num2;
                    num2 >>= 1;
                    d = this.heap[num2];
                }
                this.heap[num] = entry;
                entry.T = num;
			}

			/// <summary>
			/// Moves entry down from slot num, taking the smaller child's place while that child's
			/// key is smaller; num2 &lt; size guards the right child. Example: key 9 at slot 1 with
			/// children 4 and 6 lets 4 move up to slot 1, and 9 continues from slot 2.
			/// </summary>
			public virtual void S(int num, ENC entry)
			{
				int num2 = num << 1;
                this.heap[this.size + 1] = this.heap[this.size];
                while (num2 <= this.size)
                {
                    ENC d = this.heap[num2];
                    if (num2 < this.size && this.heap[num2 + 1].S < d.S)
                    {
                        d = this.heap[++num2];
                    }
                    if (entry.S <= d.S)
                    {
                        break;
                    }
                    this.heap[num] = d;
                    d.T = num;
                    num = num2;
                    num2 <<= 1;
                }
                this.heap[num] = entry;
                entry.T = num;
			}

			/// <summary>
			/// Removes any entry: the last element is moved into its slot and sifted up if its key
			/// is not larger than the removed key, down otherwise; if entry is itself the last
			/// element, shrinking the size is enough.
			/// </summary>
			public virtual void S(ENC entry)
			{
                ENC d = this.heap[this.size];
                this.heap[this.size] = null;
                this.size--;
                if (entry == d)
                {
                    return;
                }
                if (d.S <= entry.S)
                {
                    this.P(entry.T, d);
                }
                else
                {
                    this.S(entry.T, d);
                }
            }

			/// <summary>
			/// Only valid for a smaller key, since it sifts up only.
			/// </summary>
			public virtual void S(ENC entry, int num)
			{
                entry.S = num;
                this.P(entry.T, entry);
			}

            /// <summary>
            /// Does not test for emptiness; check S() first.
            /// </summary>
            public virtual ENC P()
			{
                return (this.heap[1]);
			}

            public virtual bool S()
            {
                return (this.size == 0);
            }

            public virtual int L()
            {
                return (this.size);
            }
		};

		/// <summary>
		/// Heap entry: S is the key, P the node, L the node index into the distance arrays, T the
		/// current heap slot maintained by SNC.
		/// </summary>
		internal class ENC
		{
			internal int S;

            internal KSE P;

            internal int L;

            internal int T;

			internal ENC(int key, KSE node, int position, int index)
			{
				this.S = key;
				this.P = node;
                this.T = position;
                this.L = index;
			}
		};

        /// <summary>
        /// Orders edges by planarInfo.Z(edge).CE, larger first; equal counts compare as 0.
        /// </summary>
        private sealed class BNC : System.Collections.IComparer
        {
            private readonly CNC owner;

            public BNC(CNC owner)
            {
                this.owner = owner;
            }

            public int Compare(object e1, object e2)
            {
                int num = owner.planarInfo.Z((ABE)e1).CE;
                int num2 = owner.planarInfo.Z((ABE)e2).CE;
                if (num == num2)
                {
                    return 0;
                }
                if (num > num2)
                {
                    return -1;
                }
                return 1;
            }
        }
	}    
}
