/*
 * Orders ABE items for sorting. Each item is ranked first by a band of the value RY.F computes
 * from T.WC of its two ends, then by a precomputed score, then by that value itself. The
 * constructor fills the score table once, for every item S.ZS yields, so Compare only reads it.
 * Each score is the sum of the bands for P.Q(item).L(true) and P.Q(item).L(false).
 */
using System.Collections;
using Y.A.B;
using Y.A.A;
using Y.Util.D;
using Y.Collections;
using Y.LD;
using zaldaNia.jalsaTro.Algorithms;
using Y.Util;

namespace A
{
    internal class FLC : IComparer
    {
        private const int bwe = 100;
        private const int P = 1000;
        private readonly XBE L;
        private readonly FZE T;
        
        public FLC(FZE S, AW P)
        {
            T = S;
            L = TJC.R();
            YBE nr = S.ZS();
            while (nr.O)
            {
                ABE vge = nr.PE;
                int cuc = this.S(P.Q(vge).L(true)) + this.S(P.Q(vge).L(false));
                L.G(vge, cuc);
                nr.G();
            }
        }
        
        /// <summary>
        /// Smaller values get higher bands: below 100 gives 3, below 1000 gives 2, and anything
        /// else gives 1. For example, 250 yields 2.
        /// </summary>
        private int S(double S)
        {
            if (S < bwe)
            {
                return 3;
            }
            if (S < P)
            {
                return 2;
            }
            return 1;
        }
        
        /// <summary>
        /// Null input, G set, or any element whose J equals MME.I gives 0. Otherwise the score is 3
        /// when every element has H set, else 1.
        /// </summary>
        private int S(DBE S)
        {
            if (S == null)
            {
                return 0;
            }
            if (!S.G)
            {
                bool vk = false;
                HG nt = S.HE();
                while (nt.I)
                {
                    EHE og = (EHE) nt.Z();
                    if (og.J == MME.I)
                    {
                        return 0;
                    }
                    else
                    {
                        if (!og.H)
                        {
                            vk = true;
                        }
                    }
                }
                if (!vk)
                {
                    return 3;
                }
                return 1;
            }
            return 0;
        }
        
        /// <summary>
        /// The higher band sorts first: values 50 and 500 have bands 3 and 2, so o1 comes first and
        /// -1 is returned. Equal bands fall back to the higher score first, then to the smaller
        /// value first.
        /// </summary>
        public virtual int Compare(System.Object o1, System.Object o2)
        {
            ABE vge = (ABE) o1;
            ABE vge2 = (ABE) o2;
            double tmp0 = T.WC(vge.O), tmp1 = T.WC(vge.G);
            double e0 = RY.F(tmp0, tmp1);
            double tmp3 = T.WC(vge2.O), tmp4 = T.WC(vge2.G);
            double w1 = RY.F(tmp3, tmp4);
            int k3 = S(e0);
            int eo = S(w1);
            if ((k3 < eo))
            {
                return 1;
            }
            if ((eo < k3))
            {
                return - 1;
            }
            int n3 = L.J(vge);
            int k4 = L.J(vge2);
            if ((n3 < k4))
            {
                return 1;
            }
            if ((k4 < n3))
            {
                return - 1;
            }
            if (e0 < w1)
            {
                return - 1;
            }
            if (w1 < e0)
            {
                return 1;
            }
            return 0;
        }
    }
}
