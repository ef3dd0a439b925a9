/*
 * Holds integer run statistics: timings for the layout phases plus crossings, bends, total edge
 * length, width, height and two edge counts. i adds another instance's values into this one, and
 * ToString prints each value on its own labelled line.
 */
using System.Text;

namespace T {
    sealed class YpR {
        public int S, P, H, O;
        public int V, Q, B, w;
        public int D, Y, L, E;
        public int x, R;
        public int z, PS;
        public int PP, PH, PO;
        public int PV, PQ;

        /// <summary>
        /// Adds each of the 21 fields of other into this instance, so several runs can be totalled;
        /// other must not be null.
        /// </summary>
        public void i(YpR other) {
            this.S += other.S;
            this.P += other.P;
            this.H += other.H;
            this.O += other.O;
            this.V += other.V;
            this.Q += other.Q;
            this.B += other.B;
            this.w += other.w;
            this.D += other.D;
            this.Y += other.Y;
            this.L += other.L;
            this.E += other.E;
            this.x += other.x;
            this.R += other.R;
            this.PS += other.PS;
            this.z += other.z;
            this.PP += other.PP;
            this.PH += other.PH;
            this.PO += other.PO;
            this.PV += other.PV;
            this.PQ += other.PQ;
        }

        /// <summary>
        /// Label indentation shows nesting. S is the total, with P, Q and B as its parts; H, O and
        /// V sit under P; w, D and R sit under B; and Y, L, E and x sit under D. The counts from z
        /// onward are printed without indentation.
        /// </summary>
        public override System.String ToString() {
            StringBuilder result = new StringBuilder();
            result.Append("Total time: " + this.S + "\n");
            result.Append("  Embedder time: " + this.P + "\n");
            result.Append("    Subgraph time: " + this.H + "\n");
            result.Append("    Routing time: " + this.O + "\n");
            result.Append("    Rerouting time: " + this.V + "\n");
            result.Append("  Layout time: " + this.Q + "\n");
            result.Append("  Compaction time: " + this.B + "\n");
            result.Append("    preprocessing: " + this.w + "\n");
            result.Append("    main: " + this.D + "\n");
            result.Append("      init: " + this.Y + "\n");
            result.Append("      heur: " + this.L + "\n");
            result.Append("      main: " + this.E + "\n");
            result.Append("      post: " + this.x + "\n");
            result.Append("    postprocessing: " + this.R + "\n");
            result.Append("Crossings: " + this.z + "\n");
            result.Append("Bends: " + this.PS + "\n");
            result.Append("Total Edge Length: " + this.PP + "\n");
            result.Append("Width: " + this.PH + "\n");
            result.Append("Height: " + this.PO + "\n");
            result.Append("NonSubgraphDirectedEdges: " + this.PV + "\n");
            result.Append("NonSubgraphUndirectedEdges: " + this.PQ + "\n");
            return result.ToString();
        }
    }
}
