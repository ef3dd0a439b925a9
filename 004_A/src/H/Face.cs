/*
 * Keeps an ordered list M of the edges around a face and edits it in place. Lookups walk M's cells
 * from the head with M.q. ReplaceEdge swaps one edge for two or for a list, and RestoreEdge undoes
 * the two-edge swap by dropping the second edge and giving the first one's cell the original back.
 * A lookup that misses writes a message through CVa.f and leaves M unchanged.
 */
using zaldaNia.jalsaTro.Algorithms;
using N=zaldaNia.jalsaTro.Algorithms.Node;
namespace H {
    internal sealed partial class Face {
        internal Face() {
            M = new YP();
        }
        /// <summary>
        /// True as soon as one edge's J is the given node; an empty face gives false.
        /// </summary>
        public bool HasEdgeFrom(Ya node) {
            YU cursor = this.GetEdgeCursor();
            while (cursor.g) {
                if (cursor.v.J == node) {
                    return true;
                }
                cursor.e();
            }
            return false;
        }
        public YU GetEdgeCursor() {
            return M.f();
        }
        public CCz GetEdges() {
            return new CVV(M.f());
        }
        internal void AddEdge(YC edge) {
            M.b(edge);
        }
        public void InsertEdges(YC first, YC second) {
            Ya source = first.J;
            CW cell = ((Cf) M).M;
            while (cell != null) {
                YC edge = (YC) cell.V;
                // Stops at the first edge whose J zY.u matches against first's J; with no match,
                // cell is null when both edges are placed.
                if (zY.u((object)edge.J, (object)source, 40, 118)) {
                    break;
                }
                cell = M.q(cell);
            }
            M.U(first, cell);
            M.U(second, cell);
        }
        public void ReplaceEdge(YC edge, YC first, YC second) {
            CW cell = ((Cf) M).M;
            while (cell != null && !zY.u(cell.V, (object)edge, 740, 698)) {
                cell = M.q(cell);
            }
            if (cell == null) {
                CVa.f<string, System.IO.TextWriter>(CCY.KbM.h(298, 324), "Face: replace Edge: Edge not found !", 512,
                                                    'ɪ');
                return;
            }
            // Both replacements are placed at the matched cell before M.g is given that cell,
            // because the cell is their anchor; first is placed before second.
            M.U(first, cell);
            M.U(second, cell);
            M.g(cell);
        }
        internal void ReplaceEdge(YC edge, YP replacements) {
            CW cell = ((Cf) M).M;
            while (cell != null && !zY.u(cell.V, (object)edge, 651, 725)) {
                cell = M.q(cell);
            }
            if (cell == null) {
                CVa.f<string, System.IO.TextWriter>(CCY.KbM.h(72, 38), "Face: replace Edge: Edge not found !", 180, 'Þ');
                return;
            }
            for (YU cursor = replacements.f(); cursor.g; cursor.e()) {
                M.U(cursor.v, cell);
            }
            M.g(cell);
        }
        internal void RestoreEdge(YC first, YC second, YC original) {
            CW cell = ((Cf) M).M;
            while (cell != null && !zY.u(cell.V, (object)first, 707, 669)) {
                cell = M.q(cell);
            }
            if (cell == null) {
                CVa.f<string, System.IO.TextWriter>(CCY.KbM.h(523, 613), "Face: unreplace Edge: first edge not found !", 936,
                                                    'ς');
                return;
            }
            // The list is treated as a cycle: when first sits in the last cell, its successor is
            // taken from the head.
            CW next = M.q(cell);
            if (next == null) {
                next = ((Cf) M).M;
            }
            // Only a reference match on second in that following cell is accepted; otherwise
            // nothing changes.
            if (M.T(next) != (object)second) {
                CVa.f<string, System.IO.TextWriter>(CCY.KbM.h(204, 162), "Face: unreplace Edge: second edge not found !",
                                                    491, 'Ɓ');
                return;
            }
            M.g(next);
            M.n(cell, original);
        }
        public override string ToString() {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            zU.D(builder, "Edges: ", '«', 'í');
            YU cursor = this.GetEdgeCursor();
            while (cursor.g) {
                // Each edge's text from CKf.Q is followed by a space, so the result ends with one
                // after the last edge.
                zU.D(builder, CKf.Q((object)cursor.v, 395, 'Ǖ'), 'µ', 'ó').Append(" ");
                cursor.e();
            }
            return builder.ToString();
        }
    }
}
