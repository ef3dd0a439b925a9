/*
 * Builds an expanded graph B from the graph of the given FWF and records constraints between B's
 * nodes in cgh. Nodes that the model J selects through GM are each replaced by four corner nodes
 * held in a TUV, and other nodes by one node held in a TUb. Edges get port nodes in N and cgl, and
 * X then adds either centered (QQ) or plain chained (Qr) spacing constraints for each side of
 * every expanded node. The model comes from a short code given to the constructor, and the grid
 * distance D scales label offsets. K() and s() fill cgk and N, which the constraint steps read.
 */
using System;

namespace l
{
    internal sealed partial class FWY
    {
        protected zaldaNia.jalsaTro.Algorithms.Graph cgf;
        protected FWF cgg;
        protected Fit J;
        protected zaldaNia.jalsaTro.Algorithms.Graph B;
        protected si x;
        protected FWW cgh;
        protected int D;
        private bool cgj;
        /// <summary>
        /// Maps each node of cgf to its TUr; filled by K().
        /// </summary>
        protected uc cgk;
        /// <summary>
        /// Maps each edge of cgf to its port node in B; filled by s().
        /// </summary>
        protected ug N;
        /// <summary>
        /// Maps each edge to the port node of its counterpart from cgg.oB.
        /// </summary>
        protected ug cgl;
        /// <summary>
        /// Receives an offset in w, written for an edge and for its counterpart alike.
        /// </summary>
        protected ug W;
        protected int cgo;
        protected bool U = true;
        /// <summary>
        /// cgm and cgn start at -1 and are only read through k() and m().
        /// </summary>
        protected int cgm = -1;
        protected int cgn = -1;
        /// <summary>
        /// Rejects a grid distance below 1 and any model code that oq does not know; U copies the
        /// model's a9 flag.
        /// </summary>
        public FWY(FWF c, short d, int e)
        {
            cgf = c.p();
            cgg = c;
            D = e;
            if (D < 1)
            {
                throw new System.ArgumentException("Invalid grid distance !");
            }
            J = oq(d);
            if (J == null)
            {
                throw new System.ArgumentException("Invalid node model !");
            }
            U = J.a9();
        }

        /// <summary>
        /// Codes 0, 1 and 2 build models that take D, so D must be set first, as the constructor
        /// does; codes 3 and 4 take no argument, and any other code yields null.
        /// </summary>
        protected Fit oq(short c)
        {
            short d = c;
            switch (d)
            {
                case 4:
                    return new Fip();
                case 2:
                    return new Fii(D);
                default:
                    break;
                case 0:
                    return new Fin(D);
                case 3:
                    return new Fiv();
                case 1:
                    return new Fix(D);
            }
            return null;
        }

        /// <summary>
        /// Sets both static fields together: true gives G = 1 and v = true, and false resets both.
        /// </summary>
        public static void a(bool c)
        {
            if (c)
            {
                G = 1;
                v = true;
            }
            else
            {
                v = false;
                G = 0;
            }
        }

        public bool i()
        {
            return cgj;
        }

        public void b(bool c)
        {
            cgj = c;
        }

        public FWW g()
        {
            return cgh;
        }

        public Ft h()
        {
            return cgi;
        }

        /// <summary>
        /// Copies every entry of c into d after oF has moved its endpoints onto the nodes built for
        /// them.
        /// </summary>
        private void K(FWF c, FWF d)
        {
            Fp e = c.i();
            while (e.l)
            {
                FWp f = (FWp)e.C;
                d.a(oF(f));
                e.D();
            }
        }

        /// <summary>
        /// The direction o picks which corner of each endpoint's TUr the copy uses: cgt links the
        /// source's MU to the target's ML, E links ML to MU, s links Mn to ML, and any other
        /// direction links ML to Mn. d(), a() and the direction carry over, and for unexpanded
        /// nodes every corner is the same node.
        /// </summary>
        private FWp oF(FWp c)
        {
            uA d = c.e();
            uA e = c.b();
            TUr j = (TUr)cgk.U(d);
            TUr n = (TUr)cgk.U(e);
            FWx o = c.c();
            if (o == FWx.cgt)
            {
                return (new FWp(j.MU(), n.ML(), c.d(), c.a(), o));
            }
            else
            {
                return o == FWx.E ? new FWp(j.ML(), n.MU(), c.d(), c.a(), o) : o == FWx.s ? (new FWp(j.Mn(), n.ML(), c.d(), c.a(), o)) : (new FWp(j.ML(), n.Mn(), c.d(), c.a(), o));
            }
        }

        /// <summary>
        /// Uses the centered spacing of QQ when the model's BY() is true, and the plain chain of Qr
        /// otherwise.
        /// </summary>
        protected void X()
        {
            if (J.BY())
            {
                QQ();
            }
            else
            {
                Qr();
            }
        }

        private void K()
        {
            uY c = cgf.OF();
            while (c.l)
            {
                uA d = c.t;
                if (J.GM(d))
                {
                    TUV e = new TUV();
                    uA f = B.v();
                    cgh.oF(f);
                    e.Q(f);
                    uA j = B.v();
                    cgh.oF(j);
                    e.i(j);
                    uA n = B.v();
                    cgh.oF(n);
                    e.w(n);
                    uA o = B.v();
                    cgh.oF(o);
                    e.J(o);
                    cgk.S(d, e);
                }
                else
                {
                    uA e = B.v();
                    if (cgg.oD(d))
                    {
                        cgh.oj(e);
                    }
                    if (cgg.oo(d))
                    {
                        cgh.oB(e);
                    }
                    if (cgg.oI(d))
                    {
                        cgh.oj(e);
                    }
                    cgk.S(d, new TUb(e));
                }
                c.D();
            }
        }

        /// <summary>
        /// Returns the edge of c where a cyclic walk over its edges starts, or null when c.s is 0.
        /// cgg.R must give 0 to 3, because it indexes d.
        /// </summary>
        protected Fz oq(uA c)
        {
            if (c.s == 0)
            {
                return null;
            }
            short[] r = new short[4];
            short[] d = r;
            int e = 4;
            Fz j = null;
            uF n = c.l();
            while (n.l)
            {
                j = n.W;
                int o = cgg.R(j);
                d[o] = 1;
                if (o < e)
                {
                    e = o;
                }
                n.D();
            }
            bool f = true;
            // With more than one R class, the first loop stops just past the first edge whose
            // class is not the smallest, e. The second loop then finds the next edge of class e.
            // Example: classes 0, 0, 1, 0 give the fourth edge, whose run wraps round to the first
            // two.
            if (d[0] + d[1] + d[2] + d[3] != 1)
            {
                uF p = c.l();
                while (f)
                {
                    j = p.W;
                    if (cgg.R(j) != e)
                    {
                        f = false;
                    }
                    p.xj();
                }
                f = true;
                while (f)
                {
                    j = p.W;
                    if (cgg.R(j) == e)
                    {
                        f = false;
                    }
                    p.xj();
                }
            }
            else
            {
                uF q = c.l();
                while (f)
                {
                    j = q.W;
                    if (cgg.oj(j) == 4)
                    {
                        f = false;
                    }
                    q.xj();
                }
            }
            return j;
        }

        /// <summary>
        /// Returns null when Fcr.T holds for d and e. Otherwise it adds an edge from d to e and one
        /// back, tags them with attributes derived from FWx.J(f) through c() and h(), plus j and n,
        /// links the first to the second with cgh.MU, and returns the second.
        /// </summary>
        private Fz u(uA c, uA d, uA e, int f, double j, int n)
        {
            if (Fcr.T<object, object>(d, e, 579, 563))
            {
                return null;
            }
            FWx o = FWx.J(f).c();
            FWx p = FWx.J(f).h();
            Fz q = B.l(d, e);
            cgh.MU(q, FYl.M<object>(o, 437, 462));
            cgh.MU(q, j);
            cgh.MU(q, n);
            Fz t;
            uF r = e.l();
            // When e already has edges, the return edge is placed relative to the edge reached
            // after one step of e's cursor.
            if (r.l)
            {
                r.D();
                Fz y = r.W;
                t = B.J(e, y, d, null, uJ.f, uJ.A);
            }
            else
            {
                t = B.l(e, d);
            }
            cgh.MU(t, FYl.M<object>(p, 569, 578));
            cgh.MU(t, j);
            cgh.MU(t, n);
            cgh.MU(q, t);
            return t;
        }

        /// <summary>
        /// Assigns a port node in N to each edge of every node, then fills cgl from N across
        /// counterpart edges.
        /// </summary>
        private void s()
        {
            uY c = cgf.OF();
            while (c.l)
            {
                uA d = c.t;
                int[] e = cgg.ok(d);
                Fz f = oq(d);
                int j = 0;
                // Starting at the edge from oq(d), the walk visits e[j] edges for each side j from
                // 0 to 3, stepping with cgg.o().DY. The counts from cgg.ok fix how many edges are
                // visited, and the order fixes which edge counts for which side.
                while (j < 4)
                {
                    int n = 0;
                    while (n < e[j])
                    {
                        uA o = oW(f);
                        N.S(f, o);
                        f = cgg.o().DY(f);
                        n++;
                    }
                    j++;
                }
                c.D();
            }
            // Each pass fills both directions: the edge gets its counterpart's port node, and the
            // counterpart gets the edge's.
            uF p = cgf.Oi();
            while (p.l)
            {
                Fz q = p.W;
                Fz r = cgg.oB(q);
                cgl.S(q, N.U(r));
                cgl.S(r, N.U(q));
                p.D();
            }
        }

        /// <summary>
        /// Edges at an expanded node get a fresh node of B registered with cgh.oS. At other nodes,
        /// every edge shares the node's single node.
        /// </summary>
        private uA oW(Fz c)
        {
            uA d;
            if (J.GM(c.u))
            {
                d = B.v();
                cgh.oS(d);
            }
            else
            {
                TUr e = (TUr)cgk.U(c.u);
                d = e.ML();
            }
            return d;
        }

        /// <summary>
        /// For each expanded node, adds two constraints between its ML and MV corners: one with
        /// J.GI in direction s and one with J.GC in direction cgt. The fourth value is 0 when
        /// J.GB(d) holds and 1 otherwise.
        /// </summary>
        private void E()
        {
            uY c = cgf.OF();
            while (c.l)
            {
                uA d = c.t;
                if (J.GM(d))
                {
                    TUr e = (TUr)cgk.U(d);
                    uA f = e.ML();
                    uA j = e.MV();
                    int q = J.GB(d) ? 0 : 1;
                    int n = q;
                    FWp o = new FWp(f, j, J.GI(d), n, FWx.s);
                    cgh.a(o);
                    FWp p = new FWp(f, j, J.GC(d), n, FWx.cgt);
                    cgh.a(p);
                }
                c.D();
            }
        }

        /// <summary>
        /// For each FWd from cgh.R, walks its edges cyclically from the second, so every edge is
        /// visited once and the first comes last. Edge n gets FWx.J(q - p).N() through cgh.MV,
        /// where q is cgh.R(n) and p comes from the direction of the previous edge f. Example:
        /// edges e0, e1, e2 give the pairs (e0, e1), (e1, e2) and (e2, e0).
        /// </summary>
        private void z()
        {
            FWl c = cgh.R();
            while (c.l)
            {
                FWd d = c.hd();
                uF e = d.l();
                Fz f = e.W;
                e.D();
                Fz j = e.W;
                do
                {
                    Fz n = e.W;
                    FWx o = cgh.K(f).d();
                    int p = o.N();
                    int q = cgh.R(n);
                    cgh.MV(n, FWx.J(q - p).N());
                    f = n;
                    e.xj();
                }
                while (e.W != j);
                c.D();
            }
        }

        /// <summary>
        /// Orders each side's edges as w's first list, then the middle edge, then the second list.
        /// Each neighbouring pair of port nodes in N gets a constraint of 1 and 1.
        /// </summary>
        private void Qr()
        {
            ut.I(this, 1, "Do not center edges !");
            uY c = cgf.OF();
            while (c.l)
            {
                uA d = c.t;
                if (J.GM(d))
                {
                    int[][] e = cgg.oG(d);
                    int f = 0;
                    while (f < 4)
                    {
                        FWx j = FWx.J(f);
                        int[] n = e[f];
                        int o = n[0] + n[1] + n[2];
                        // A side with no counted edges is skipped, since w would return null for
                        // it.
                        if (o == 0)
                        {
                            f++;
                            continue;
                        }

                        uW p = new uW();
                        uW q = new uW();
                        Fz r = w(d, j, p, q, n);
                        uW t = new uW();
                        t.p((Fp)p.Q());
                        t.Add(r);
                        t.p((Fp)q.Q());
                        // The direction character depends only on whether the side's FWx reports
                        // g().
                        char ag = j.g() ? '>' : '_';
                        char y = ag;
                        Fz aa = null;
                        uF ab = t.Q();
                        while (ab.l)
                        {
                            Fz ac = aa;
                            aa = ab.W;
                            if (ac != null)
                            {
                                uA ad = (uA)N.U(ac);
                                uA ae = (uA)N.U(aa);
                                FWp af = new FWp(ad, ae, 1, 1, FWx.Q(y));
                                cgh.a(af);
                            }
                            ab.D();
                        }
                        f++;
                    }
                }
                c.D();
            }
        }

        /// <summary>
        /// Places the port nodes on each side of every expanded node around a middle edge from w.
        /// The first list is placed from one end, the middle edge is put at offsets built from an,
        /// and the second list is placed reversed from the other end.
        /// </summary>
        private void QQ()
        {
            Fs c = cgg.p().xB(Fgq.x);
            Fs d = cgg.p().xB(FiO.t);
            // Offsets from the Fgq data are used only with the Fin model, which is code 0.
            bool e = c != null && J is Fin ? true : false;
            uY f = cgf.OF();
            while (f.l)
            {
                uA j = f.t;
                if (J.GM(j))
                {
                    FWY.TUr n = (FWY.TUr)cgk.U(j);
                    int[][] o = cgg.oG(j);
                    int p = 0;
                    while (p < 4)
                    {
                        FWx q = FWx.J(p);
                        int[] r = o[p];
                        int t = r[0] + r[1] + r[2];
                        if (t == 0)
                        {
                            p++;
                            continue;
                        }

                        uW y = new uW();
                        uW aa = new uW();
                        Fz ab = w(j, q, y, aa, r);
                        aa.b();
                        int ac = 0;
                        int ad = 0;
                        // ac and ad come from GI and Gj for sides with g(), and from GC and GD for
                        // sides with a(). If both hold, the a() values win; if neither holds, both
                        // stay 0.
                        if (q.g())
                        {
                            ad = J.Gj(j);
                            ac = J.GI(j);
                        }
                        if (q.a())
                        {
                            ad = J.GD(j);
                            ac = J.GC(j);
                        }
                        int ae = ui.wf(J.bg());
                        int af = ui.wf(Al.x((double)ad / (double)ae, 457, 416));
                        int ag = ad;
                        int ah = ad;
                        int aj = af;
                        int ak = af;
                        // When the node passes cgg.oD and has a FiO.TEK entry, that entry's two
                        // values for this side are divided by am = D / ae and added to ag and ah.
                        // aj and ak are then recomputed from these; otherwise both stay equal to
                        // af.
                        if (d != null && cgg.oD(j))
                        {
                            FiO.TEK al = (FiO.TEK)d.U(j);
                            if (al != null)
                            {
                                double am = (double)D / (double)ae;
                                if (q.g())
                                {
                                    ag += ui.wf(FWi.j(al.c() / am, 'ϩ', 920));
                                    ah += ui.wf(FWi.j(al.b() / am, 'ǻ', 394));
                                }
                                else
                                {
                                    if (q.a())
                                    {
                                        ag += ui.wf(FWi.j(al.a() / am, '̂', 883));
                                        ah += ui.wf(FWi.j(al.h() / am, 'Ƙ', 489));
                                    }
                                }
                            }
                            aj = ui.wf(Al.x((double)ag / (double)ae, 914, 1019));
                            ak = ui.wf(Al.x((double)ah / (double)ae, 215, 190));
                        }
                        // an is half of what remains of ac after aj and ak, and never below 0. For
                        // example, ac = 10 and aj = ak = 2 give (10 - 4) * 0.5 = 3.0 before
                        // rounding through FWi.j and ui.wf.
                        int an = Math.Max(0, ui.wf(FWi.j((ac - aj - ak) * 0.5, '[', 42)));
                        w(y, n, ac, an, ae, ah + ag, aj, true);
                        if (ab != null)
                        {
                            // Without the Fgq data, the middle edge gets an + aj before it and an
                            // + ak after it.
                            if (!e || c.U(j) == null)
                            {
                                s(ab, n, an + aj, an + ak);
                            }
                            else
                            {
                                JF ao = (JF)c.U(j);
                                JY ap = ao.T;
                                // Otherwise the split depends on the side as seen from ab, flipped
                                // by d() when cgg.P(ab) holds, and on the n and J flags of the
                                // node's JY. Either one offset takes 2 * (an + af) and the other
                                // 0, or both keep an + af, so the sum is the same in every case.
                                // Example: an = 2 and af = 1, with ap.n and a side of E or s, give
                                // 6 and 0.
                                FWx by = cgg.P(ab) ? q.d() : q;
                                bool at = by == FWx.E || by == FWx.s;
                                int au = an + af;
                                int av = an + af;
                                if (ap.n)
                                {
                                    au = at ? 2 * au : 0;
                                    av = at ? 0 : 2 * av;
                                }
                                else if (!ap.J)
                                {
                                    au = at ? 0 : 2 * au;
                                    av = at ? 2 * av : 0;
                                }
                                s(ab, n, au, av);
                            }
                        }
                        // The second list was reversed by aa.b() and is placed with p false, so it
                        // is counted from the far end.
                        w(aa, n, ac, an, ae, ah + ag, aj, false);
                        p++;
                    }
                }
                f.D();
            }
        }

        /// <summary>
        /// Puts the q edges of c into f + 1 groups and, for each edge, adds two constraints through
        /// s and an offset in W. r is 1 for p true and -1 otherwise, which mirrors both the offsets
        /// and the group values.
        /// </summary>
        private void w(uW c, FWY.TUr d, int e, int f, int j, int n, int o, bool p)
        {
            int q = c.l;
            if (q == 0)
            {
                return;
            }

            int r = p ? 1 : -1;
            int[] t = new int[f + 1];
            double y = 1;
            // With no gap, one group holds all q edges and y spreads e * j - n over 2q; e = 0
            // gives a step of 0. Example: q = 3, e = 4, j = 2, n = 2 give y = 1. Group 0 is also
            // the last group, so the offsets run -3, -2, -1, times r.
            if (f <= 0)
            {
                t[0] = q;
                y = e == 0 ? 0 : (e * j - n) / (q * 2.0);
            }
            else
            {
                // Otherwise each inner group gets aa edges and the two outer groups share aa about
                // half each. The ab surplus slots are taken one at a time from the first groups,
                // and the step y is j / aa.
                int aa = ui.wf(Al.x((double)q / (double)f, 354, 267));
                int ab = aa * f - q;
                t[0] = ui.wf(Al.x((double)aa * 0.5, 149, 252));
                t[f] = ui.wf(FWi.j((double)aa * 0.5, 'D', 53));
                int ac = 1;
                while (ac < f)
                {
                    t[ac] = aa;
                    ac++;
                }
                int ad = 0;
                while (ad < ab)
                {
                    t[ad]--;
                    ad++;
                }
                y = (double)j / (double)aa;
            }
            uF ae = c.Q();
            // Group ag gets al = o + f - r * (f - ag), which is o + ag for p true and o + 2f - ag
            // for p false, with e - al on the far side in s.
            int af = o + f;
            int ag = 0;
            while (ag < t.Length)
            {
                // Inner groups start half their size back so they center on 0, and the last group
                // starts at -t[ag] * y; each edge then adds y.
                double ah;
                if (ag <= 0)
                {
                    ah = 0;
                }
                else
                {
                    ah = -ui.wf(Al.x((t[ag] - 1) / 2.0, 734, 695)) * y;
                }
                if (ag == t.Length - 1)
                {
                    ah = -t[ag] * y;
                }

                int aj = 0;
                while (aj < t[ag])
                {
                    Fz ak = ae.W;
                    int al = af - r * (f - ag);
                    s(ak, d, al, e - al);
                    ae.D();
                    W.T(ak, r * ah);
                    W.T(cgg.oB(ak), r * ah);
                    ah += y;
                    aj++;
                }
                ag++;
            }
        }

        /// <summary>
        /// Links the port node of c to two corners of d, chosen by the side of c: e is the value
        /// from the first corner to the port node, and f the value from the port node to the second
        /// corner. The checks run in order, so when several sides match, the last one decides.
        /// </summary>
        private void s(Fz c, FWY.TUr d, int e, int f)
        {
            FWp j = null;
            FWp n = null;
            uA o = (uA)N.U(c);
            FWx p = cgg.K(c);
            if (p.oL(FWx.cgu))
            {
                j = new FWp(d.ML(), o, e, 1, FWx.cgt);
                n = new FWp(o, d.MU(), f, 1, FWx.cgt);
            }
            if (p.oL(FWx.s))
            {
                j = new FWp(d.Mn(), o, e, 1, FWx.cgt);
                n = new FWp(o, d.MV(), f, 1, FWx.cgt);
            }
            if (p.oL(FWx.E))
            {
                j = new FWp(d.ML(), o, e, 1, FWx.s);
                n = new FWp(o, d.Mn(), f, 1, FWx.s);
            }
            if (p.oL(FWx.cgt))
            {
                j = new FWp(d.MU(), o, e, 1, FWx.s);
                n = new FWp(o, d.MV(), f, 1, FWx.s);
            }
            cgh.a(j);
            cgh.a(n);
        }

        /// <summary>
        /// Walks the edges of c cyclically from oq(c), and only edges on side d advance the count
        /// p, until j[0] + j[1] + j[2] of them are seen. The first j[2] go to r, the next becomes
        /// the middle edge when j[1] is 1, and the rest go to t.
        /// </summary>
        protected Fz w(uA c, FWx d, uW e, uW f, int[] j)
        {
            e.Clear();
            f.Clear();
            Fz n = null;
            uF o = c.H(oq(c));
            int p = 0;
            int q = j[0] + j[1] + j[2];
            if (q == 0)
            {
                return null;
            }

            uW r = new uW();
            uW t = new uW();
            while (p < q)
            {
                Fz y = o.W;
                if (cgg.K(y).oL(d))
                {
                    if (p < j[2])
                    {
                        r.Add(y);
                    }
                    else
                    {
                        if (p == j[2] && j[1] == 1)
                        {
                            n = y;
                        }
                        else
                        {
                            t.Add(y);
                        }
                    }
                    p++;
                }
                o.xj();
            }
            // For sides cgu and cgt, e receives t reversed and f receives r reversed; otherwise e
            // gets r and f gets t.
            if (d.oL(FWx.cgu) || d.oL(FWx.cgt))
            {
                r.b();
                t.b();
                e.p((Fp)t.Q());
                f.p((Fp)r.Q());
            }
            else
            {
                e.p((Fp)r.Q());
                f.p((Fp)t.Q());
            }
            if (n != null)
            {
                return n;
            }
            // Without a middle edge, one is taken from the longer list and removed from it; when
            // the lengths are equal, it comes from f.
            if (e.l > f.l)
            {
                n = e.O();
                e.u(e.w);
            }
            else
            {
                n = f.i();
                f.u(f.f);
            }
            return n;
        }

        public int k()
        {
            return cgm;
        }

        public int m()
        {
            return cgn;
        }

        public int l()
        {
            return cgo;
        }

        private static int G = 0;
        private static bool v = false;

        /// <summary>
        /// Holds four corner nodes, but the setter names do not match the getters: Q sets u (ML), J
        /// sets l (MU), w sets B (MV), and i sets H (Mn).
        /// </summary>
        internal sealed class TUV : TUr
        {
            internal uA u;
            internal uA l;
            internal uA B;
            internal uA H;
            internal void Q(uA c)
            {
                u = c;
            }

            internal void J(uA c)
            {
                l = c;
            }

            internal void w(uA c)
            {
                B = c;
            }

            internal void i(uA c)
            {
                H = c;
            }

            public uA ML()
            {
                return u;
            }

            public uA MU()
            {
                return l;
            }

            public uA MV()
            {
                return B;
            }

            public uA Mn()
            {
                return H;
            }
        }

        /// <summary>
        /// Wraps one node that answers for all four corners, so reading any corner of an unexpanded
        /// node returns that node.
        /// </summary>
        internal sealed class TUb : TUr
        {
            internal uA u;
            internal TUb(uA c)
            {
                u = c;
            }

            public uA ML()
            {
                return u;
            }

            public uA MU()
            {
                return u;
            }

            public uA MV()
            {
                return u;
            }

            public uA Mn()
            {
                return u;
            }
        }

        /// <summary>
        /// Gives the four corner nodes of a node of cgf; cgk stores one of these per node.
        /// </summary>
        internal interface TUr
        {
            uA ML();
            uA MU();
            uA MV();
            uA Mn();
        }
    }
}
