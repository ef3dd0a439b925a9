namespace l {
    /**
     * Reassigns the positions of the nodes that have been removed.
     */
    internal sealed class Fgl : FgJ {
        private uM shape;
        private Fuv representation;
        private uM restoredGraph;
        private FJb edgePairs;
        private short gridType;
        private int negSwap;
        private uc neighbors;
        private ug edgeAngles;
        private ug referencePoints;
        private ug edgeStarts;
        private uc restoredNodes;
        private int maxDegree = 4;
        public Fgl() {

        }

        [System.Runtime.CompilerServices.SpecialName]
        public void s(FJb pp) {
            shape = (uM)pp.k();
            representation = pp;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void a(short gT) {
            gridType = gT;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void t(int nS) {
            negSwap = nS;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public FJb u() {
            return edgePairs;
        }
        /**
         * Creates an edge and its reverse edge and registers both as a pair.
         *
         * @param source the source node of the edge
         * @param target the target node of the edge
         * @return the reverse edge, or <code>null</code> if both nodes are the same
         */
        private Fz createEdge(uA source, uA target) {
            if (Fcr.T<object, object>(source, target, 769, 881)) {
                return null;
            }
            Fz edge = restoredGraph.l(source, target);
            Fz reverse;
            uF cursor = target.l();
            if (cursor.l) {
                cursor.D();
                Fz e = cursor.W;
                reverse = restoredGraph.J(target, e, source, null, uJ.f, uJ.A);
            } else {
                reverse = restoredGraph.l(target, source);
            }
            edgePairs.u(edge, reverse);
            return reverse;
        }
        /**
         * Assigns the restored nodes to the edges and swaps the values
         * of each edge with those of its partner edge.
         */
        private void restore(ug orto, ug size) {
            for (uY strip = shape.OF(); strip.l; strip.D()) {
                uA nNode = strip.t;
                for (uF cursor = nNode.l(); cursor.l; cursor.D()) {
                    // put node in new graph and remember the corresponding key for the outnode
                    Fz node = cursor.W;
                    uA first = nodeFor(node);
                    orto.S(node, first);
                }
            }
            // swap values of partner edges
            for (uF cursor = shape.Oi(); cursor.l; cursor.D()) {
                Fz inn = cursor.W;
                Fz target = representation.H(inn);
                size.S(inn, orto.U(target));
                size.S(target, orto.U(inn));
            }
        }

        /**
         * Used to determine a node. For sources of low degree, the stored node is used;
         * otherwise, a new node is created.
         */
        private uA nodeFor(Fz edge) {
            uA nn;
            // Unlike Fgb, sources with up to maxDegree (4) edges reuse the stored node.
            if (edge.u.s <= maxDegree) {

            } else {
                nn = restoredGraph.v();
                return nn;
            }
            nn = (uA)neighbors.U(edge.u);
            return nn;
        }
        /**
         * Applies the given list to an edge and, after changing it, to its partner edge.
         */
        internal void c(Fz old, Ft wefNew) {
            shape.q(old, wefNew);
            // other half of edge
            old = representation.H(old);
            wefNew.b();
            shape.q(old, wefNew);
        }

        private int position(Ft offset, Ft n, int Uv, int Lv) {
            Ft junct = new Ft();
            // combine both neighborhoods
            junct.p((un)offset);
            junct.p((un)n);
            if (junct.l == 0) {
                return (Lv + Uv) / 2;
            }
            // Duplicate positions may remain. The combined list is then median-sorted.
            junct.i();
            return median(junct);
        }
        /**
         * Determines the position of an edge based on the allowed space
         * and its dimension.
         */
        private int positionWithin(Ft fromPredecessor, Ft neighbourGrid, int Uv, int Lv, int span) {
            // If the span does not fit between Uv and Lv, the edge is anchored at Uv.
            if (span >= Lv - Uv) {
                return Uv + span / 2;
            }
            // combined neighborhood
            int cu = position(fromPredecessor, neighbourGrid, Uv, Lv);
            // Clamps the median so that the whole span stays inside the bounds. For example, with
            // Uv=0, Lv=10, span=4 and median 9, the result is 8.
            if (cu - span / 2 >= Uv) {
                if (cu + span / 2 <= Lv) {
                    return cu;
                }
                return Lv - span / 2;
            }
            return (Uv + span / 2);
        }

        /**
         * Finds the median position of the given neighborhood.
         */
        private int median(Ft neighborhood) {
            // sort positions
            neighborhood.e(new TKa(this));
            Fp cursor = neighborhood.o();
            // find middle element
            for (int i = 0; i < neighborhood.l / 2; i++) {
                cursor.D();
            }
            return ui.N((System.IConvertible)(int?)cursor.C);
        }
        public static readonly string bvq = "y.layout.orthogonal.ring.FixedSizeNodeSplitter#NODE_SIZE";
        internal sealed class TKx : Yu {
            internal FWb l;
            internal uc M;
            internal TKx(FWb x, uc map) {
                l = x;
                M = map;
            }
            public override object U(object foo) {
                if (foo is FWd) {
                    return l.U(foo);
                } else if (foo is uA) {
                    return M.U(foo);
                }
                throw new System.InvalidOperationException("Illegal Type " + foo);
            }
        }
        internal sealed class TKM : System.Collections.IComparer {
            internal zaldaNia.jalsaTro.Algorithms.Graph J;
            internal int Q;
            private readonly Fgl owner;
            public int Compare(object n, object m) {
                Fc ptN = this.owner.shape.SU((Fz)n);
                Fc ptM = this.owner.shape.SU((Fz)m);
                int i = 0;
                // Q selects the side and direction. Sides 2 and 1 sort in descending order, and
                // sides 0 and 3 in ascending order.
                switch (Q) {
                    case 2:
                        i = Fr.f(ptM.az, ptN.az);
                        break;
                    case 3:
                        i = Fr.f(ptN.ba, ptM.ba);
                        break;
                    case 1:
                        i = Fr.f(ptM.ba, ptN.ba);
                        break;
                    case 0:
                        i = Fr.f(ptN.az, ptM.az);
                        break;
                }
                return i;
            }
            internal TKM(Fgl owner) {
                this.owner = owner;
            }
        }
        internal sealed class TKa : System.Collections.IComparer {
            private readonly Fgl owner;
            public int Compare(object o1, object o2) {
                int? i1 = (int?)o1;
                int? i2 = (int?)o2;
                return Fr.j(ui.N((System.IConvertible)i1), ui.N((System.IConvertible)i2));
            }
            internal TKa(Fgl owner) {
                this.owner = owner;
            }
        }
    }
}
