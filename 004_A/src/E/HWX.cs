/*
 * Works on an orthogonal representation. Setting OrthogonalRepresentation caches the graph, its
 * embedding and the embedding's graph, and the other methods read and change these, so it must be
 * set before they run. findLoopDirection picks one of four directions for a node by comparing
 * per-side counts. createTypeLosses splices a list of start edges into the embedding at a node;
 * each inserted edge gets the label of a reference direction and a value derived with isBehind and
 * angleBetween. collectMarkedEdges separately passes each marked edge of a graph to C and to g.gI.
 */
namespace E {
    using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
    internal sealed partial class HWX {
        /// <summary>
        /// Direction indices taken from HaS values in the static constructor; they index
        /// directionLabels and the per-side arrays read in findLoopDirection.
        /// </summary>
        private static readonly int NORTH;
        private static readonly int EAST;
        private static readonly int SOUTH;
        private static readonly int WEST;
        /// <summary> Direction labels of the inserted edges</summary>
        private static readonly string[] directionLabels;
        private HNu embedding;
        private Hoj graph;
        private Graph orthGraph;
        static HWX() {
            NORTH = HaS.x.i();
            EAST = HaS.bwe.i();
            SOUTH = HaS.L.i();
            WEST = HaS.k.i();
            directionLabels = new string[4];
            // Each label lists the same four symbols in the same cyclic order, rotated so it
            // starts at a different one.
            directionLabels[NORTH] = "^>_<";
            directionLabels[EAST] = ">_<^";
            directionLabels[SOUTH] = "_<^>";
            directionLabels[WEST] = "<^>_";
        }
        public HWX() {
            C = new SW();
        }
        /// <summary> Collects the marked edges of the graph and hands them over to the graph.</summary>
        /// <param name="g">graph with marked edges</param>
        public void collectMarkedEdges(Graph g) {
            for (SH ec = g.RC(); ec.m; ec.J()) {
                if (ec.s.Q) {
                    C.Z(ec.s);
                    g.gI(ec.s);
                }
            }
        }
        public Hoj OrthogonalRepresentation {
            set {
                this.graph = value;
                // The cast through object converts o() to HNu; if the embedding is of another
                // type, this throws InvalidCastException.
                this.embedding = (HNu)(object)this.graph.o();
                this.orthGraph = this.embedding.k();
            }
        }
        private HaS findLoopDirection(SN n) {
            int[][] egd = graph.sd(n);
            int[] group = graph.sl(n);
            // Each candidate adds entry 0 of one side to entry 2 of the next side (NORTH with
            // EAST, EAST with SOUTH, SOUTH with WEST, WEST with NORTH). The group values of the
            // same two sides are used only to break ties.
            int numL = egd[NORTH][0] + egd[EAST][2];
            int minL = group[NORTH] + group[EAST];
            int numR = egd[EAST][0] + egd[SOUTH][2];
            int minR = group[EAST] + group[SOUTH];
            int numD = egd[SOUTH][0] + egd[WEST][2];
            int minD = group[SOUTH] + group[WEST];
            int numU = egd[WEST][0] + egd[NORTH][2];
            int minU = group[WEST] + group[NORTH];
            // NORTH is the start value, and a later candidate replaces it only when its count is
            // strictly smaller, or equal with a strictly smaller group sum, so full ties keep the
            // earliest of NORTH, EAST, SOUTH, WEST. Example: numL=2 and numR=1 give EAST unless
            // numD or numU is 0.
            int minNum = numL, equalMin = minL, retDir = NORTH;
            if (numR < minNum || (numR == minNum && minR < equalMin)) {
                minNum = numR;
                equalMin = minR;
                retDir = EAST;
            }
            if (numD < minNum || (numD == minNum && minD < equalMin)) {
                minNum = numD;
                equalMin = minD;
                retDir = SOUTH;
            }
            if (numU < minNum || (numU == minNum && minU < equalMin)) {
                minNum = numU;
                equalMin = minU;
                retDir = WEST;
            }
            return HaS.G(retDir);
        }
        private void createTypeLosses(SN node, HaS reference, SW startEdges) {
            /* no startEdges! */
            if (startEdges == null || startEdges.i == 0) {
                return;
            }
            HZ firstEdge = null;
            // firstEdge is the first edge from pu() with sU above zero; if there is none, the else
            // branch below inserts without neighbours.
            for (SH ec = node.pu(); ec.m; ec.J()) {
                if (graph.sU(ec.s) > 0) {
                    firstEdge = ec.s;
                    break;
                }
            }
            HZ predEdge = null;
            HZ succEdge = null;
            if (firstEdge != null) {
                HaS actDirection = graph.lG(firstEdge);
                SH cc = node.L(firstEdge);
                // Moves the cursor at most M times from firstEdge. predEdge keeps the last edge
                // whose direction is not behind reference, and the edge after predEdge becomes
                // succEdge, so the new edge goes between them.
                for (int count = 0; count < cc.M; count++) {
                    HZ oe = cc.s;
                    if (isBehind(actDirection, graph.lG(oe), reference)) {
                        break;
                    }
                    predEdge = oe;
                    cc.gW();
                }
                cc = node.L(predEdge);
                cc.gW();
                succEdge = cc.s;
            }
            // The first start edge is inserted on its own: after succEdge, with the value
            // angleBetween(predEdge, e), while its copy gets 1 and succEdge gets the steps from
            // the copy.
            HZ e = startEdges.f();
            orthGraph.gM(e);
            HZ copy;
            if (firstEdge != null) {
                embedding.u(succEdge, e);
                copy = graph.sk(e);
                graph.Fc(e, directionLabels[reference.i()]);
                graph.sX(e);
                graph.Fb(e, angleBetween(predEdge, e));
                graph.Fb(copy, 1);
                graph.Fb(succEdge, angleBetween(copy, succEdge));
                embedding.L();
            } else {
                // Without firstEdge the copy comes from HBH.K, e gets 3, and the embedding is
                // closed with ji and d instead of L.
                copy = ((HBH)embedding).K(e);
                graph.Fc(e, directionLabels[reference.i()]);
                graph.sX(e);
                graph.Fb(e, 3);
                graph.Fb(copy, 1);
                embedding.ji();
                embedding.d(((HBH)embedding).w().hd());
            }
            // Each further start edge is chained after the previous copy: it and succEdge get 0,
            // its copy gets 1, and that copy becomes succEdge for the next edge, so the list order
            // is kept.
            succEdge = copy;
            for (SH ec = startEdges.u(); ec.m; ec.J()) {
                HZ se = ec.s;
                orthGraph.gM(se);
                embedding.u(succEdge, se);
                HZ seCopy = graph.sk(se);
                graph.Fc(se, directionLabels[reference.i()]);
                graph.sX(se);
                graph.Fb(se, 0);
                graph.Fb(seCopy, 1);
                graph.Fb(succEdge, 0);
                embedding.L();
                succEdge = seCopy;
            }
        }
        /// <summary> Checks whether dir follows reference in cyclic order, starting at start.</summary>
        private bool isBehind(HaS start, HaS dir, HaS reference) {
            // The four symbols appear twice, so searching from startPos finds each symbol at its
            // next cyclic position. Example: start at 1, reference at 2 and dir at 3 give true.
            string order = "^>_<^>_<";
            int startPos = order.IndexOf(start.ToString());
            int dirPos = order.IndexOf(dir.ToString(), startPos);
            int refPos = order.IndexOf(reference.ToString(), startPos);
            return dirPos > refPos;
        }
        /// <summary> Number of direction steps from the label of one edge to the label of the other.</summary>
        private int angleBetween(HZ from, HZ to) {
            // The result is 0 to 3 because toPos is searched from fromPos. Example: from '<' at 3
            // finds '>' at 5, giving 2.
            string order = "^>_<^>_<";
            char fromDir = graph.sd(from)[0];
            char toDir = graph.sd(to)[0];
            int fromPos = order.IndexOf(fromDir);
            int toPos = order.IndexOf(toDir, fromPos);
            return toPos - fromPos;
        }
    }
}
