/*
 * Abstract graph node whose incident edges sit in an ordered link list q, with the first and last
 * links treated as the node's two sides, 0 and 1. Callers read the end edges through D, S and X,
 * add edges at an end with dk and ds or next to an existing end edge with sz, and detach end edges
 * with n, O and dI. pT reports which side an edge occupies. Subclasses supply the name, index and
 * owning node through pm, pc and pF. When pu returns true, edges sourced at this node look past it
 * to pF.
 */
using System;

namespace K
{
    internal abstract class NLC
    {
        internal NLv q;

        internal abstract String pm();
        internal abstract int pc();
        internal abstract NLf pF();

        internal NLC()
        {
            q = new NLv();
        }

        internal virtual String b()
        {
            return q.ToString();
        }

        internal virtual NLv v()
        {
            return q;
        }

        internal virtual NLY dg(NLY edge) 
        {
            return q.dA(edge);
        }

        internal virtual NLY D()
        {
            return q.Ku();
        }

        internal virtual NLY S()
        {
            return q.Kn();
        }

        internal virtual NLY X(int side)
        {
            if (side == 0) 
            {
                return q.Ku();
            }
            return q.Kn();
        }

        /// <summary>
        /// Returns 0 or 1 only when the list has distinct first and last edges (KG). With an empty
        /// list, or one whose ends hold the same edge, defaultSide comes back unchanged, even if
        /// edge is not adjacent.
        /// </summary>
        internal virtual int pT(NLY edge, int defaultSide)
        {
            if (q.KG()) 
            {
                if (q.Ku() == edge) 
                {
                    return 0;
                }
                if (q.Kn() == edge) 
                {
                    return 1;
                }
                throw new Exception("Edge " + edge + " not adjacent to the node" + this + "!");
            }
            return defaultSide;
        }

        /// <summary>
        /// This is not a plain getter: it detaches an edge. The first end edge that has originals
        /// and is not marked (Wg) is unlinked from the list and returned, checking side 0 before
        /// side 1. Returns null when neither end qualifies.
        /// </summary>
        internal virtual NLY n()
        {
            if (q.Ku().Wg()) 
            {
                return q.v().e().n();
            }
            if (q.Kn().Wg()) 
            {
                return q.Kh().e().n();
            }
            return null;
        }

        internal virtual bool U()
        {
            return q.KG();
        }

        internal virtual NLb ds(NLY edge)
        {
            return q.dW(edge);
        }

        internal virtual NLb dk(NLY edge)
        {
            return q.dB(edge);
        }

        /// <summary>
        /// The edge on the given side must have no originals (pz). It is unlinked here, then from
        /// whichever end of the opposite node's list holds it, so both endpoints drop it. If it
        /// sits at neither end there, only this node's copy is removed.
        /// </summary>
        internal virtual void O(int side)
        {
            NLC opposite;
            NLY shortcut;
            if ((side == 0) && (q.Ku().pz())) 
            {
                opposite = q.Ku().@do(this);
                shortcut = q.v().e().n();
            }
            else if ((side == 1) && (q.Kn().pz())) 
            {
                opposite = q.Kn().@do(this);
                shortcut = q.Kh().e().n();
            }
            else
            {
                throw new Exception("Couldn't find any Shortcut-Edge!");
            }
            if (opposite.D() == shortcut) 
            {
                opposite.v().v().e();
                return;
            }
            if (opposite.S() == shortcut) 
            {
                opposite.v().Kh().e();
            }
        }

        /// <summary>
        /// Inserts edge at the same end as end. When end is first and the list has distinct ends,
        /// edge is prepended. When the first and last edges are the same, side picks prepend (0) or
        /// append (any other value).
        /// </summary>
        internal virtual void sz(NLY edge, NLY end, int side)
        {
            if (q.Ku() == end) 
            {
                if (U()) 
                {
                    dk(edge);
                    return;
                }
                if (side == 0) 
                {
                    dk(edge);
                    return;
                }
                ds(edge);
                return;
            }
            else if (q.Kn() == end) 
            {
                ds(edge);
                return;
            }
            throw new Exception("Edge was not found!");
        }

        /// <summary>
        /// End edges are unlinked directly; any other edge falls back to a linear search through
        /// q.dy.
        /// </summary>
        internal virtual void dI(NLY edge)
        {
            if (q.Ku() == edge) 
            {
                q.v().e();
                return;
            }
            if (q.Kn() == edge) 
            {
                q.Kh().e();
                return;
            }
            q.dy(edge);
        }

        internal virtual bool pu()
        {
            return false;
        }
    }
}
