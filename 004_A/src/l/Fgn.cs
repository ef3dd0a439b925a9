/*
 * Runs a compaction pass on an orthogonal representation and writes scaled grid coordinates back
 * into its graph. eG first sets up every edge, optionally adds two FWp constraints per marked
 * face, then configures an FWc with a cost strategy picked by cost plus an Fgr size handler and
 * gives it the representation and a node map. Afterwards it multiplies each node's grid point by
 * R, stores that as the node position and copies the compaction counters into the statistician,
 * which must be set through af beforehand.
 */
namespace l {
    internal sealed class Fgn : FgW {

        /**
         * The orthogonal representation.
         */
        private FWF ortho;
        /**
         * Representation graph.
         */
        private uM orthoGraph;
        private short compactor;
        private short cost;
        public int R;
        private bool compactSizes;
        private FWu layoutStatistician;
        /**
         * The turning cost.
         */
        private int turningCost = 3;
        public Fgn() {
        }
        /**
         * Sets the orthogonal representation to work on.
         */
        [System.Runtime.CompilerServices.SpecialName]
        public void ad(FWF g) {
            ortho = g;
            orthoGraph = (uM)ortho.p();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void ae(int d) {
            R = d;
        }
        /**
         * Sets the layout statistician.
         */
        [System.Runtime.CompilerServices.SpecialName]
        public void af(FWu d) {
            layoutStatistician = d;
        }
        /**
         * Sets the type of the compactor.
         */
        [System.Runtime.CompilerServices.SpecialName]
        public void a(short c) {
            compactor = c;
        }
        /**
         * Sets the cost function that selects the compaction strategy.
         * @param cf the cost function constant
         */
        [System.Runtime.CompilerServices.SpecialName]
        public void b(short cf) {
            cost = cf;
        }
        /**
         * Gets the turning cost. Defaults to 3.
         */
        [System.Runtime.CompilerServices.SpecialName]
        public int b() {
            return turningCost;
        }
        /**
         * Sets the turning cost. Defaults to 3.
         */
        [System.Runtime.CompilerServices.SpecialName]
        public void a(int tc) {
            turningCost = tc;
        }
        /**
         * Specifies whether node sizes should be compacted.
         */
        [System.Runtime.CompilerServices.SpecialName]
        public bool a() {
            return compactSizes;
        }
        /**
         * Sets whether node sizes should be compacted.
         */
        [System.Runtime.CompilerServices.SpecialName]
        public void a(bool compactField) {
            this.compactSizes = compactField;
        }
        /**
         * Performs the compaction.
         */
        public void eG() {
            ut.U(this, "------->>> Entering Compaction Phase");
            Fl timer = new Fl();
            Fz[] edges = orthoGraph.OO();
            for (int i = 0; i < edges.Length; i++) {
                Fz edge = edges[i];
                if (!ortho.P(edge)) {
                    ortho.O(edge);
                }
            }
            uF cursor = ortho.p().Oi();
            while (cursor.l) {
                // Both the int and the double overload of MU are called with 1, so both settings
                // read 1 for every edge before compaction.
                ortho.MU(cursor.W, 1);
                ortho.MU(cursor.W, 1d);
                cursor.D();
            }
            Fs marked = orthoGraph.xB(Fig.u);
            // Only compactor type 1 adds the face constraints; marked holds the faces flagged in
            // the graph's Fig.u data, which is tested per face below.
            if (compactor == 1) {
                for (Fp faces = ortho.R(); faces.l; faces.D()) {
                    FWd face = (FWd)faces.C;
                    if (marked.r(face)) {
                        uA[] corners = new uA[4];
                        for (uF faceEdges = face.l(); faceEdges.l; faceEdges.D()) {
                            Fz faceEdge = faceEdges.W;
                            // Only edges whose oj value is 1 record a corner, stored as their
                            // source node at index K(edge).v(), which must lie in 0..3 for the
                            // four-slot array or the assignment throws IndexOutOfRangeException.
                            if (ortho.oj(faceEdge) == 1) {
                                corners[ortho.K(faceEdge).v()] = faceEdge.u;
                            }
                        }
                        // Two constraints link corner 1 to corner 0 and corner 2 to corner 1,
                        // tagged FWx.s and FWx.cgt, with 2 and 1 as their remaining arguments.
                        FWp first = new FWp(corners[1], corners[0], 2, 1, FWx.s);
                        ortho.a(first);
                        FWp second = new FWp(corners[2], corners[1], 2, 1, FWx.cgt);
                        ortho.a(second);
                    }
                }
            }

            layoutStatistician.I = (int)timer.c();
            timer.s();
            FWc compaction = new FWc();
            compaction.a(turningCost);
            // Each known cost value pairs its FWA strategy with an Fgr size handler; any other
            // value only prints a message and compaction continues without either being set.
            switch (cost) {
                case 2:
                    compaction.a((FWA)new FWe());
                    compaction.a((FgK)new Fgr());
                    break;
                case 1:
                    compaction.a((FWA)new FWt());
                    compaction.a((FgK)new Fgr());
                    break;
                case 0:
                    compaction.a((FWA)new FWi());
                    compaction.a((FgK)new Fgr());
                    break;
                default:
                    ut.f("Unknown Compactor !");
                    break;
            }
            uc gridX = orthoGraph.OK();
            compaction.a(ortho);
            compaction.a(compactSizes);
            // The loop below reads an Fc from gridX for every node, so after this call the map
            // must hold a point for each one.
            compaction.a(gridX);
            // collect additional times in statistics
            layoutStatistician.M = (int)timer.c();
            timer.s();

            // Both axes use the same factor R, set through ae; with R=10 a grid point (3,2)
            // becomes position (30,20), and the default R of 0 puts every node at (0,0).
            int scaleX = R;
            int scaleY = R;
            for (uY nodes = orthoGraph.OF(); nodes.l; nodes.D()) {
                uA node = nodes.t;
                Fc point = (Fc)gridX.U(node);
                Fc scaled = new Fc(point.a_ * scaleX, point.Q * scaleY);
                gridX.S(node, scaled);
                orthoGraph.W(node, scaled.a_, scaled.Q);
            }
            orthoGraph.ww(gridX);
            layoutStatistician.X = compaction.c();
            layoutStatistician.A = compaction.e();
            layoutStatistician.B = compaction.f();
            layoutStatistician.N = compaction.a();
            ut.U(this, "Prof: -> Total running time of compaction Phase: " + timer);
            ut.U(this, "<<<------- Leaving Compaction Phase");
        }
    }
}
