/*
 * Graph edge from source Y to target h. It carries a sign F that starts at 1 and is flipped by l,
 * an optional list W of original Nz edges, and a mark set by DS. An edge built without an original
 * has W null, which pz reports; Wg requires originals and no mark. S and @do(NLC) replace the
 * source with its pF whenever the source reports pu, so edges attached to a removed NLe resolve to
 * its owning NLf.
 */
using System;

namespace K
{
    internal partial class NLY
    {
        private NLC Y;
        private NLC h;
        private bool t;
        private int F;

        internal NLY(NLC source, NLC target, Nz original)
        {
            F = 1;
            W = null;
            W = new NL();
            W.Add(original);
            Y = source;
            h = target;
        }

        internal NLY(NLC source, NLC target)
        {
            F = 1;
            W = null;
            Y = source;
            h = target;
        }

        public override String ToString()
        {
            String str = Y.pm() + "->" + h.pm();
            if (F < 0) str = "-" + str;
            if (pz())
            {
                str = str + "*";
            }
            if (!DV())
            {
                str = str + " (ne)";
            }
            return str;
        }

        internal virtual NL D()
        {
            return W;
        }

        internal virtual bool pz()
        {
            return W == null;
        }

        internal virtual bool Wg()
        {
            return (W != null) && (!t);
        }

        /// <summary>
        /// Returns the endpoint other than node, after the source substitution; throws if node is
        /// neither end.
        /// </summary>
        internal virtual NLC @do(NLC node) 
        {
            if (Y.pu()) 
            {
                Y = Y.pF();
            }
            if (Y == node) 
            {
                return h;
            }
            if (h == node) 
            {
                return Y;
            }
            throw new Exception("The edge " + this + " is not connected to the node " + node + "!");
        }

        internal virtual void P(NLC source)
        {
            Y = source;
        }

        internal virtual NLC S()
        {
            if (Y.pu()) 
            {
                Y = Y.pF();
            }
            return Y;
        }

        internal virtual NLC w()
        {
            return h;
        }

        internal virtual void l() 
        {
            F *= -1;
        }

        internal virtual int G()
        {
            return F;
        }

        /// <summary>
        /// W must exist, which holds only for edges built with an original; otherwise Add is called
        /// on null.
        /// </summary>
        internal virtual void @do(Nz original) 
        {
            W.Add(original);
        }

        /// <summary>
        /// Count of originals; 0 for an edge without them.
        /// </summary>
        internal virtual int DT() 
        {
            if (W == null) 
            {
                return 0;
            }
            return W.A;
        }

        internal virtual Nz DD()
        {
            return (Nz)W.T;
        }

        internal virtual void DS()
        {
            t = true;
        }

        internal virtual bool DV()
        {
            return t;
        }

        /// <summary>
        /// Weight that NLf.sz adds up when merging two edges; 1 here, while NLo returns its own
        /// stored value.
        /// </summary>
        internal virtual int WN()
        {
            return 1;
        }
    }
}
