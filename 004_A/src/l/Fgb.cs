namespace l {
    /**
     * Reassigns the positions of the nodes that have been removed.
     */
    internal sealed class Fgb : FgJ {
        private uM shape;
        private Fuv representation;
        private uM restoredGraph;
        private FJb edgePairs;
        private short gridType;
        private int negSwap;
        private uc neighbors;
        private ug lower;
        private ug newPositions;
        private ug edgePosition;
        public Fgb() {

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
            // Returns null when source and target are the same node, so callers must check for
            // null.
            if (Fcr.T<object, object>(source, target, 42, 90)) {
                return null;
            }
            Fz edge = restoredGraph.l(source, target);
            Fz reverse;
            uF cursor = target.l();
            // When target already has edges, the reverse edge is inserted next to its second edge
            // so that the ordering there is kept. Otherwise it is simply appended.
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
            // Sources with fewer than 5 edges reuse the stored neighbor node. Busier sources get a
            // fresh node for each edge.
            if (edge.u.s < 5) {

            } else {
                nn = restoredGraph.v();
                return nn;
            }
            nn = (uA)neighbors.U(edge.u);
            return nn;
        }
        /**
         * Determines a position from the positions of the neighbors.
         */
        private int position(Ft b, Ft a, int lowerb, int upperb) {
            Ft newN = new Ft();
            if (b.l == 0 && a.l == 0) {
                return (upperb + lowerb) / 2;
            }
            if (b.l > 0 && a.l == 0) {
                return median(b);
            }
            if (b.l == 0 && a.l > 0) {
                return median(a);
            }
            // new neighborhood is union of neighborhoods.
            for (Fp cursor = b.o(); cursor.l; cursor.D()) {
                int? i = (int?)cursor.C;
                newN.Add((object)i);
            }
            for (Fp cursor = a.o(); cursor.l; cursor.D()) {
                int? i = (int?)cursor.C;
                newN.Add((object)i);
            }
            return median(newN);
        }

        /**
         * Finds the median position of the given neighborhood.
         */
        private int median(Ft neighborhood) {
            // sort positions
            neighborhood.e(new PositionComparer());
            Fp cursor = neighborhood.o();
            // find middle element
            for (int i = 0; i < neighborhood.l / 2; i++) {
                cursor.D();
            }
            // Calling this with an empty list gives no element here, so callers must pass at least
            // one position.
            return ui.N((System.IConvertible)(int?)cursor.C);
        }

        private sealed class PositionComparer : System.Collections.IComparer {
            public PositionComparer() {
            }
            public int Compare(object o1, object o2) {
                int? i1 = (int?)o1;
                int? i2 = (int?)o2;
                return Fr.j(ui.N((System.IConvertible)i1), ui.N((System.IConvertible)i2));
            }
        }
    }
}
