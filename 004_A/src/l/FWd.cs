/*
 * Keeps an ordered list of edges that supports a lookup by an edge's u node, replacing one listed
 * edge with two or with many edges, and the reverse step that turns two neighbouring edges back
 * into one. The neighbour check treats the list as cyclic. When a lookup finds no matching edge,
 * FeM.X reports the problem and the list is left as it was.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
    sealed partial class FWd
    {
        internal FWd()
        {
            this.Q = new uW();
        }
        /// <summary>
        /// Scans edges in list order and returns at the first edge whose u is node; an empty list
        /// gives false.
        /// </summary>
        public bool on(uA node)
        {
            for (uF edges = this.l(); edges.l; edges.D())
            {
                if (edges.W.u == node)
                {
                    return true;
                }
            }
            return false;
        }
        public uF l()
        {
            return this.Q.Q();
        }
        public FtO K()
        {
            return new Fez(this.Q.Q());
        }
        internal void on(Fz edge)
        {
            this.Q.P(edge);
        }
        /// <summary>
        /// The insertion point is the first cell for which Fcr.T holds between that cell's edge u
        /// and first.u; when no cell matches, cell stays null and both edges are inserted with a
        /// null position.
        /// </summary>
        public void Bx(Fz first, Fz second)
        {
            uA source = first.u;
            FJ cell = null;
            for (cell = this.Q.f; cell != null; cell = this.Q.c(cell))
            {
                Fz current = (Fz)cell.M;
                if (Fcr.T<object, object>(current.u, source, 992, 912))
                {
                    break;
                }
            }
            this.Q.f(first, cell);
            this.Q.f(second, cell);
        }
        public void f(Fz edge, Fz first, Fz second)
        {
            FJ cell = null;
            for (cell = this.Q.f; cell != null && !Fcr.T<object, object>(cell.M, edge, 921, 1001); cell = this.Q.c(cell))
                ;
            if (cell == null)
            {
                FeM.X<System.IO.TextWriter, string>(FWW.x(283, 328), "Face: replace Edge: Edge not found !", '̢', 892);
                return;
            }
            // Both new edges are inserted at the old cell before it is removed, so the cell stays
            // valid as the anchor for the second insertion.
            this.Q.f(first, cell);
            this.Q.f(second, cell);
            this.Q.u(cell);
        }
        internal void Bx(Fz edge, uW replacements)
        {
            FJ cell = null;
            for (cell = this.Q.f; cell != null; cell = this.Q.c(cell))
            {
                if (Fcr.T<object, object>(cell.M, edge, 872, 792))
                {
                    break;
                }
            }
            if (cell == null)
            {
                FeM.X<System.IO.TextWriter, string>(FWW.x(68, 23), "Face: replace Edge: Edge not found !", 'ϔ', 906);
                return;
            }
            // The replacements are inserted in the order their cursor returns them, and the old
            // cell is removed only after all of them are in.
            for (uF edges = replacements.Q(); edges.l; edges.D())
            {
                this.Q.f(edges.W, cell);
            }
            this.Q.u(cell);
        }
        /// <summary>
        /// Undoes f: [a, x, y, b] with w(x, y, e) becomes [a, e, b]. second must directly follow
        /// first.
        /// </summary>
        internal void w(Fz first, Fz second, Fz replacement)
        {
            FJ cell = null;
            for (cell = this.Q.f; cell != null && !Fcr.T<object, object>(cell.M, first, 590, 574); cell = this.Q.c(cell))
                ;
            if (cell == null)
            {
                FeM.X<System.IO.TextWriter, string>(FWW.x(818, 865), "Face: unreplace Edge: first edge not found !", 'ʧ', 761);
                return;
            }
            // The list wraps here, so for [y, a, x], w(x, y, e) finds y at the head, removes it,
            // and leaves [a, e].
            FJ next = this.Q.c(cell);
            if (next == null)
            {
                next = this.Q.f;
            }
            if (this.Q.m(next) != second)
            {
                FeM.X<System.IO.TextWriter, string>(FWW.x(472, 395), "Face: unreplace Edge: second edge not found !", '˚', 644);
                return;
            }
            this.Q.u(next);
            // The first edge's cell is reused for replacement instead of inserting a new cell, so
            // the merged edge keeps the position first had.
            this.Q.D(cell, (object)replacement);
        }
        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            iJ.N<string, System.Text.StringBuilder>(sb, "Edges: ", 147, 242);
            for (uF edges = this.l(); edges.l; edges.D())
            {
                iJ.N<string, System.Text.StringBuilder>(sb, FYl.M<object>(edges.W, 406, 493), 644, 741).Append(" ");
            }
            return sb.ToString();
        }
    }
}
