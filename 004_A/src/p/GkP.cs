/*
 * Extends GGf with a setup step that installs an edge cost map before the base work, and a second
 * step that turns ranks from bvn.l into per-edge labels and integer edge values. Callers configure
 * it through the a and b setters. J defaults to UnitCost. iN either uses the cost map given
 * through a(WV) or builds a temporary one and hands it back. l writes into the labels map it
 * receives and hands back the helper maps it read before returning.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace p
{
    class GkP : GGf
    {
        /// <summary>
        /// Cost object that ignores its argument and returns 1, so every element weighs the same
        /// until a(Gt) replaces it.
        /// </summary>
        private sealed class UnitCost : uW
        {
            public override int U(object value)
            {
                return 1;
            }
        }

        protected WQ N;
        protected Gt J;
        protected bool O;
        private WV partnerEdges;
        private WQ nodeEdges;
        private WV edgeCosts;
        /// <summary>
        /// Set only through b. l reads it without a null check whenever a node passing bvg.YY has
        /// outgoing edges, so b must be called before that.
        /// </summary>
        private WV markedEdges;

        protected static readonly System.Nullable<int> d = new System.Nullable<int>(2);

        public GkP()
        {
            J = new UnitCost();
        }

        public virtual void a(WV costs)
        {
            this.edgeCosts = costs;
        }

        public virtual void b(WV marks)
        {
            this.markedEdges = marks;
        }

        public virtual void a(Gt cost)
        {
            this.J = cost;
        }

        public virtual void a(WQ data)
        {
            this.N = data;
        }

        public virtual void a(bool strict)
        {
            this.O = strict;
        }

        public override void iN()
        {
            c(false);
            this.nodeEdges = K.Uk();
            // A caller-supplied map is used as is. Otherwise a temporary map is filled by bvg.A
            // and handed back through K.UY once c has received it.
            if (this.edgeCosts != null)
            {
                c(this.edgeCosts);
            }
            else
            {
                WV costs = K.UV();
                c(costs);
                bvg.A(costs, K.Ue().e, Gkf.k);
                K.UY(costs);
            }
            K.Uj(this.nodeEdges);
        }

        protected override double l(Graph graph, int mode, WV costs, Wc[] terminals, WX firstCluster, WX secondCluster, WV labels, WQ nodeData)
        {
            GM timer = new GM();
            WV ranks = graph.UV();
            double rankDiff = -1;

            // Needs at least two terminals, and only the first two are passed on. ranks is filled
            // by this call and handed back through graph.UY at the end.
            rankDiff = bvn.l(graph, terminals[0], terminals[1], costs, ranks, mode, firstCluster, secondCluster, M, bvj);
            timer.B();

            for (WG edges = K.Ue(); edges.e; edges.V())
            {
                GZ edge = edges.e;
                GZ reverse = bvg.Ym(edges.e);
                System.Text.StringBuilder label = new System.Text.StringBuilder();
                object firstPort = y.g(edge);
                object secondPort = bvi.g(edge);
                // A missing port counts as rank 0, so the label still gets a value at that
                // position.
                int firstRank = firstPort == null ? 0 : ranks.U(firstPort);
                int secondRank = secondPort == null ? 0 : ranks.U(secondPort);
                GGf.B(label, secondRank, '<');
                GGf.B(label, firstRank, '>');
                int edgeRank = ranks.U(bvh.g(edge));
                int reverseRank = ranks.U(bvh.g(reverse));
                GGf.B(label, reverseRank, '>');
                GGf.B(label, edgeRank, '<');
                firstPort = y.g(reverse);
                secondPort = bvi.g(reverse);
                int reverseFirstRank = firstPort == null ? 0 : ranks.U(firstPort);
                int reverseSecondRank = secondPort == null ? 0 : ranks.U(secondPort);
                GGf.B(label, reverseFirstRank, '<');
                GGf.B(label, reverseSecondRank, '>');
                bvk += Xb.A<System.Text.StringBuilder>(label, 192, 241);
                labels.V(edge, Gbc.jie.t<object>(label, 454, 395));
                // The edge value is the rank span plus one: target rank 5 and source rank 2 give
                // 4. When IsSpecialNode accepts edge.X, the source rank is taken as 0, so target
                // rank 5 gives 6.
                int targetRank = ranks.U(X.g(edge));
                int sourceRank = 0;
                if (!IsSpecialNode(edge.X))
                {
                    sourceRank = ranks.U(Q.g(edge));
                }
                bvg.qU(edge, targetRank - sourceRank + 1);
            }

            for (Wu nodes = K.Ug(); nodes.e; nodes.V())
            {
                Wc node = nodes.h;
                if (!bvg.YY(node))
                {
                    continue;
                }
                for (WG outEdges = node.wk(); outEdges.e; outEdges.V())
                {
                    GZ edge = bvg.Ym(outEdges.e);
                    // Only edges in markedEdges that have a partner of rank above 0 are merged.
                    // The rest keep the labels built in the first loop.
                    if (!markedEdges.z(edge))
                    {
                        continue;
                    }
                    GZ nodeEdge = (GZ) nodeEdges.g(node);
                    GZ partner = (GZ) partnerEdges.g(edge);
                    if (partner == null)
                    {
                        continue;
                    }
                    int partnerRank = ranks.U(partner);
                    if (partnerRank <= 0)
                    {
                        continue;
                    }
                    // The partner's rank is added onto the current value of the node's own edge
                    // from nodeEdges.
                    bvg.qU(nodeEdge, bvg.Yb(nodeEdge) + partnerRank);
                    GZ reverse = bvg.Ym(edge);
                    string edgeLabel = (string) labels.g(edge);
                    string reverseLabel = (string) labels.g(reverse);
                    // The edge next to the paired edge in the node's order receives the edge's
                    // label in front of its own text. Its pair receives the paired label after its
                    // own. Both source labels are then emptied, so no text appears twice.
                    WG cursor = node.s(reverse);
                    cursor.lb();
                    GZ next = cursor.e;
                    GZ nextReverse = bvg.Ym(cursor.e);
                    string nextLabel = (string) labels.g(next);
                    string nextReverseLabel = (string) labels.g(nextReverse);
                    labels.V(next, GVi.N<string, string>(edgeLabel, nextLabel, 'ˠ', 681));
                    labels.V(nextReverse, GVi.N<string, string>(nextReverseLabel, reverseLabel, 'Ì', 133));
                    labels.V(edge, string.Empty);
                    labels.V(reverse, string.Empty);
                }
            }

            bvk /= 2;
            // The helper maps read above are handed back here and must not be used after this
            // point.
            K.UY(X);
            K.UY(Q);
            K.UY(bvh);
            K.UY(bvi);
            K.UY(y);
            K.UY(partnerEdges);
            graph.UY(ranks);
            return rankDiff;
        }

        private bool IsSpecialNode(Wc node)
        {
            return bvg.Yr(node) || bvg.YY(node);
        }
    }
}
