/*
 * Computes akt for the UQE held in S in one of two ways, chosen by the inherited enabled flag. V
 * resets S.F to S.V.H.
 */
namespace A
{
    internal class RVS : TVS
    {
        internal UQE S;

        public RVS(int S, UQE P) : base(S)
        {
            T = 1;
            this.S = P;
        }

        public override void F(FZE S)
        {
            IQE v = this.S.V;
            object candidate = this.S.F;
            ABE aBE = S.UC(this.S);
            // Without V there is nothing to compute, and akt keeps its previous value.
            if (v == null)
            {
                return;
            }
            // Disabled case: akt is whatever v.O returns for the UQE, the edge aBE, and aBE's O
            // and G.
            if (!base.S())
            {
                akt = v.O(this.S, S.JC(aBE), S.JC(aBE.O), S.JC(aBE.G));
                return;
            }
            // Enabled case: a null F falls back to v.H. akt then becomes a new one-element MBE
            // holding a JQE built from the TY that v.U returns.
            if (candidate == null)
            {
                candidate = v.H;
            }
            NQE nQE = S.ZC(aBE);
            FQE fQE1 = S.IC(aBE.O);
            FQE fQE2 = S.IC(aBE.G);
            TY tY = v.U(this.S.K.DE, nQE, fQE1, fQE2, candidate);
            AHE z = this.S.Z;
            JQE jQE = new JQE(tY, candidate, this.S, z.RE);
            akt = new MBE();
            akt.M(jQE);
        }

        public override void V()
        {
            this.S.F = this.S.V.H;
        }

        public override string ToString()
        {
            return S.ToString();
        }
    }
}
