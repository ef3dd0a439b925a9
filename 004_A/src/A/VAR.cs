/*
 * Keeps a graph node's edge cells in two doubly linked lists whose links live in the cells
 * themselves: incoming (head L, tail W, count I, linked forward through a cell's L field and back
 * through U) and outgoing (head S, tail U, count M, linked forward through R and back through S).
 * The internal add, insert, remove and clear methods relink these lists and keep the counts in
 * step. Sorting copies one list into an array, sorts it with MWR.T and relinks it in the new
 * order. Lookups between two nodes scan whichever candidate list is shorter. Cursors (PXR, IRR)
 * and enumerables read the live links as they step, so changing a list while one is walking it
 * changes what it returns.
 */
using System.Collections;
using System.Collections.Generic;
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

namespace A
{
    /// <summary>
    /// Represents a node of a graph. A node keeps two double-linked lists of the
    /// cells of the edges that are connected to it.
    /// </summary>
    public class VAR : VXR
    {
        /// <summary>
        /// Owning graph; set by J(graph, index) and WR, returned by D and tested for null by
        /// ToString.
        /// </summary>
        internal Graph R;
        internal OXR L;
        /// <summary>
        /// Head of the outgoing list, null when M is 0.
        /// </summary>
        internal OXR S;
        /// <summary>
        /// Tail of the outgoing list; every outgoing add, insert and remove keeps it in step with
        /// S, so both are null together.
        /// </summary>
        internal OXR U;
        /// <summary>
        /// Tail of the incoming list, kept in step with L the same way.
        /// </summary>
        internal OXR W;
        /// <summary>
        /// Outgoing cell count: raised by AA, LA and SA, lowered by IA, zeroed by RR.
        /// </summary>
        internal int M;
        /// <summary>
        /// Incoming cell count: raised by UA, WA and MA, lowered by VA, zeroed by RR.
        /// </summary>
        internal int I;
        /// <summary>
        /// Value read by Z, which first calls the graph's IL whenever the graph's U flag is set.
        /// </summary>
        internal int V;

        /// <summary>
        /// Hands the new node to graph.JL; this constructor assigns no field itself.
        /// </summary>
        protected internal VAR(Graph graph)
        {
            graph.JL(this);
        }

        /// <summary>
        /// Sets the base index through J(index) and then the owning graph, both via J(graph,
        /// index).
        /// </summary>
        internal VAR(Graph graph, int index)
        {
            J(graph, index);
        }

        /// <summary>
        /// Delegates entirely to graph.KR(); nothing of this node is used.
        /// </summary>
        public virtual VAR F(Graph graph)
        {
            return graph.KR();
        }

        /// <summary>
        /// Total cell count of both lists, e.g. M = 2 and I = 3 give 5.
        /// </summary>
        public virtual int VR
        {
            get
            {
                return M + I;
            }
        }

        /// <returns> the number of incoming edges connected to this node.</returns>
        public virtual int JR
        {
            get
            {
                return I;
            }
        }

        /// <summary>
        /// Number of cells in the outgoing list.
        /// </summary>
        public virtual int TR
        {
            get
            {
                return M;
            }
        }

        /// <summary>
        /// Needs R set: with no graph, reading R.U throws NullReferenceException.
        /// </summary>
        public virtual int Z
        {
            get
            {
                if (R.U) R.IL();
                return V;
            }
        }

        /// <summary> <code>null</code> if this node has no graph.</summary>
        /// <returns> This Node's associated graph
        /// </returns>
        public virtual Graph D
        {
            get
            {
                return R;
            }
        }

        /// <summary>
        /// First outgoing cell, or null when that list is empty.
        /// </summary>
        public virtual OXR OR
        {
            get
            {
                return S;
            }
        }
        /// <summary>
        /// First incoming cell, or null when that list is empty.
        /// </summary>
        public virtual OXR KR
        {
            get
            {
                return L;
            }
        }
        /// <summary>
        /// Last outgoing cell, or null when that list is empty.
        /// </summary>
        public virtual OXR GR
        {
            get
            {
                return U;
            }
        }
        /// <summary>
        /// Last incoming cell, or null when that list is empty.
        /// </summary>
        public virtual OXR FR
        {
            get
            {
                return W;
            }
        }

        /// <summary>
        /// Cursor over every cell, outgoing list first and then incoming list; see DRR for the
        /// crossing rules.
        /// </summary>
        public virtual PXR DR()
        {
            return new VAR.DRR(this);
        }

        /// <summary>
        /// Cursor over the incoming list from its head.
        /// </summary>
        public virtual PXR ZR()
        {
            return new VAR.QRR(this);
        }

        /// <summary>
        /// Starts at start without checking it belongs to this node; stepping just follows that
        /// cell's incoming links.
        /// </summary>
        public virtual PXR ZR(OXR start)
        {
            return new VAR.QRR(this, start);
        }

        /// <summary>
        /// Cursor over the outgoing list from its head.
        /// </summary>
        public virtual PXR QR()
        {
            return new VAR.ZRR(this);
        }

        /// <summary>
        /// Starts at start without checking it belongs to this node; stepping follows that cell's
        /// outgoing links.
        /// </summary>
        public virtual PXR QR(OXR start)
        {
            return new VAR.ZRR(this, start);
        }

        /// <summary>
        /// Node cursor over both lists that yields H of each cell with this node instead of the
        /// cell.
        /// </summary>
        public virtual IRR YR()
        {
            return new VAR.YRR(this);
        }

        /// <summary>
        /// Node cursor over the incoming list that yields each cell's W.
        /// </summary>
        public virtual IRR PR()
        {
            return new VAR.PRR(this);
        }

        /// <summary>
        /// Node cursor over the outgoing list that yields each cell's M.
        /// </summary>
        public virtual IRR BR()
        {
            return new VAR.BRR(this);
        }

        /// <summary>
        /// Returns the first cell of this node's outgoing list whose M is other, or otherwise hands
        /// off to other.HR(this), which scans other's incoming list for a W equal to this node. The
        /// shorter list is chosen: with M = 10 and other.I = 2 the call goes to other.HR(this),
        /// where this.M = 10 &gt;= 2 makes it scan other's two cells directly, so the handoff never
        /// bounces back. Null when nothing matches.
        /// </summary>
        public virtual OXR ER(VAR other)
        {
            if (other.I >= M)
            {
                for (OXR cell = S; cell != null; cell = cell.R)
                {
                    if (cell.M == other)
                    {
                        return cell;
                    }
                }
            }
            else
            {
                return other.HR(this);
            }
            return null;
        }

        /// <summary>
        /// Mirror of ER: scans this node's incoming list for a cell whose W is other when other.M
        /// &gt;= I, otherwise asks other.ER(this), whose own test then holds and scans other's
        /// outgoing list.
        /// </summary>
        public virtual OXR HR(VAR other)
        {
            if (other.M >= I)
            {
                for (OXR cell = L; cell != null; cell = cell.L)
                {
                    if (cell.W == other)
                    {
                        return cell;
                    }
                }
            }
            else
            {
                return other.ER(this);
            }
            return null;
        }

        /// <summary>
        /// Tries the outgoing-side lookup first and the incoming-side lookup only if that returns
        /// null, so when both would match the ER result wins.
        /// </summary>
        public virtual OXR NR(VAR other)
        {
            OXR r = ER(other);
            return r ?? HR(other);
        }

        public virtual void XA(System.Collections.IComparer comparer)
        {
            if (I > 1)
            {
                if (I > 2 || comparer == null)
                {
                    XA(comparer, new OXR[I]);
                }
                else
                {
                    XA(comparer, null);
                }
            }
        }

        /// <summary>
        /// Same as XA for the outgoing list, with the buffer sized M.
        /// </summary>
        public virtual void RA(System.Collections.IComparer comparer)
        {
            if (M > 1)
            {
                if (M > 2 || comparer == null)
                {
                    RA(comparer, new OXR[M]);
                }
                else
                {
                    RA(comparer, null);
                }
            }
        }

        /// <summary>
        /// Reading Z here may trigger R.IL() as a side effect.
        /// </summary>
        public override string ToString()
        {
            return R != null ? "node index:" + Z : "node without a graph";
        }

        /// <summary>
        /// Base index first, then the owning graph.
        /// </summary>
        internal virtual void J(Graph graph, int index)
        {
            J(index);
            this.R = graph;
        }

        /// <summary>
        /// Replaces only the graph reference; the index and both lists are left untouched.
        /// </summary>
        internal virtual void WR(Graph graph)
        {
            this.R = graph;
        }

        /// <summary>
        /// Reads the cell's W; no state of this node is used.
        /// </summary>
        internal virtual VAR Q(OXR cell)
        {
            return cell.W;
        }

        /// <summary>
        /// Reads the cell's M; no state of this node is used.
        /// </summary>
        internal virtual VAR P(OXR cell)
        {
            return cell.M;
        }

        /// <summary>
        /// Appends to the outgoing tail. The cell's S and R are overwritten without unlinking, so
        /// it must not currently be in this list, or links and M go wrong.
        /// </summary>
        internal virtual void AA(OXR cell)
        {
            cell.S = U;
            cell.R = null;
            if (U != null)
            {
                U.R = cell;
            }
            else
            {
                // Empty list: the cell is head as well as tail.
                S = cell;
            }
            U = cell;
            M++;
        }

        /// <summary>
        /// Prepends to the outgoing head; same precondition as AA.
        /// </summary>
        internal virtual void LA(OXR cell)
        {
            cell.R = S;
            cell.S = null;
            if (S != null)
            {
                S.S = cell;
            }
            else
            {
                U = cell;
            }
            S = cell;
            M++;
        }

        /// <summary>
        /// Inserts into the outgoing list next to reference: position 0 places the cell after it,
        /// any other value before it. With A,B,C, SA(x,B,0) gives A,B,x,C and SA(x,B,1) gives
        /// A,x,B,C.
        /// </summary>
        internal virtual void SA(OXR cell, OXR reference, int position)
        {
            switch (position)
            {
                case 0:
                    // After the tail, or with no reference, this is a plain append that also
                    // updates U.
                    if (reference == null || reference == U)
                    {
                        AA(cell);
                        return;
                    }
                    // Empty list with a non-null reference: the cell becomes the only element and
                    // reference is ignored.
                    if (U == null)
                    {
                        cell.S = null;
                        cell.R = null;
                        U = S = cell;
                    }
                    else
                    {
                        // Reference is not the tail here, so next is non-null and the cell is
                        // spliced between reference and next.
                        OXR next = reference.R;
                        reference.R = cell;
                        cell.R = next;
                        next.S = cell;
                        cell.S = reference;
                    }
                    M++;
                    break;
                default:
                    // A null reference appends even when "before" was asked for.
                    if (reference == null)
                    {
                        AA(cell);
                        return;
                    }
                    // Before the head is a prepend, which has to update S.
                    if (reference == S)
                    {
                        LA(cell);
                        return;
                    }
                    if (U == null)
                    {
                        cell.S = null;
                        cell.R = null;
                        S = U = cell;
                    }
                    else
                    {
                        // Reference is not the head here, so previous is non-null and the cell is
                        // spliced between previous and reference.
                        OXR previous = reference.S;
                        reference.S = cell;
                        cell.S = previous;
                        previous.R = cell;
                        cell.R = reference;
                    }
                    M++;
                    break;
            }
        }

        /// <summary>
        /// Appends to the incoming tail; the cell's U and L are overwritten, so it must not
        /// currently be in this list.
        /// </summary>
        internal virtual void UA(OXR cell)
        {
            cell.U = W;
            cell.L = null;
            if (W != null)
            {
                W.L = cell;
            }
            else
            {
                L = cell;
            }
            W = cell;
            I++;
        }

        /// <summary>
        /// Prepends to the incoming head; same precondition as UA.
        /// </summary>
        internal virtual void WA(OXR cell)
        {
            cell.L = L;
            cell.U = null;
            if (L != null)
            {
                L.U = cell;
            }
            else
            {
                W = cell;
            }
            L = cell;
            I++;
        }

        /// <summary>
        /// Incoming counterpart of SA with identical rules: 0 means after reference, other values
        /// before, null reference appends, an empty list takes the cell alone.
        /// </summary>
        internal virtual void MA(OXR cell, OXR reference, int position)
        {
            switch (position)
            {
                case 0:
                    if (reference == null || reference == W)
                    {
                        UA(cell);
                        return;
                    }
                    if (W == null)
                    {
                        cell.U = null;
                        cell.L = null;
                        W = L = cell;
                    }
                    else
                    {
                        OXR next = reference.L;
                        reference.L = cell;
                        cell.L = next;
                        next.U = cell;
                        cell.U = reference;
                    }
                    I++;
                    break;
                default:
                    if (reference == null)
                    {
                        UA(cell);
                        return;
                    }
                    if (reference == L)
                    {
                        WA(cell);
                        return;
                    }
                    if (W == null)
                    {
                        cell.U = null;
                        cell.L = null;
                        L = W = cell;
                    }
                    else
                    {
                        OXR previous = reference.U;
                        reference.U = cell;
                        cell.U = previous;
                        previous.L = cell;
                        cell.L = reference;
                    }
                    I++;
                    break;
            }
        }

        /// <summary>
        /// Unlinks the cell from the outgoing list by patching head, tail or neighbours; removing B
        /// from A,B,C sets A.R = C and C.S = A. The cell's own links are left as they were, and it
        /// must be in this list for M to stay right.
        /// </summary>
        internal virtual void IA(OXR cell)
        {
            if (cell == S)
            {
                S = cell.R;
            }
            else
            {
                cell.S.R = cell.R;
            }
            if (cell == U)
            {
                U = cell.S;
            }
            else
            {
                cell.R.S = cell.S;
            }
            M--;
        }

        /// <summary>
        /// Incoming counterpart of IA; the cell's own U and L are left untouched.
        /// </summary>
        internal virtual void VA(OXR cell)
        {
            if (cell == L)
            {
                L = cell.L;
            }
            else
            {
                cell.U.L = cell.L;
            }
            if (cell == W)
            {
                W = cell.U;
            }
            else
            {
                cell.L.U = cell.U;
            }
            I--;
        }

        /// <summary>
        /// Empties both lists and zeroes both counts at once; the cells themselves keep their old
        /// links.
        /// </summary>
        internal virtual void RR()
        {
            U = null;
            S = L = W = null;
            M = I = 0;
        }

        /// <summary>
        /// cells must hold at least M entries whenever the array path runs (M &gt; 2, or a null
        /// comparer).
        /// </summary>
        internal virtual void RA(IComparer comparer, OXR[] cells)
        {
            if (M < 2)
            {
                return;
            }
            // Two cells with a comparer: relink in place. For A,B with Compare(A,B) > 0: U = A, S
            // = A.R = B, A.S = B, B.R = A, then A.R and B.S become null, giving B,A.
            if (M == 2 && comparer != null)
            {
                if (comparer.Compare(S, U) > 0)
                {
                    U = S;
                    S = U.R;
                    U.S = S;
                    S.R = U;
                    U.R = S.S = null;
                }
                return;
            }
            // Copies the list into cells in link order; after this loop cell is null.
            int count = M;
            int index = 0;
            OXR cell;
            for (cell = S; cell != null; cell = cell.R)
            {
                cells[index++] = cell;
            }
            MWR.T(cells, 0, count, comparer); // sort 'edge' array
            // Relinks from array order: the first entry becomes the head with no previous link and
            // each following entry is chained after the one before.
            OXR previous = S = cells[0];
            previous.S = null;
            for (index = 1; index < count; index++)
            {
                cell = cells[index];
                cell.S = previous;
                previous.R = cell;
                previous = cell;
            }
            // count is at least 2 here, so the loop above ran and cell holds the last array entry,
            // which becomes the tail.
            U = cell;
            cell.R = null;
        }

        internal virtual void XA(IComparer comparer, OXR[] cells)
        {
            if (I < 2)
            {
                return;
            }
            if (I == 2 && comparer != null)
            {
                if (comparer.Compare(L, W) > 0)
                {
                    W = L;
                    L = W.L;
                    W.U = L;
                    L.L = W;
                    W.L = L.U = null;
                }
                return;
            }
            // Copies in link order; cell ends null until the relink loop assigns the last entry.
            int count = I;
            int index = 0;
            OXR cell;
            for (cell = L; cell != null; cell = cell.L)
            {
                cells[index++] = cell;
            }
            MWR.T(cells, 0, count, comparer); // sort 'edge' array
            OXR previous = L = cells[0];
            previous.U = null;
            for (index = 1; index < count; index++)
            {
                cell = cells[index];
                cell.U = previous;
                previous.L = cell;
                previous = cell;
            }
            W = cell;
            cell.L = null;
        }

        /// <summary>
        /// Outgoing cells from the head, through WAR.UAR.
        /// </summary>
        public virtual System.Collections.Generic.IEnumerable<OXR> JA => new VAR.WAR(this);

        /// <summary>
        /// Incoming cells from the head, through IAR.MAR.
        /// </summary>
        public virtual System.Collections.Generic.IEnumerable<OXR> TA => new VAR.IAR(this);

        /// <summary>
        /// All cells, incoming list first and then outgoing, through SAR.LAR.
        /// </summary>
        public virtual System.Collections.Generic.IEnumerable<OXR> OA => new VAR.SAR(this);

        /// <summary>
        /// M of each outgoing cell.
        /// </summary>
        public virtual System.Collections.Generic.IEnumerable<VAR> KA => new VAR.AAR(this);

        /// <summary>
        /// W of each incoming cell.
        /// </summary>
        public virtual System.Collections.Generic.IEnumerable<VAR> CA => new VAR.HRR(this);

        /// <summary>
        /// H of each cell with this node, in SAR.LAR order.
        /// </summary>
        public virtual System.Collections.Generic.IEnumerable<VAR> GA => new VAR.XAR(this);

        /// <summary>
        /// Two-list cursor: L is the current cell and R is true while it is on the incoming list,
        /// which picks which links P and H follow.
        /// </summary>
        internal class DRR : PXR
        {
            internal bool R = false;
            internal OXR L = null;
            private readonly VAR node;
            internal DRR(VAR node)
            {
                this.node = node;
                XR();
            }
            /// <summary>
            /// Steps forward; past the outgoing tail it jumps to the incoming head. With outgoing A
            /// and incoming X: start at A, P gives X with R true, another P gives null.
            /// </summary>
            public virtual void P()
            {
                if (R)
                {
                    L = L.L;
                }
                else
                {
                    L = L.R;
                    if (L == null)
                    {
                        L = node.L;
                        R = true;
                    }
                }
            }
            /// <summary>
            /// Steps backward; before the incoming head it jumps to the outgoing tail, and before
            /// the outgoing head L becomes null.
            /// </summary>
            public virtual void H()
            {
                if (R)
                {
                    L = L.U;
                    if (L == null)
                    {
                        L = node.U;
                        R = false;
                    }
                }
                else
                {
                    L = L.S;
                }
            }
            /// <summary>
            /// Goes to the first cell overall; with both lists empty L is null and R is true.
            /// </summary>
            public virtual void XR()
            {
                if ((L = node.S) == null)
                {
                    L = node.L;
                    R = true;
                }
                else
                {
                    R = false;
                }
            }
            /// <summary>
            /// Goes to the last cell overall: the incoming tail if any, else the outgoing tail.
            /// </summary>
            public virtual void RR()
            {
                if ((L = node.W) == null)
                {
                    L = node.U;
                    R = false;
                }
                else
                {
                    R = true;
                }
            }

            public virtual bool Q => !(L == null);

            /// <summary>
            /// Forward with wraparound: stepping past the last cell restarts at the first. With
            /// both lists empty L stays null.
            /// </summary>
            public virtual void WR()
            {
                P();
                if (!Q)
                {
                    XR();
                }
            }
            /// <summary>
            /// Backward with wraparound to the last cell.
            /// </summary>
            public virtual void MR()
            {
                H();
                if (!Q)
                {
                    RR();
                }
            }

            public virtual object AR => L;

            public virtual OXR UR => L;

            /// <summary>
            /// Counts both lists, whatever the current position.
            /// </summary>
            public virtual int LR => node.VR;
        }

        /// <summary>
        /// Outgoing-list cursor: P follows R, H follows S, and WR/MR wrap to head or tail.
        /// </summary>
        internal class ZRR : PXR
        {
            internal OXR R;
            private readonly VAR node;
            internal ZRR(VAR node)
            {
                this.node = node;
                this.R = node.S;
            }
            /// <summary>
            /// start is taken as is; null gives a cursor that reports Q false at once.
            /// </summary>
            internal ZRR(VAR node, OXR start) {
                this.node = node;
                this.R = start;
            }
            public virtual bool Q => !(R == null);

            public virtual void P() {
                R = R.R;
            }
            public virtual void H() {
                R = R.S;
            }
            public virtual void WR() {
                P();
                if (R == null)
                {
                    XR();
                }
            }
            public virtual void MR() {
                H();
                if (R == null)
                {
                    RR();
                }
            }
            public virtual void XR() {
                R = node.S;
            }
            public virtual void RR() {
                R = node.U;
            }
            /// <summary>
            /// Reports the whole outgoing count, also when started mid-list.
            /// </summary>
            public virtual int LR => node.M;

            public virtual object AR => R;

            public virtual OXR UR => R;
        }

        /// <summary>
        /// Incoming-list cursor: P follows L, H follows U, and WR/MR wrap to head or tail.
        /// </summary>
        internal class QRR : PXR
        {
            internal OXR R;
            private readonly VAR node;
            internal QRR(VAR node)
            {
                this.node = node;
                this.R = node.L;
            }
            internal QRR(VAR node, OXR start) {
                this.node = node;
                this.R = start;
            }
            public virtual bool Q => !(R == null);

            public virtual void P() {
                R = R.L;
            }
            public virtual void H() {
                R = R.U;
            }
            public virtual void WR() {
                P();
                if (R == null)
                {
                    XR();
                }
            }
            public virtual void MR() {
                H();
                if (R == null)
                {
                    RR();
                }
            }
            public virtual void XR() {
                R = node.L;
            }
            public virtual void RR() {
                R = node.W;
            }

            /// <summary>
            /// Reports the whole incoming count, also when started mid-list.
            /// </summary>
            public virtual int LR => node.I;

            public virtual object AR => R;

            public virtual OXR UR => R;
        }

        /// <summary>
        /// Two-list cursor whose AR and IR give H of the current cell with this node; UR still
        /// gives the cell.
        /// </summary>
        internal class YRR : VAR.DRR, IRR
        {
            private readonly VAR node;
            internal YRR(VAR node)
                : base(node)
            {
                this.node = node;
            }
            public override object AR => L.H(node);

            public virtual VAR IR => L.H(node);
        }

        /// <summary>
        /// Incoming cursor whose AR and IR give the current cell's W.
        /// </summary>
        internal class PRR : VAR.QRR, IRR
        {
            private readonly VAR node;
            internal PRR(VAR node)
                : base(node)
            {
                this.node = node;
            }
            public override object AR => base.R.W;
            public virtual VAR IR => base.R.W;
        }

        /// <summary>
        /// Outgoing cursor whose AR and IR give the current cell's M.
        /// </summary>
        internal class BRR : VAR.ZRR, IRR
        {
            private readonly VAR node;
            internal BRR(VAR node)
                : base(node)
            {
                this.node = node;
            }
            public override object AR => base.R.M;
            public virtual VAR IR => base.R.M;
        }

        /// <summary>
        /// Enumerates W of each incoming cell by wrapping a fresh IAR.MAR per GetEnumerator call.
        /// </summary>
        internal sealed class HRR : System.Collections.Generic.IEnumerable<VAR>
        {
            private readonly VAR node;
            public HRR(VAR node) => this.node = node;

            public System.Collections.Generic.IEnumerator<VAR> GetEnumerator() => new VAR.HRR.ERR(new VAR.IAR.MAR(node));

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => new VAR.HRR.ERR(new VAR.IAR.MAR(node));

            internal sealed class ERR : System.Collections.Generic.IEnumerator<VAR>
            {
                private readonly VAR.IAR.MAR inner;
                public ERR(VAR.IAR.MAR inner) => this.inner = inner;

                public void Dispose() => inner.Dispose();

                public bool MoveNext() => inner.MoveNext();

                public void Reset() => inner.Reset();

                public VAR Current => inner.Current.W;

                object System.Collections.IEnumerator.Current => inner.Current.W;
            }
        }

        /// <summary>
        /// Enumerates H of each cell with this node, incoming list first and then outgoing, by
        /// wrapping SAR.LAR.
        /// </summary>
        internal sealed class XAR : System.Collections.Generic.IEnumerable<VAR>
        {
            private readonly VAR node;
            public XAR(VAR node) => this.node = node;

            public System.Collections.Generic.IEnumerator<VAR> GetEnumerator() => new VAR.XAR.NRR(new VAR.SAR.LAR(node), node);

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => new VAR.XAR.NRR(new VAR.SAR.LAR(node), node);

            internal sealed class NRR : System.Collections.Generic.IEnumerator<VAR>
            {
                private readonly VAR.SAR.LAR inner;
                private readonly VAR node;
                public NRR(VAR.SAR.LAR inner, VAR node)
                {
                    this.inner = inner;
                    this.node = node;
                }
                public void Dispose() => inner.Dispose();

                public bool MoveNext() => inner.MoveNext();

                public void Reset() => inner.Reset();

                public VAR Current => inner.Current.H(node);

                object System.Collections.IEnumerator.Current => inner.Current.H(node);
            }
        }

        /// <summary>
        /// Enumerates M of each outgoing cell by wrapping WAR.UAR.
        /// </summary>
        internal sealed class AAR : System.Collections.Generic.IEnumerable<VAR>
        {
            private readonly VAR node;
            public AAR(VAR node) => this.node = node;

            public System.Collections.Generic.IEnumerator<VAR> GetEnumerator() => new VAR.AAR.RAR(new VAR.WAR.UAR(node));

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => new VAR.AAR.RAR(new VAR.WAR.UAR(node));

            internal sealed class RAR : System.Collections.Generic.IEnumerator<VAR>
            {
                private readonly VAR.WAR.UAR inner;
                public RAR(VAR.WAR.UAR inner) => this.inner = inner;

                public void Dispose() => inner.Dispose();

                public bool MoveNext() => inner.MoveNext();

                public void Reset() => inner.Reset();

                public VAR Current => inner.Current.M;

                object System.Collections.IEnumerator.Current => inner.Current.M;
            }
        }

        /// <summary>
        /// Enumerates all cells of both lists, incoming first, unlike DRR which starts with
        /// outgoing.
        /// </summary>
        internal sealed class SAR : System.Collections.Generic.IEnumerable<OXR>
        {
            private readonly VAR node;
            public SAR(VAR node) => this.node = node;

            public System.Collections.Generic.IEnumerator<OXR> GetEnumerator() => new VAR.SAR.LAR(node);

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => new VAR.SAR.LAR(node);

            internal sealed class LAR : System.Collections.Generic.IEnumerator<OXR>
            {
                private readonly VAR node;
                private System.Collections.Generic.IEnumerator<OXR> inner = null;
                private bool first = true;
                public LAR(VAR node) => this.node = node;

                public void Dispose()
                {
                    if (inner != null)
                    {
                        inner.Dispose();
                        inner = null;
                    }
                }

                /// <summary>
                /// Walks the incoming list, then switches once to the outgoing list; first is true
                /// only during the incoming phase. With incoming X and outgoing A,B it yields X, A,
                /// B, then false. After Dispose in the second phase it stays finished; after
                /// Dispose in the first phase it restarts from the incoming head.
                /// </summary>
                public bool MoveNext()
                {
                    if (inner == null)
                    {
                        if (!first)
                        {
                            return false;
                        }
                        inner = new VAR.IAR.MAR(node);
                    }
                    if (inner.MoveNext())
                    {
                        return true;
                    }
                    if (!first)
                    {
                        return false;
                    }
                    first = false;
                    inner = new VAR.WAR.UAR(node);
                    return inner.MoveNext();
                }

                /// <summary>
                /// Returns to the start of the incoming phase.
                /// </summary>
                public void Reset()
                {
                    if (inner != null)
                    {
                        inner.Dispose();
                        inner = null;
                    }
                    first = true;
                }

                /// <summary>
                /// Only valid after MoveNext returned true; before that inner is null.
                /// </summary>
                public OXR Current => inner.Current;

                object System.Collections.IEnumerator.Current => inner.Current;
            }
        }

        internal sealed class WAR : System.Collections.Generic.IEnumerable<OXR>
        {
            private readonly VAR node;
            public WAR(VAR node) => this.node = node;

            public System.Collections.Generic.IEnumerator<OXR> GetEnumerator() => new VAR.WAR.UAR(node);

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

            /// <summary>
            /// Outgoing-list enumerator: started tells "before the first cell" apart from "past the
            /// end", both of which have current null.
            /// </summary>
            internal sealed class UAR : System.Collections.Generic.IEnumerator<OXR>
            {
                private readonly VAR node;
                private OXR current;
                private bool started = false;
                public UAR(VAR node) => this.node = node;

                /// <summary>
                /// Leaves started set, so later MoveNext calls return false until Reset.
                /// </summary>
                public void Dispose() => this.current = null;

                public bool MoveNext()
                {
                    if (started)
                    {
                        // The null-conditional keeps MoveNext returning false once the end is
                        // passed.
                        current = current?.AR;
                    }
                    else
                    {
                        started = true;
                        current = node.S;
                    }
                    return current != null;
                }

                public void Reset()
                {
                    this.started = false;
                    this.current = null;
                }

                public OXR Current => this.current;

                object System.Collections.IEnumerator.Current => this.current;
            }
        }

        internal sealed class IAR : System.Collections.Generic.IEnumerable<OXR>
        {
            private readonly VAR node;
            public IAR(VAR node) => this.node = node;

            public System.Collections.Generic.IEnumerator<OXR> GetEnumerator() => new VAR.IAR.MAR(node);

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

            /// <summary>
            /// Incoming-list enumerator: starts at node.L and then follows each cell's LR.
            /// </summary>
            internal sealed class MAR : System.Collections.Generic.IEnumerator<OXR>
            {
                private readonly VAR node;
                private OXR current;
                private bool started = false;
                public MAR(VAR node) => this.node = node;

                /// <summary>
                /// Leaves started set, so later MoveNext calls return false until Reset.
                /// </summary>
                public void Dispose() => this.current = null;

                public bool MoveNext()
                {
                    if (started)
                    {
                        // The null-conditional keeps MoveNext returning false once the end is
                        // passed.
                        current = current?.LR;
                    }
                    else
                    {
                        started = true;
                        current = node.L;
                    }
                    return current != null;
                }

                public void Reset()
                {
                    this.started = false;
                    this.current = null;
                }

                public OXR Current => this.current;

                object System.Collections.IEnumerator.Current => this.current;
            }
        }
    }
}
