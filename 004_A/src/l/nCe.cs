/*
 * Routes edges of a layout graph along shortest paths through a dual graph built by nOV, and
 * reroutes edges whose current chains cross many others. For each edge, E adds a temporary source
 * node linked to the dual nodes found through the edges of edge.d, and a temporary target node fed
 * from those found through the edges of edge.A. It then prices every dual edge, runs a Dijkstra
 * search on the nested binary heap AKv, and removes both temporary nodes. The dual path is
 * returned either raw or mapped back to layout edges for nCw to insert. The heap, its records in
 * cgz, and the cost, distance and predecessor arrays are shared across calls and never shrink.
 */
namespace l {
    #region Using directives

    using System;
    using System.Collections;

    using zaldaNia.jalsaTro.Algorithms;

    #endregion

    /// <summary>
    /// edges are routed on shortest paths through the dual graph, optionally weighted
    /// </summary>
    sealed class nCe {
        /// <summary>
        /// Priority queue for the search. It starts with room for twice the node count of
        /// layoutGraph.k() and grows in steps of 1024 when full.
        /// </summary>
        internal AKv O;
        /// <summary>
        /// Heap records indexed by dual node index k, kept between searches so AKv.E can reuse a
        /// record instead of allocating one. Growing the array drops the old records, and a null
        /// entry simply makes a new one.
        /// </summary>
        internal AKr[] cgz;
        nCw edgeRouter;
        niK layoutGraph;
        /// <summary>
        /// edgeCosts is indexed by dual edge index E; distances and predecessors by dual node index
        /// k. E doubles them whenever the dual graph outgrows them.
        /// </summary>
        int[] edgeCosts;
        int[] distances;

        Dp[] predecessors;
        /// <summary>
        /// When null, dual edges keep the base cost apart from free edges; otherwise o supplies a
        /// cost per layout edge.
        /// </summary>
        Ds weightCalculator;

        #region Constructor

        public nCe(niK b) {
            weightCalculator = null;
            layoutGraph = b;
            // Twice the node and edge counts of layoutGraph.k() is only a starting size; E
            // enlarges the arrays when the dual graph needs more.
            int c = 2 * layoutGraph.k().Q;

            edgeRouter = new nCw(b);
            edgeCosts = new int[2 * (layoutGraph.k().P)];
            distances = new int[c];
            predecessors = new Dp[c];
            O = new AKv(c);
            cgz = new AKr[c];
        }
        #endregion

        #region WeightCalculator

        /// <summary>
        /// The calculator affects every later call of E; passing null returns to base costs.
        /// </summary>
        public void a(Ds calculator) {
            weightCalculator = calculator;
        }

        #endregion

        #region Default Routing

        /// <summary>
        /// This routes the edges of a graph.
        /// </summary>
        public void I(De edges) {
            nOV dualGraph = new nOV(layoutGraph, edges);
            dualGraph.A();

            Di cursor = edges.u();
            while (cursor.r) {
                Dp edge = cursor.T;
                // Style 1 maps the dual path back to layout edges, the form that edgeRouter.E
                // consumes. Edges are routed one by one in list order.
                De path = E(edge, (nHM)1, dualGraph, null);
                edgeRouter.E(path, edge);
                // Under DQ.N(this) the layout graph is checked with p() after each insertion, and
                // the run stops at the first failure.
                if (DQ.N(this) && !layoutGraph.p()) {
                    throw new Exception("Combinatorial Embedder failed !");
                }
                cursor.e();
            }
            dualGraph.F();
            dualGraph.iD();
        }

        /// <summary>
        /// Returns the total length of the routing paths of the given edges.
        /// </summary>
        public int a(De edgeList) {
            int val = 0;
            nOV dualGraph = new nOV(layoutGraph, edgeList);
            dualGraph.A();

            Di edges = edgeList.u();
            while (edges.r) {
                Dp edge = edges.T;
                // Style 0 keeps the raw dual path, so its item count is the number of dual edges
                // used. Nothing is inserted, so every edge is measured against the same graph.
                // Null paths add nothing; paths of 2, 0 and 3 items give 5.
                De pathForEdge = E(edge, (nHM)0, dualGraph, null);
                if (pathForEdge != null)
                    val += pathForEdge.i;
                edges.e();
            }
            dualGraph.F();
            dualGraph.iD();
            return val;
        }

        public void aT(Dp b) {
            // Unlike the list variants, this dual graph is built without an edge list, and neither
            // A() nor F() is called around the search.
            nOV c = new nOV(layoutGraph);

            De d = E(b, (nHM)1, c, null);
            edgeRouter.E(d, b);
            c.iD();
        }

        /// <summary>
        /// Returns the cheapest dual path for edge, or null when target is unreachable. freeEdges
        /// are priced 0 for this search only, because all costs are rebuilt on every call.
        /// </summary>
        protected De E(Dp edge, nHM returnStyle, nOV dualGraph, Dp[] freeEdges) {
            zaldaNia.jalsaTro.Algorithms.Graph graph = dualGraph.k();

            // Two helper nodes let a single search start from every dual node beside the edge's
            // source side and finish at any dual node beside its target side.
            DH source = graph.F(), target = graph.F();

            Di sourceEdges = edge.d.WM();
            while (sourceEdges.r) {
                Dp k = sourceEdges.T;
                DH m = dualGraph.a(layoutGraph.Y(k));
                graph.U(source, m);
                sourceEdges.e();
            }

            Di targetEdges = edge.A.WM();
            while (targetEdges.r) {
                Dp r = targetEdges.T;
                DH s = dualGraph.a(layoutGraph.Y(r));
                graph.U(s, target);
                targetEdges.e();
            }

            // Doubling does not copy the old contents. This is harmless: costs are refilled below,
            // and the search resets distances and predecessors for every node.
            while (predecessors.Length < graph.Q) {
                predecessors = new Dp[2 * predecessors.Length];
            }
            while (edgeCosts.Length < graph.P) {
                edgeCosts = new int[2 * edgeCosts.Length];
            }
            while (distances.Length < graph.Q) {
                distances = new int[2 * distances.Length];
            }

            // pg.I is given 1 as the base cost before weights and free edges are applied.
            pg.I(edgeCosts, 1);
            if (weightCalculator != null) {
                Di t = layoutGraph.k().EC();
                while (t.r) {
                    Dp u = t.T;
                    // The weight is stored on the dual edge that Y returns for u.
                    Dp v = dualGraph.Y(u);
                    edgeCosts[v.E] = o(u);
                    t.e();
                }
            }

            if (freeEdges != null) {
                for (int w = 0; w < freeEdges.Length; w++) {
                    // This runs after the weights, so free edges stay at 0 even when a calculator
                    // is set; o therefore never counts them as crossings.
                    edgeCosts[freeEdges[w].E] = 0;
                }
            }

            // The search stops once target is settled, so distances of other nodes may not be
            // final.
            E(graph, source, target, true, edgeCosts, distances, predecessors);
            De x = Tw.t(source, target, predecessors);
            // Int32.MaxValue is the reset value, so it means target was never reached.
            if (distances[target.k] == int.MaxValue) {
                x = null;
            }

            // Under DQ.N, an unreachable target is an error only if a component check puts source
            // and target together; otherwise null is returned.
            if (x == null && DQ.N(this)) {
                DC z = graph.EX();
                UV.E(graph, z);
                bool aa = z.R(source) == z.R(target);
                graph.nk(z);
                if (aa)
                    throw new Exception("Error computing shortest dual path");
            }

            // Source has only outgoing and target only incoming added edges, so the path begins
            // and ends at these helpers. The calls here act on x while both nodes still exist.
            if (x != null) {
                x.v();
                x.Remove(x.o);
            }

            // Deleting the helper nodes returns the dual graph to its prior node set, so E can run
            // repeatedly on one nOV.
            graph.r(source);
            graph.r(target);

            switch ((short)returnStyle) {
            case 1:
                return I(dualGraph, x);
            case 0:
                return x;
            default:
                throw new Exception("Unknown return type style in EdgeRouter.routeEdge()");
            }
        }

        /// <summary>
        /// If IH is true for an edge, the calculator weighs the edge that G returns instead of the
        /// edge itself.
        /// </summary>
        int o(Dp b) {
            if (layoutGraph.IH(b)) {
                return weightCalculator.R(layoutGraph.G(b));
            }
            return weightCalculator.R(b);
        }

        /// <summary>
        /// Null passes through as null and an empty path as an empty list. Otherwise each dual edge
        /// is mapped by dualGraph.a and appended, with the cursor placed by T() and stepped by U().
        /// </summary>
        De I(nOV dualGraph, De path) {
            if (path == null) {
                return null;
            } 
            
            De result = new De();
            if (path.S) {
                return result;
            }
            Di cursor = path.u();
            ((ng)cursor).T();
            while (cursor.r) {
                Dp edge = cursor.T;
                Dp mapped = dualGraph.a(edge);
                result.R(mapped);
                cursor.U();
            }
            return result;
        }
        #endregion

        #region Advanced Routing

        /// <summary>
        /// Runs rounds of rerouting over c; b caps the number of rounds and -1 means no cap. In
        /// each round, the first candidate whose new route crosses less is torn out and routed
        /// again.
        /// </summary>
        public void o(int b, De c) {
            int rounds = 0;
            int gain = 0;
            bool done = false;
            nOV dualGraph = new nOV(layoutGraph);
            dualGraph.A();

            while (!done) {
                // Candidates are rebuilt from c every round because rerouting changes chain sizes.
                // Edges with a one-edge chain are dropped, since V - 1 gives them zero crossings.
                De candidates = new De(c.u());

                Di h = candidates.u();
                while (h.r) {
                    Dp s = h.T;
                    if (layoutGraph.Tw(s).V == 1) {
                        candidates.Remove((object)s);
                    }
                    h.e();
                }

                if (candidates.i == 0) {
                    break;
                }
                if (b != -1 && rounds >= b) {
                    break;
                }

                rounds++;
                // Longest chains come first, so the edges with the most crossings are tried first.
                candidates.S(new CrossingComparer(this));
                done = true;

                Di cursor = candidates.u();
                while (cursor.r) {
                    Dp j = cursor.T;
                    // Each chain edge contributes the dual edge from Y and the one G returns for
                    // it, hence 2*V slots. These become free, so the current route costs nothing
                    // to reuse.
                    Dp[] k = new Dp[2 * layoutGraph.Tw(j).V];
                    int m = 0;
                    Di p = layoutGraph.Tw(j);
                    while (p.r) {
                        Dp r = dualGraph.Y(p.T);
                        k[m++] = r;
                        k[m++] = dualGraph.G(r);
                        p.e();
                    }

                    De f = E(j, (nHM)0, dualGraph, k);
                    int newCrossings = 0;
                    // Path edges with positive cost are counted, not summed, so a weighted edge
                    // still counts as one crossing and free edges count as none.
                    if (f.i != 0) {
                        Di t = f.u();
                        while (t.r) {
                            if (edgeCosts[t.T.E] > 0) {
                                newCrossings++;
                            }
                            t.e();
                        }
                    }

                    // A chain of V edges has V - 1 interior nodes, which are taken as crossings.
                    // For example, V = 4 gives 3; a new path with one costed edge gains 2 and
                    // triggers rerouting.
                    int oldCrossings = layoutGraph.Tw(j).V - 1;
                    if (oldCrossings > newCrossings) {
                        gain += oldCrossings - newCrossings;
                        // The old chain is removed before the style 1 search runs.
                        q(j);
                        f = E(j, (nHM)1, dualGraph, null);
                        edgeRouter.E(f, j);
                        done = false;
                        // Breaking restarts with fresh candidates because the graph just changed;
                        // done stays false so another round follows.
                        break;
                    }
                    cursor.e();
                }
            }

            dualGraph.F();
            dualGraph.iD();
            if (gain != 0) {
                DQ.j(this, 0, "  improvement: " + gain + " crossing(s) less");
            } else {
                DQ.j(this, 0, "  no improvement gained by rerouting edges");
            }
        }

        public void aT(De b) {
            o(-1, b);
        }

        /// <summary>
        /// Collects the targets of b's chain edges, except b's own target, and passes every chain
        /// edge to Ty. Only after that is each collected node passed to TB.
        /// </summary>
        void q(Dp b) {
            DO c = new DO();

            Di d = layoutGraph.Tw(b);
            while (d.r) {
                Dp e = d.T;
                if (e.A != b.A) {
                    c.Add(e.A);
                }
                layoutGraph.Ty(e);
                d.e();
            }

            DM f = c.P();
            while (f.r)
            {
                layoutGraph.TB(f.c);
                f.e();
            }
        }
        #endregion

        #region graphmethods

        /// <summary>
        /// Bestimmung des kürzesten Weges vom libera Node
        /// bis zum ziel Node
        /// </summary>
        public void E(zaldaNia.jalsaTro.Algorithms.Graph graph, DH liberaNode,
            DH zielNode, bool value, int[] kosten, int[] afterCost, Dp[] pred) {
            // Dijkstra search from liberaNode, filling the distance and last edge into afterCost
            // and pred by node index k. Costs are expected to be non-negative. pred and afterCost
            // must already hold at least numNodes entries, which the caller ensures.
            int numNodes = graph.Q;

            while (cgz.Length < numNodes)
                cgz = new AKr[2 * cgz.Length];
            for (int i = 0; i < numNodes; i++) {
                pred[i] = null;
                afterCost[i] = System.Int32.MaxValue;
            }
            int start = liberaNode.k;
            afterCost[start] = 0;
            O.P();
            // The record is kept in cgz so a later key decrease can find its heap slot.
            cgz[start] = O.E(0, liberaNode, cgz[start], start);

            while (!O.a()) {
                AKr s = O.I();
                O.m(s);
                DH u = s.m;

                if (u == zielNode)
                    return;

                int dis = afterCost[s.J];
                Dp edge = u.b;
                while (edge != null) {
                    DH v = edge.A;
                    int w = v.k;
                    int dct = dis + kosten[edge.E];
                    // A null pred marks an unseen node. The start also has a null pred, so it is
                    // excluded to avoid inserting it again.
                    if (pred[w] == null && v != liberaNode) {
                        afterCost[w] = dct;
                        cgz[w] = O.E(dct, v, cgz[w], w);
                        pred[w] = edge;
                    } else if (dct < afterCost[w]) {
                        afterCost[w] = dct;
                        // Lowers the key of a node that is already queued.
                        O.OX(cgz[w], dct);
                        pred[w] = edge;
                    }
                    edge = edge.Q;
                }
            }
        }
        #endregion

        #region Comparer

        private sealed class CrossingComparer : IComparer {
            readonly nCe owner;

            public CrossingComparer(nCe b) {
                owner = b;
            }

            #region IComparer Members

            /// <summary>
            /// Sorts descending by chain size V: the larger chain compares as smaller, so V 5
            /// against V 3 gives -1.
            /// </summary>
            public int Compare(object b, object c) {
                Dp d = (Dp)b;
                Dp e = (Dp)c;
                int val1 = owner.layoutGraph.Tw(d).V;
                int val2 = owner.layoutGraph.Tw(e).V;
                if (val1 == val2) {
                    return 0;
                }
                if (val1 > val2) {
                    return -1;
                }
                return 1;
            }

            #endregion
        }

        #endregion

        #region Nested class Record

        /// <summary>
        /// l is the key, m the node, J the index into the distance array, and g the current heap
        /// slot, updated by every heap move.
        /// </summary>
        internal sealed class AKr {
            internal int l;
            internal DH m;
            internal int J;
            internal int g;

            internal AKr(int b, DH c, int d, int e) {
                l = b;
                m = c;
                g = d;
                J = e;
            }
        }

        #endregion

        #region Nested class NodeOrderHeap

        /// <summary>
        /// Binary min-heap on l, stored from slot 1 in v. Slot 0 holds the item being sifted up as
        /// a sentinel, and one extra slot past h is reserved for the sift-down.
        /// </summary>
        internal sealed class AKv {
            private AKr[] v;
            private int h;
            private int F;
            
            internal AKv(int b) {
                v = new AKr[b + 2];
                h = 0;
                F = b;
            }

            /// <summary>
            /// Appends at slot h and sifts up; a full heap grows by 1024. A record passed in as d
            /// is overwritten rather than allocating a new one.
            /// </summary>
            public AKr E(int b, DH c, AKr d, int e) {
                if (h == F) {
                    F += 1024;
                    AKr[] g = new AKr[F + 2];
                    Array.Copy(v, 0, g, 0, v.Length);
                    v = g;
                }
                h++;
                AKr f;
                if (d == null) {
                    f = new AKr(b, c, h, e);
                } else {
                    f = d;
                    d.l = b;
                    d.m = c;
                    d.g = h;
                    d.J = e;
                }

                m(h, f);
                return f;
            }

            public void P() {
                for (int i = 1; i <= h; i++)
                    v[i] = null;
                h = 0;
            }

            public void m(int b, AKr c) {
                v[0] = c;
                // The parent of slot b is b/2. At b = 1, d becomes 0 and the sentinel with an
                // equal key stops the loop. For example, key 2 placed at slot 5 under parent key 7
                // moves 7 down to 5, then compares with slot 1.
                int d = b / 2;
                AKr e = v[d];
                while (e.l > c.l) {
                    v[b] = e;
                    e.g = b;
                    b = d;
                    d /= 2;
                    e = v[d];
                }
                v[b] = c;
                c.g = b;
            }

            /// <summary>
            /// Moves c down from slot b while the smaller child is smaller than c. For example, c
            /// with key 9 at slot 1 and children 4 and 6: 4 moves up, and c continues from slot 2.
            /// </summary>
            public void OX(int b, AKr c) {
                int d = 2 * b;
                v[h + 1] = v[h];
                while (d <= h) {
                    AKr e;
                    if (d < h && v[d].l > (e = v[d + 1]).l)
                        d++;
                    else
                        e = v[d];
                    if (c.l <= e.l)
                        break;
                    v[b] = e;
                    e.g = b;
                    b = d;
                    d *= 2;
                }
                v[b] = c;
                c.g = b;
            }

            /// <summary>
            /// Removes any record. The last record fills b's slot and moves down if its key is
            /// larger than b's, otherwise up. b.g is left unchanged.
            /// </summary>
            public void m(AKr b) {
                AKr c = v[h--];
                v[h + 1] = null;
                if (b != c) {
                    if (c.l > b.l)
                        OX(b.g, c);
                    else
                        m(b.g, c);
                }
            }

            /// <summary>
            /// Sifts up only, so the new key must not exceed the old one.
            /// </summary>
            public void OX(AKr b, int c) {
                b.l = c;
                m(b.g, b);
            }

            /// <summary>
            /// Returns null when the heap is empty, because removal clears each vacated slot.
            /// </summary>
            public AKr I() {
                return v[1];
            }

            public bool a() {
                return h == 0;
            }

            public int m() {
                return h;
            }
        }
        #endregion
    }
}
