using System;
using Y;
using A;
using I;
using MC;
using M;
namespace A {
    internal class UNB : ACC {
        public UNB(HAB graph, LAC layouter) {
            if (graph == null) {
                throw new System.ArgumentNullException("graph must not be null");
            }
            if (layouter == null) {
                throw new System.ArgumentNullException("layouter must not be null");
            }
            this.graph = graph;
            this.layouter = layouter;
        }

        /// <summary>
        /// The case fixes both the cast and the overload: L and P carry nodes, R, M and H carry
        /// edges. A payload of the other kind throws InvalidCastException, and unlisted kinds do
        /// nothing.
        /// </summary>
        public virtual void I(HCC change) {
            switch (change.P) {
                case PCC.L: {
                    P((DBC)change.U);
                    break;
                }
                case PCC.P: {
                    this.G((DBC)change.U);
                    break;
                }
                case PCC.R: {
                    M((KGC)change.U);
                    break;
                }
                case PCC.M:
                case PCC.H: {
                    this.G((KGC)change.U);
                    break;
                }
            }
        }

        protected virtual void M(KGC edge) {
            graph.G(new EdgeCrossingTask(this, edge));
        }

        /// <summary>
        /// Reached from EdgeCrossingTask only after EB accepted the crossing; both endpoints of the
        /// original edge then have their neighbours raised.
        /// </summary>
        protected virtual void G(KGC crossing, KGC edge) {
            layouter.NC(crossing);
            this.M(edge.J);
            this.M(edge.Q);
        }

        protected virtual void G(DBC node) {
            graph.G(new NodeCrossingTask(this, node));
        }

        protected virtual void G(DBC other, DBC node) {
            layouter.OC(other);
            this.M(node);
        }

        protected virtual void G(KGC edge) {
            graph.G(new EdgeUpdateTask(this, edge));
        }

        protected virtual void P(DBC node) {
            graph.G(new NodeUpdateTask(this, node));
        }

        /// <summary>
        /// Each neighbour from node.ZC() gets min(1, current + 0.5), where current is DC of
        /// graph.G(neighbor), or 0 without data. So 0.2 becomes 0.7, 0.7 becomes 1.0, and no data
        /// gives 0.5. A neighbour shared by both endpoints is raised twice.
        /// </summary>
        protected virtual void M(DBC node) {
            SCC cursor = node.ZC();
            while (cursor.J) {
                DBC neighbor = cursor.LC;
                double value = 0;
                BFB data = graph.G(neighbor);
                if (data != null) {
                    value = data.DC();
                }
                graph.S().V(neighbor, System.Math.Min(1.0, value + 0.5));
                cursor.Q();
            }
        }

        private readonly HAB graph;

        private readonly LAC layouter;

        /// <summary>
        /// Nested so it can reach the owner's private layouter and its protected G.
        /// </summary>
        private sealed class EdgeCrossingTask : OAB {
            private readonly KGC edge;

            private readonly UNB owner;

            public EdgeCrossingTask(UNB owner, KGC edge) {
                this.owner = owner;
                this.edge = edge;
            }

            /// <summary>
            /// Returns without effect when LI finds no edge or EB declines it.
            /// </summary>
            public void U() {
                KGC crossing = owner.layouter.LI(edge);
                if (crossing == null) {
                    return;
                }
                if (!owner.layouter.EB(crossing)) {
                    return;
                }
                owner.G(crossing, edge);
            }
        }

        private sealed class NodeCrossingTask : OAB {
            private readonly DBC node;

            private readonly UNB owner;

            public NodeCrossingTask(UNB owner, DBC node) {
                this.owner = owner;
                this.node = node;
            }

            public void U() {
                DBC other = owner.layouter.RI(node);
                if (other == null) {
                    return;
                }
                owner.G(other, node);
            }
        }

        private sealed class EdgeUpdateTask : OAB {
            private readonly KGC edge;

            private readonly UNB owner;

            public EdgeUpdateTask(UNB owner, KGC edge) {
                this.owner = owner;
                this.edge = edge;
            }

            public void U() {
                owner.layouter.KC(edge);
            }
        }

        private sealed class NodeUpdateTask : OAB {
            private readonly DBC node;

            private readonly UNB owner;

            public NodeUpdateTask(UNB owner, DBC node) {
                this.owner = owner;
                this.node = node;
            }

            public void U() {
                owner.layouter.AC(node);
            }
        }
    }
}
