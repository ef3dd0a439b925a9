/*
 * Per-node record for an AW node. It holds an index N, two values cgq and q that both start at the
 * index, a tree edge cgs, a child list cgr of NLe nodes and further edge collections. Its
 * inherited link list holds incident edges. sz merges a shortcut child into this node, and D
 * absorbs every child recorded with dT(NLe) by splicing their link lists into its own and marking
 * them removed. The boolean tests compare a value with q of the first or last child's target.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace K
{
    internal sealed partial class NLf : NLC
    {
        private AW H;
        private int N;
        private int cgq;
        private int q;
        private NLk cgr;
        private NLY cgs;

        internal NLf(AW node, int index, NLY treeEdge)
        {
            N = -1;
            cgq = int.MaxValue;
            q = int.MaxValue;
            H = null;
            cgr = new NLk();
            Q = new NL();
            P = new NL();
            cgt = null;
            H = node;
            N = index;
            q = index;
            cgq = index;
            cgs = treeEdge;
        }

        public override String ToString()
        {
            if (base.q != null) 
            {
                return NJ.c(pc(), '\u03C9', 1021) + ": " + base.q;
            }
            return Convert.ToString(pc());
        }

        internal override String pm()
        {
            return NJ.c(pc(), '\u0164', 336);
        }

        internal override NLf pF()
        {
            return this;
        }

        internal NLJ dJ(NLe child)
        {
            return cgr.dQ(child);
        }

        internal NLJ dg(NLe child)
        {
            return cgr.dV(child);
        }

        internal NLk v()
        {
            return cgr;
        }

        internal NL w()
        {
            return Q;
        }

        /// <summary>
        /// Joins the shortcut child into this node. The shortcut's end edge on sourceSide and this
        /// node's end edge on targetSide are replaced by one edge from NLL.P between their far
        /// endpoints. That edge's weight is the sum of both WN values, so two plain edges give 2.
        /// Each far side comes from pT, defaulting to the opposite side when that node's list has
        /// no distinct ends.
        /// </summary>
        internal NLY sz(NLe shortcut, int sourceSide, int targetSide)
        {
            NLY firstEdge = shortcut.X(sourceSide);
            if (firstEdge == null) 
            {
                Ngs.I<System.IO.TextWriter, string>(Nxd.n(224, 220), "Error!", 198, 132);
            }
            NLC firstNode = firstEdge.@do(shortcut);
            int firstSide = firstNode.pT(firstEdge, sourceSide ^ 0x1);
            NLY secondEdge = X(targetSide);
            NLC secondNode = secondEdge.@do(this);
            // n() detaches this edge from secondNode now, before secondSide is computed; it is
            // added back below on secondSide.
            NLY adjacentEdge = secondNode.n();
            int secondSide = secondNode.pT(secondEdge, targetSide ^ 0x1);
            NLY mergedEdge = NLL.P(firstNode, secondNode, firstSide, secondSide, firstEdge.WN() + secondEdge.WN());
            if (adjacentEdge != null) 
            {
                if (secondSide == 0) 
                {
                    secondNode.dk(adjacentEdge);
                }
                else if (secondSide == 1) 
                {
                    secondNode.ds(adjacentEdge);
                }
            }
            // Marking the shortcut removed also redirects edges sourced at it to its owner through
            // pF.
            shortcut.D();
            // With matching sides, reversing first makes the shortcut's sourceSide end edge land
            // next to this node's former targetSide end edge after the splice. Example: with
            // sourceSide = targetSide = 0, that edge becomes last after the reversal, and
            // prepending puts it beside the old first edge.
            if (sourceSide == targetSide) 
            {
                shortcut.w();
            }
            // Splicing leaves the shortcut's own list empty.
            if (targetSide == 0) 
            {
                base.q.dB(((NLC)shortcut).v());
            }
            else 
            {
                base.q.dW(((NLC)shortcut).v());
            }
            return mergedEdge;
        }

        internal void dT(NLe child) 
        {
            if (s == null) 
            {
                s = new NL();
            }
            s.Add(child);
        }

        /// <summary>
        /// Appends each recorded child's whole link list to this node's list and marks the child
        /// removed. Nothing happens when no child was recorded.
        /// </summary>
        internal void D()
        {
            if (s != null) 
            {
                for (AP iterator = s.I(); iterator.X; ) 
                {
                    NLe child = (NLe)iterator.x();
                    base.q.dW(((NLC)child).v());
                    child.D();
                }
            }
        }

        internal NL U()
        {
            return s;
        }

        internal override int pc()
        {
            return N;
        }

        internal void pT(int index, NLY treeEdge)
        {
            N = index;
            cgq = index;
            q = index;
            cgs = treeEdge;
        }

        internal AW G()
        {
            return H;
        }

        internal NLY fH()
        {
            return cgs;
        }

        /// <summary>
        /// Index of the far end of the tree edge, or -1 when there is no tree edge.
        /// </summary>
        internal int ff()
        {
            if (cgs == null) 
            {
                return -1;
            }
            return cgs.@do(this).pc();
        }

        /// <summary>
        /// q is then capped at the new cgq.
        /// </summary>
        internal void dI(int value)
        {
            cgq = YN.OTF.h(cgq, value, 346, 351);
            q = Math.Min(cgq, q);
        }

        internal void dk(int value)
        {
            q = YN.OTF.h(q, value, 719, 714);
        }

        internal int fO()
        {
            return q;
        }

        internal void dT(NLY edge) 
        {
            Q.P(edge);
        }

        internal NL fM()
        {
            return P;
        }

        internal void dJ(NLY edge) 
        {
            P.P(edge);
        }

        /// <summary>
        /// Source index of the edge P.T, or int.MaxValue when P.U holds.
        /// </summary>
        internal int fy()
        {
            if (P.U) 
            {
                return int.MaxValue;
            }
            return ((NLY)P.T).S().pc();
        }

        internal NLY fN()
        {
            NLY edge;
            if (P.U) 
            {
                edge = null;
            }
            else 
            {
                edge = (NLY)P.T;
            }
            return edge;
        }

        /// <summary>
        /// Returns false only when cgq is at least value and the first child is missing or its
        /// target's q is not below value. Example: with cgq 7 and value 5, a first child whose
        /// target has q 4 gives true.
        /// </summary>
        internal bool dg(int value) 
        {
            if (cgq >= value) 
            {
                if ((cgr.U() == null) || (!cgr.U().du(value))) 
                {
                    return false;
                }
            }
            return true;
        }

        internal bool dI(NLe child) 
        {
            return cgr.U() == child;
        }

        /// <summary>
        /// Returns false when there are no children, since Z() then yields null.
        /// </summary>
        internal bool ds(int value) 
        {
            return (cgr.Z() != null) && (cgr.Z().P(value));
        }

        internal bool dJ(int value) 
        {
            return (ds(value)) || (fv() == value);
        }

        /// <summary>
        /// True only when value matches neither the last child's target q nor fv(), and dg(value)
        /// is false.
        /// </summary>
        internal bool dT(int value) 
        {
            return (!dJ(value)) && (!dg(value));
        }

        /// <summary>
        /// cgt is created on first use.
        /// </summary>
        internal void dT(Nz edge) 
        {
            if (cgt == null) 
            {
                cgt = new NL();
            }
            cgt.Add(edge);
        }

        internal NL fc()
        {
            return cgt;
        }

        internal void dT(NL list) 
        {
            cgt = list;
        }
    }
}
