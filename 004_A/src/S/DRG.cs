/*
 * Keeps a face's boundary as an ordered list of darts in e, searched from its head by stepping
 * list nodes with P until null. New darts are inserted before a matched list node. The replace
 * methods swap one dart for a pair or a sequence in place, and W undoes the pair split. Ck(eP)
 * tells whether any dart starts at a given node.
 */
namespace S {
    internal sealed partial class DRG {
        //------------------------------------------------------------------------------
        /// <summary>
        ///create empty face (without edges) </summary>
        internal DRG() {
            this.e = new eM();
        }
        /// <summary>
        ///test for existence of specific node </summary>
        public bool Ck(eP v) {
            // Linear scan that returns true at the first dart whose c is v, and false for a face
            // with no darts.
            for (eD cursor = this.Q();cursor.L;((Df) cursor).h()) {
                if (cursor.h.c == v) {
                    return true;
                }
            }
            return false;
        }
        public eD Q() { return this.e.c(); }
        public DjM r() { return new DXb(this.e.c()); }
        //------------------------------------------------------------------------------
        /// <summary>
        ///add one dart </summary>
        internal void Ck(Dz p) { this.e.K(p); }

        /// <summary>
        ///insert pair of given darts before the dart leaving the same node </summary>
        public void dO(Dz l, Dz r) {
            // The pair goes before the first dart whose c is the same node as l's c, matched by
            // reference.
            eP v = l.c;
            Dn x = null;

            // If no dart matches, x stays null and that null is what e.L receives as the insertion
            // point.
            x = this.e.L;
            while (x != null) {
                Dz p = (Dz) (x.a);
                if (p.c == v) {break;}
                x = this.e.P(x);
            }

            // l is inserted before r at the same spot, so the face reads l, r, then the matched
            // dart.
            this.e.L(l, x);
            this.e.L(r, x);
        }

        /// <summary>
        ///replace given dart by pair of darts </summary>
        public void L(Dz original, Dz first, Dz second) {
            Dn x = null;

            x = this.e.L;
            while (x != null) {
                // Darts are matched here with Equals rather than by reference.
                if (!x.a.Equals(original)) {
                    x = this.e.P(x);
                } else {
                    break;
                }
            }

            // A dart that is not found is reported, and the list is left unchanged.
            if (x == null) {
                DqG.d<string, System.IO.TextWriter>(Dja.NtP.o(125, 88), "Face: replace Edge: Edge not found !", 'ʚ', 673);
                return;
            }

            // Both darts are inserted before x and then x is removed, so first and second take
            // original's place in that order.
            this.e.L(first, x);
            this.e.L(second, x);
            this.e.C(x);
        }
        /// <summary>
        ///replace given dart by sequence of darts </summary>
        internal void dO(Dz original, eM replacements) {
            Dn x = null;

            x = this.e.L;
            while (x != null) {
                if (!x.a.Equals(original)) {
                    x = this.e.P(x);
                } else {
                    break;
                }
            }

            if (x == null) {
                DqG.d<string, System.IO.TextWriter>(Dja.NtP.o(190, 155), "Face: replace Edge: Edge not found !", 'ʀ', 699);
                return;
            }

            // Each replacement goes before x in cursor order, so the sequence keeps its order; an
            // empty sequence simply removes original.
            for (eD cursor = replacements.c();cursor.L;((Df) cursor).h()) {
                this.e.L(cursor.h, x);
            }
            this.e.C(x);
        }

        /// <summary>
        ///unreplace </summary>
        internal void W(Dz first, Dz second, Dz original) {
            Dn x = null;

            x = this.e.L;
            while (x != null) {
                if (!x.a.Equals(first)) {
                    x = this.e.P(x);
                } else {
                    break;
                }
            }

            if (x == null) {
                DqG.d<string, System.IO.TextWriter>(Dja.NtP.o(231, 194), "Face: unreplace Edge: first edge not found !", 'Ů', 341);
                return;
            }

            // The dart after first is looked up, wrapping to the head when first is last, so the
            // face is treated as a cycle.
            Dn rl = this.e.P(x);
            if (rl == null) {
                rl = this.e.L;
            }

            // second must directly follow first, compared by reference; otherwise the list is left
            // as it is.
            if (this.e.H(rl) != second) {
                DqG.d<string, System.IO.TextWriter>(Dja.NtP.o(368, 341), "Face: unreplace Edge: second edge not found !", 'ƿ', 388);
                return;
            }

            // Removing second and then passing first's list node with original to u reverses the
            // split made by L.
            this.e.C(rl);

            this.e.u(x, original);
        }

        public override string ToString() {
            System.Text.StringBuilder builder = new
                    System.Text.StringBuilder();
            DLP.NXB.q<string, System.Text.StringBuilder>(builder, "Edges: ", 536, 535);
            // Each dart's text is followed by a space, giving "Edges: " and then a space-separated
            // list.
            for (eD cursor = this.Q();cursor.L;((Df) cursor).h()) {
                DLP.NXB.q<string, System.Text.StringBuilder>(builder, Kw.BL.F<object>(cursor.h, 367, 266), 156, 147).Append(" ");
            }
            return builder.ToString();
        }
    }
}
