using System;
using Y.A.B;
using Y.A.A;
using Y.A;
using Y.Collections;
using Y.Geometry;
using Y.LD;
using Y.Util.D;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	internal class KLC
    {
        private const int bvu = 0;
        private const int bvv = 1;
        private const int bvw = 2;
        private const int bvx = 3;
        private readonly PW bvy;
        private readonly GG bvz;
        /// <summary>
        /// Registered group entries, one per group passed to S(SG); the first TLC.P creates the
        /// list.
        /// </summary>
        private MBE F;
        private MBE V;
        private MBE I;
        private double Z;
        private DBE Q;
        private DBE M;
        private double[] D;
        private double[] J;
        private bool[] H;
        private IES[] U;
        
        internal KLC(PW S, double P, GG L)
        {
            bvy = S;
            bvz = L;
            // With a GG the spacing is rounded up to a multiple of L.V, so P=7 with V=5 gives 10
            // and sweep steps stay on the grid.
            this.Z = L == null?P:L.V*Math.Ceiling(P/L.V);
            // Bounds pushed by segments, indexed by side. Unless forced, the low sides 0 and 1
            // only rise from MinValue and the high sides 2 and 3 only fall from MaxValue.
            this.D = new double[]{Double.MinValue, Double.MinValue, Double.MaxValue, Double.MaxValue};
            // Effective side limits, starting at the node's own W, BE, EE and SE; P(int) moves
            // them using the neighbours' D.
            this.J = new double[]{S.W, S.BE, S.EE, S.SE};
            // Per-side dirty flags, set by neighbours in S(int) and consumed by P(int).
            H = new bool[4];
        }
        
        internal MBE T()
        {
            if (V == null)
            {
                V = new MBE();
            }
            return V;
        }
        
        internal MBE L()
        {
            if (I == null)
            {
                I = new MBE();
            }
            return I;
        }
        
        /// <summary>
        /// Opposite side: 0 pairs with 2, and 1 with 3.
        /// </summary>
        private static int R(int S)
        {
            return (S + 2)%4;
        }
        
        /// <summary>
        /// Sides 0 and 1 are low sides, whose bounds combine by max; sides 2 and 3 combine by min.
        /// </summary>
        private static bool T(int S)
        {
            return S <= 1;
        }
        
        /// <summary>
        /// Odd sides 1 and 3 draw on list V; even sides draw on list I.
        /// </summary>
        private static bool L(int S)
        {
            return S == 1 || S == 3;
        }
        
        /// <summary>
        /// Builds the per-side neighbour lists once, from a spatial query around the node enlarged
        /// by Z, and keeps them in U for later calls. A node lying wholly beyond the node's W line
        /// goes to side 0, and likewise for the other sides, so a diagonal neighbour can land in
        /// two lists. The node itself is skipped.
        /// </summary>
        private IES[] S()
        {
            if (U == null)
            {
                U = new IES[4];
                AY zc = new AY(bvy.W - Z, bvy.BE - Z, bvy.CE + 2*Z, bvy.NE + 2*Z);
                HG ytc = bvy.U.U(zc).HE();
                while (ytc.I)
                {
                    PW osc = (PW) ytc.Z();
                    if (bvy == osc)
                    {
                        continue;
                    }
                    if (bvy.W >= osc.EE)
                    {
                        P(osc, 0);
                    }
                    if (bvy.BE >= osc.SE)
                    {
                        P(osc, 1);
                    }
                    if (bvy.EE <= osc.W)
                    {
                        P(osc, 2);
                    }
                    if (bvy.SE <= osc.BE)
                    {
                        P(osc, 3);
                    }
                }
            }
            return U;
        }
        
        private void P(PW S, int P)
        {
            IES bm = U[P];
            if (bm == null)
            {
                U[P] = bm = new IES(3);
            }
            bm.M(S);
        }
        
        /// <summary>
        /// Maps a side to the node's coordinate on it; any value outside 0 to 3 falls to SE.
        /// </summary>
        private double S(PW S, int P)
        {
            switch (P)
            {
                case 0: 
                    return S.W;
                
                case 1: 
                    return S.BE;
                
                case 2: 
                    return S.EE;
                
                case 3: 
                    return S.SE;
            }
            return S.SE;
        }
        public virtual MBE P()
        {
            return this.F;
        }
        
        /// <summary>
        /// Tests each CW against the cached blocked ranges for the orientation of S[0], so S must
        /// not be empty. Bounds are refreshed first, and the cache is rebuilt only if it was
        /// cleared. A true P[au] skips GG snapping for that item.
        /// </summary>
        public virtual bool[] S(CW[] S, bool[] P)
        {
            bool[] vk = new bool[S.Length];
            bool a0 = !S[0].R;
            this.S(a0);
            if (a0 && Q == null)
            {
                this.S(new XG(J[0], J[2]), true);
            }
            else if (!a0 && M == null)
            {
                this.S(new XG(J[1], J[3]), false);
            }
            for (int au = 0; au < S.Length; au++)
            {
                vk[au] = this.S(S[au], a0?Q:M, P == null?false:P[au]);
            }
            return vk;
        }
        
        /// <summary>
        /// Runs the same test with extra segments: every CW in P whose R matches S[0] is inserted
        /// into a new list seeded from V or I. The ranges derived from that list are used only for
        /// this call and are not stored in Q or M.
        /// </summary>
        public virtual bool[] S(CW[] S, DBE P)
        {
            bool a0 = S[0].R;
            MBE pn = a0?this.V:this.I;
            MBE ae = pn != null?new MBE(pn):new MBE();
            HG no = P.HE();
            while (no.I)
            {
                CW aec = (CW) no.Z();
                if (aec.R != a0)
                {
                    continue;
                }
                this.S(new KLC.RLC(aec, bvz), ae);
            }
            this.S(!a0);
            XG ds = a0?new XG(J[1], J[3]):new XG(J[0], J[2]);
            DBE ranges = this.S(ds, ae, !a0);
            bool[] vk = new bool[S.Length];
            for (int au = 0; au < S.Length; au++)
            {
                vk[au] = this.S(S[au], ranges, false);
            }
            return vk;
        }
        
        /// <summary>
        /// Snaps the interval unless L is set, then clips it to this node's J limits for its
        /// orientation. Returns false if the result is empty or lies strictly inside the first
        /// range ending past its start. For example, clipped [3,5] against ranges (0,2) and (1,8)
        /// meets (1,8), which covers it, so the result is false.
        /// </summary>
        private bool S(CW S, DBE P, bool L)
        {
            bool jn = !S.R;
            XG f = bvz != null && !L?bvz.S(S.I, jn):S.I;
            if (f == null)
            {
                return false;
            }
            double ji = Math.Max(f.L, jn?J[0]:J[1]);
            double ce = Math.Min(f.T, jn?J[2]:J[3]);
            if (ji > ce)
            {
                return false;
            }
            HG nt = P.HE();
            while (nt.I)
            {
                XG o1 = (XG) nt.Z();
                if (o1.T > ji)
                {
                    bool cq = o1.L < ji && o1.T > ce;
                    return !cq;
                }
            }
            return true;
        }
        
        private void S(bool S)
        {
            if (S)
            {
                // The single | makes both sides recompute even when the first one changes.
                if (P(0) | P(2))
                {
                    Q = null;
                }
            }
            else
            {
                if (P(1) | P(3))
                {
                    M = null;
                }
            }
        }
        
        /// <summary>
        /// Only a dirty side is recomputed: start from the node's own coordinate, then take the max
        /// (low sides) or min (high sides) with each neighbour's D on that side. The flag is
        /// cleared and true returned only when J actually changes.
        /// </summary>
        private bool P(int S)
        {
            if (H[S])
            {
                double ao = this.S(bvy, S);
                IES bm = this.S()[S];
                if (bm != null)
                {
                    for (int au = 0; au < bm.get_Count(); au++)
                    {
                        KLC vnb = ((PW) bm.NS(au)).M();
                        double rcn = vnb.D[S];
                        if (T(S))
                        {
                            ao = Math.Max(ao, rcn);
                        }
                        else
                        {
                            ao = Math.Min(ao, rcn);
                        }
                    }
                }
                if (J[S] != ao)
                {
                    J[S] = ao;
                    H[S] = false;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Registers group S: its segments enter the lists and bounds, and the handle is also filed
        /// under S.RE.
        /// </summary>
        public virtual void S(SG S)
        {
            KLC.TLC zr = new KLC.TLC(this, S);
            zr.P();
            KLC.S(zr, S.RE);
        }
        
        /// <summary>
        /// Appends the handle to a per-ABE IES kept in the graph's DG.D map, creating it with
        /// capacity 5 on first use.
        /// </summary>
        private static void S(KLC.TLC S, ABE P)
        {
            zaldaNia.jalsaTro.Algorithms.Graph nnb = P.H;
            XBE rbd = (XBE) nnb.RE(DG.D);
            IES zm = (IES) rbd.Q(P);
            if (zm == null)
            {
                zm = new IES(5);
                rbd.H(P, zm);
            }
            zm.M(S);
        }
        
        /// <summary>
        /// Keeps the list ordered by interval end T, then by start L. The walk passes every node
        /// that ends earlier, or ends at the same point and starts no later, so equal intervals go
        /// after existing ones. Running off the end appends through I. Returns the new node.
        /// </summary>
        internal QEE S(KLC.RLC S, MBE P)
        {
            XG zdp = S.L;
            double eo = zdp.L;
            double hq = zdp.T;
            QEE iuoc = P.LE;
            XG muv = null;
            if (iuoc != null)
            {
                muv = ((KLC.RLC) iuoc.K).L;
            }
            while (muv != null && (muv.T < hq || (muv.T == hq && muv.L <= eo)))
            {
                iuoc = iuoc.T();
                muv = null;
                if (iuoc != null)
                {
                    muv = ((KLC.RLC) iuoc.K).L;
                }
            }
            if (iuoc == null)
            {
                return P.I(S);
            }
            return P.J(S, iuoc);
        }
        
        /// <summary>
        /// For low sides returns the smallest start in the side's list; for high sides, the largest
        /// end. An empty or missing list returns the MaxValue or MinValue seed.
        /// </summary>
        internal double K(int S)
        {
            bool im = L(S);
            bool na = T(S);
            double rp = na?Double.MaxValue:Double.MinValue;
            MBE acadp = im?V:I;
            if (acadp != null)
            {
                HG mboc = acadp.HE();
                while (mboc.I)
                {
                    KLC.RLC dr = (KLC.RLC) mboc.Z();
                    rp = na?Math.Min(rp, dr.L.L):Math.Max(rp, dr.L.T);
                }
            }
            return rp;
        }
        
        /// <summary>
        /// Moves D[S] to P. A forced call (L) accepts any change; otherwise the value may only move
        /// outward, up for low sides and down for high ones. If the old or new value passes the
        /// node's own opposite coordinate, neighbours beyond that side are flagged. For example,
        /// side 0 moving to 12 with EE at 10 triggers this.
        /// </summary>
        internal void S(int S, double P, bool L)
        {
            double ao = D[S];
            bool eso = L?P != ao:T(S)?P > ao:P < ao;
            if (eso)
            {
                D[S] = P;
                double jmp = this.S(bvy, R(S));
                int sgn = T(S)?1:-1;
                if (sgn*jmp < sgn*ao || sgn*jmp < sgn*P)
                {
                    this.S(S);
                }
            }
        }
        
        /// <summary>
        /// Flags side S as dirty on each neighbour in the opposite-side list, so their P(S)
        /// re-reads this node's D.
        /// </summary>
        private void S(int S)
        {
            IES bm = this.S()[R(S)];
            if (bm != null)
            {
                for (int au = 0; au < bm.get_Count(); au++)
                {
                    PW vrn = (PW) bm.NS(au);
                    KLC dfo = vrn.M();
                    dfo.H[S] = true;
                }
            }
        }
        
        private void S(XG S, bool P)
        {
            if (P)
            {
                Q = this.S(S, I, P);
            }
            else
            {
                M = this.S(S, V, P);
            }
        }
        
        /// <summary>
        /// Null input or G set yields PAC.cdw. If snapping returns null, the whole span widened by
        /// Z is blocked. Otherwise each segment whose sweep window R-T is under 2*Z blocks [R-Z,
        /// T+Z]; for example, Z=1, T=4 and R=5 block [4,5].
        /// </summary>
        private DBE S(XG S, DBE P, bool L)
        {
            if (P == null)
            {
                return PAC.cdw;
            }
            if (!P.G)
            {
                MBE i0c = new MBE();
                XG ac = bvz != null?bvz.S(S, L):S;
                if (ac == null)
                {
                    i0c.M(new XG(S.L - Z, S.T + Z));
                    return i0c;
                }
                this.S(P, ac, L);
                HG no = P.HE();
                while (no.I)
                {
                    KLC.RLC oeo = (KLC.RLC) no.Z();
                    if (oeo.R - oeo.T < 2*Z)
                    {
                        double fnp = oeo.R - Z, vdp = oeo.T + Z;
                        QEE rmo = null;
                        QEE fd = i0c.LE;
                        while (fd != null)
                        {
                            XG g = ((XG) fd.K);
                            if (g.L >= vdp)
                            {
                                rmo = fd;
                                break;
                            }
                            if (g.T <= fnp)
                            {
                                fd = fd.T();
                                continue;
                            }
                            fnp = Math.Min(fnp, g.L);
                            vdp = Math.Max(vdp, g.T);
                            QEE merged = fd;
                            fd = fd.T();
                            i0c.ME(merged);
                        }
                        XG range = new XG(fnp, vdp);
                        if (rmo == null)
                        {
                            i0c.I(range);
                        }
                        else
                        {
                            i0c.J(range, rmo);
                        }
                    }
                }
                return i0c;
            }
            return PAC.cdw;
        }
        
        /// <summary>
        /// Sweeps over a list that empties as items are taken. Forward, each segment in start order
        /// gets T as the later of its start and the cursor, and the cursor moves Z past it, snapped
        /// up. Backward, R gets the earlier of its end and the cursor, and the cursor moves Z
        /// before it, snapped down. From 0 with Z=2, starts 1 and 1.5 get T of 1 and 3.
        /// </summary>
        private void S(DBE S, XG P, bool L)
        {
            MBE ni = new MBE(S);
            double op = P.L;
            while (!ni.G)
            {
                KLC.RLC oeo = this.P(ni, op);
                double qk = Math.Max(op, oeo.L.L);
                oeo.T = qk;
                op = this.P(qk + Z, L);
            }
            ni = new MBE(S);
            op = P.T;
            while (!ni.G)
            {
                KLC.RLC oeo = this.S(ni, op);
                double qk = Math.Min(op, oeo.L.T);
                oeo.R = qk;
                op = this.S(qk - Z, L);
            }
        }
        
        /// <summary>
        /// Removes and returns the item with the smallest start. The scan stops at the first start
        /// not after P, because any such start yields the cursor anyway.
        /// </summary>
        private KLC.RLC P(MBE S, double P)
        {
            double ao = Double.MaxValue;
            QEE rn = null;
            QEE qf = S.LE;
            while (qf != null)
            {
                KLC.RLC pn = (KLC.RLC) qf.K;
                if (pn.L.L < ao)
                {
                    rn = qf;
                    ao = pn.L.L;
                    if (ao <= P)
                    {
                        break;
                    }
                }
                qf = qf.T();
            }
            return (KLC.RLC) S.ME(rn);
        }
        
        /// <summary>
        /// Mirrors the previous method, scanning from the tail for the largest end.
        /// </summary>
        private KLC.RLC S(MBE S, double P)
        {
            double ao = Double.MinValue;
            QEE rn = null;
            QEE qf = S.TE;
            while (qf != null)
            {
                KLC.RLC pn = (KLC.RLC) qf.K;
                if (pn.L.T > ao)
                {
                    rn = qf;
                    ao = pn.L.T;
                    if (ao >= P)
                    {
                        break;
                    }
                }
                qf = qf.R();
            }
            return (KLC.RLC) S.ME(rn);
        }
        
        /// <summary>
        /// Rounds up onto the grid offset by K or F; for example, 7 with offset 1 and step 5 gives
        /// 11.
        /// </summary>
        private double P(double S, bool P)
        {
            if (bvz != null)
            {
                double vj = P?bvz.K:bvz.F;
                return Math.Ceiling((S - vj)/bvz.V)*bvz.V + vj;
            }
            return S;
        }
        
        /// <summary>
        /// Rounds down the same way, so the same inputs turn 7 into 6.
        /// </summary>
        private double S(double S, bool P)
        {
            if (bvz != null)
            {
                double vj = P?bvz.K:bvz.F;
                return Math.Floor((S - vj)/bvz.V)*bvz.V + vj;
            }
            return S;
        }
        
        /// <summary>
        /// Handle for one registered group. Calls to P and L must pair, because L walks the stored
        /// nodes alongside group.ZE and expects the same items in the same order.
        /// </summary>
        internal class TLC
        {
            private readonly SG group;
            private QEE entry;
            private DBE segments;
            private readonly KLC owner;
            
            internal TLC(KLC S, SG P)
            {
                owner = S;
                group = P;
            }
            
            /// <summary>
            /// Re-registering first undoes the earlier registration. Each segment is added or
            /// shared, then the bounds on its two sides move by its extent plus Z, and the matching
            /// cached ranges are cleared.
            /// </summary>
            internal virtual void P()
            {
                if (entry != null)
                {
                    L();
                }
                if (owner.F == null)
                {
                    owner.F = new MBE();
                }
                MBE a = group.ZE;
                entry = owner.F.I(group);
                segments = new IES(a.Count);
                HG b = a.HE();
                while (b.I)
                {
                    FO c = (FO) b.Z();
                    MBE o = c.SE?owner.L():owner.T();
                    S(c, o);
                    XG h = c.H;
                    if (c.SE)
                    {
                        owner.S(0, h.T + owner.Z, false);
                        owner.S(2, h.L - owner.Z, false);
                        owner.Q = null;
                    }
                    else
                    {
                        owner.S(1, h.T + owner.Z, false);
                        owner.S(3, h.L - owner.Z, false);
                        owner.M = null;
                    }
                }
            }
            
            /// <summary>
            /// A segment with the same non-null TE, matched by reference, reuses the existing node
            /// and bumps its count; others get a new node in sorted place. Either node is recorded
            /// for L.
            /// </summary>
            private void S(FO S, MBE P)
            {
                Object I = S.TE;
                if (I != null)
                {
                    QEE L = P.LE;
                    while (L != null)
                    {
                        KLC.RLC K = (KLC.RLC) L.K;
                        if (K.S == I)
                        {
                            K.P++;
                            segments.M(L);
                            return;
                        }
                        L = L.T();
                    }
                }
                KLC.RLC O = new KLC.RLC(S, owner.bvz);
                QEE N = owner.S(O, P);
                segments.M(N);
            }
            
            public virtual ABE S()
            {
                return group.RE;
            }
            
            public virtual SG T()
            {
                return group;
            }
            
            /// <summary>
            /// Decrements each segment's count; at zero, its node leaves the list and both bounds
            /// are recomputed with force from the remaining items. An emptied list therefore
            /// returns the bounds to the MaxValue or MinValue seeds, offset by Z.
            /// </summary>
            internal virtual void L()
            {
                if (entry != null)
                {
                    owner.F.ME(entry);
                    entry = null;
                    MBE a = group.ZE;
                    HG l = segments.HE();
                    JU d = a.JE();
                    while (d.O)
                    {
                        FO c = (FO) d.SE;
                        QEE ctf = (QEE) l.Z();
                        KLC.RLC p = (KLC.RLC) ctf.K;
                        p.P--;
                        if (p.P == 0)
                        {
                            if (c.SE)
                            {
                                owner.I.ME(ctf);
                                owner.Q = null;
                                owner.S(2, owner.K(0) - owner.Z, true);
                                owner.S(0, owner.K(2) + owner.Z, true);
                            }
                            else
                            {
                                owner.V.ME(ctf);
                                owner.M = null;
                                owner.S(3, owner.K(1) - owner.Z, true);
                                owner.S(1, owner.K(3) + owner.Z, true);
                            }
                        }
                        d.G();
                    }
                    segments = null;
                }
            }
        }
        
        /// <summary>
        /// Interval entry: S is the sharing key, P the reference count, L the interval (snapped
        /// through GG when GG accepts it), and T and R the sweep results.
        /// </summary>
        internal class RLC
        {
            internal UW S;
            internal int P;
            internal readonly XG L;
            internal double T;
            internal double R;
            
            internal RLC(FO S, Y.LD.GG P)
            {
                L = P != null && P.P(S.H, S.SE)?P.S(S.H, S.SE):S.H;
                this.S = (UW) S.TE;
                this.P = 1;
            }
            
            /// <summary>
            /// Built for tested CW items, with orientation !R and no sharing key.
            /// </summary>
            internal RLC(CW S, Y.LD.GG P)
            {
                XG f = S.I;
                L = P != null && P.P(f, !S.R)?P.S(f, !S.R):f;
                this.P = 1;
            }
        }
    }
}
