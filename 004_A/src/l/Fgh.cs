/*
 * Stores compaction settings for an orthogonal representation and prints debug views of its edges,
 * faces and nodes. ad records the representation and caches its graph cast to uM; the other
 * setters only keep values. P is the shared line printer: each eC overload writes a label with
 * ut.w and then delegates, and the face and node printers walk their edge cursors and call P once
 * per edge.
 */
namespace l {
    internal sealed class Fgh : FgW {
        /**
         * The orthogonal representation.
         */
        private FWF ortho;
        /**
         * Representation graph.
         */
        private uM orthoGraph;
        internal FJb E;
        private short compactor;
        public int Y;
        private bool compactSizes;
        private FWu layoutStatistician;
        /**
         * Turning cost.
         */
        private int turningCost = 3;
        public Fgh() {
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void ad(FWF g) {
            ortho = g;
            // The cast requires the representation's graph to be a uM; any other graph type throws
            // InvalidCastException here.
            orthoGraph = (uM)ortho.p();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void ae(int d) {
            Y = d;
        }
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
        public void a(bool c) {
            compactSizes = c;
        }
        /**
         * Returns the partner of an edge.
         */
        internal Fz v(Fz n) {
            // E must be assigned before this is called, since the lookup dereferences it directly.
            return E.H(n);
        }
        internal void eC(Fz m, string n) {
            ut.w(n + " ");
            P(m);
        }
        internal void P(Fz m) {
            ut.f(m + " angle=" + ortho.oj(m) + " shape=" + ortho.oG(m) + " minDist=" + ortho.oT(m));
        }
        internal void a(FWd f) {
            // The face size is read from its own call to f.l(), so the walk below starts from a
            // fresh cursor.
            ut.f(">>>face size=" + f.l().v);
            uF cursor = f.l();
            while (cursor.l) {
                P(cursor.W);
                cursor.D();
            }
            ut.f("<<<face");
        }

        /**
         * print out node
         */
        internal void eC(uA wrapper, string n) {
            ut.w(n + " ");
            a(wrapper);
        }

        /**
         * print out node with its edges
         */
        internal void a(uA v) {
            ut.f(">>>node " + v + " outDeg=" + v.s);
            // Sums ortho.oj over the edges from v.l() so the closing line can show the total, e.g.
            // edges with values 1, 1 and 2 print angleSum=4.
            int angle = 0;
            uF cursor = v.l();
            while (cursor.l) {
                P(cursor.W);
                angle += ortho.oj(cursor.W);
                cursor.D();
            }
            ut.f("<<<node " + v + " angleSum=" + angle);
        }
    }
}
