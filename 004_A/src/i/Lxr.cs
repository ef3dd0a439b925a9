/*
 * Tests a graph and builds an embedding from per-entry work lists held in cfq. GZ and
 * TestAndEmbedGraph store the graph in cfp, empty the shared lists with J, fill cfq with IW, and
 * then walk cfq from last to first. For each entry they call ke (test only, which stops at the
 * first failure) or TestAndEmbed (which runs on after a failure and files lists in spokeLists). GT
 * and fx wrap these for an LwY: they run CompleteEmbedding, cast to LLF and call y, and pick an
 * outer face with a.d. The side lists cfr, V and spokeLists are reused across runs, so these calls
 * must not overlap.
 */
using zaldaNia.jalsaTro.Algorithms;
using Syst = System;

namespace i {
    /// <summary>
    ///  Left-right planarity test that also computes a planar embedding.
    /// </summary>
    internal partial class Lxr : Lex {
        /// <summary>
        /// Set by Test and TestForEmbedding; while it is null, MapEdge returns null and IsReversed
        /// returns false.
        /// </summary>
        internal LwY W;

        /// <summary>
        /// Set by GZ, TestAndEmbedGraph and Ge before IW runs; HideAuxiliaryEdges, AssignEdgeLists
        /// and RestoreGraph pass edges to its Pj and Pu.
        /// </summary>
        internal Graph cfp;
        /// <summary>
        /// Filled by IW. ReverseParallelEdges sizes an array by cfq.Length and indexes it with
        /// IT(), so every entry's IT() must lie in 0..Length-1.
        /// </summary>
        internal LeO[] cfq;

        /// <summary>
        /// Holds one list per side, index 0 or 1 matching the scan side k. Each list collects the
        /// LeN values from Gn met on that side, and both lists are emptied at the end of every
        /// round.
        /// </summary>
        protected LeL[] cfr;

        /// <summary>
        /// Collects c and then the side lists of each round; when a round reaches the level of the
        /// first argument, its entries are handed to pl or pp and it is emptied.
        /// </summary>
        protected LeL V;

        /// <summary>
        /// Gets every list passed to ReleaseSpokes; h reads it and only J empties it.
        /// </summary>
        private LeL spokeLists;

        internal Lxz cft;

        /// <summary>
        /// Uses Lee as the default Lxz.
        /// </summary>
        public Lxr()
            : this(new Lee()) {
        }

        /// <summary>
        /// The lists are allocated here once; later runs empty them through J rather than replacing
        /// them.
        /// </summary>
        internal Lxr(Lxz a) {
            cfr = new LeL[2];
            V = new LeL();
            spokeLists = new LeL();
            cfr[0] = new LeL();
            cfr[1] = new LeL();
            cft = a;
        }

        /// <summary>
        /// Prints one cfq entry per line, or a notice if IW has not yet filled cfq.
        /// </summary>
        public override string ToString() {
            string s = string.Empty;
            if (cfq == null) {
                s = "nodes not initialized yet";
            } else {
                for (int i = 0; i < cfq.Length; i++) {
                    s = s + cfq[i] + "\n";
                }
            }

            return s;
        }

        /// <summary>
        ///  may be overridden for customizing stack or queue data structures
        /// </summary>
        protected virtual void J() {
            for (int i = 0; i < cfr.Length; i++) {
                cfr[i].E();
            }

            spokeLists.E();
            V.E();
        }

        /// <summary>
        /// The inner loop has no increment clause, so moving through Gf() depends on c.u(); entries
        /// whose Gf() is null are skipped.
        /// </summary>
        private void HideAuxiliaryEdges() {
            for (int i = 0; i < cfq.Length; i++) {
                if (cfq[i].Gf() == null) {
                    continue;
                }

                for (BB c = cfq[i].Gf().V(); c.l; ) {
                    cfp.Pj((Lz)c.u());
                }
            }
        }

        /// <summary>
        /// Tries W.U(a) first and falls back to W.E(a) only when that gives null; with no W it
        /// returns null, which AssignEdgeLists would then store.
        /// </summary>
        private Lz MapEdge(Lz a) {
            if (W != null) {
                Lz b = W.U(a);
                if (b != null) {
                    return b;
                }

                return W.E(a);
            }

            return null;
        }

        /// <summary>
        /// Without W there is nothing to look up, so the edge counts as not reversed.
        /// </summary>
        private bool IsReversed(Lz a) {
            if (W == null) {
                return false;
            }

            return W.Wq(W.DZ(a));
        }

        /// <summary>
        /// When b.z() is false it returns b.w() and links nothing; otherwise H decides whether a
        /// new link is needed.
        /// </summary>
        protected static LeN r(Leg a, Leg b, int c, int d, int e) {
            if (b.z() == false) {
                return b.w();
            } else {
                return H(a, b, c, d, e);
            }
        }

        /// <summary>
        /// When a's entry on side c differs from b's on side d, it builds one LeF with the
        /// lower-IT() operand first and attaches it to both sides: side 0 uses FM and side 1 uses
        /// FV. Example: a.IT()=3, b.IT()=7, c=0, d=1 gives LeF(a,b,1), a.FM(f) and b.FV(f). When
        /// the entries match, it returns that shared entry and creates nothing.
        /// </summary>
        protected internal static LeN H(Leg a, Leg b, int c, int d, int e) {
            if (a.B(c) != b.B(d)) {
                LeF g;
                if (a.IT() < b.IT()) {
                    g = new LeF(a, b, 1);
                } else {
                    g = new LeF(b, a, 1);
                }

                LeN f = g;
                if (c == 0) {
                    a.FM(f);
                } else {
                    a.FV(f);
                }

                if (d == 0) {
                    b.FM(f);
                } else {
                    b.FV(f);
                }

                return f;
            } else
                return a.B(c);
        }

        /// <summary>
        /// Loops while a.FV(c) is true; b^1 flips 0 and 1, so b=1 calls kZ(d, 0, 1).
        /// </summary>
        protected virtual void kT(LeO a, int b, int c) {
            while (a.FV(c)) {
                var d = a.B().w();
                a.kZ(d, b ^ 1, b);
            }
        }

        /// <summary>
        /// Runs one test-only pass from entry c with u starting at b. Each round scans both sides
        /// of u until it meets an LeD (recorded in pl and qz) or an LeO whose Fk(i) holds (counted
        /// in index). Two counts in one round mean failure; reaching pl.IT()==i means success;
        /// otherwise u moves on to pl.IZ() and another round starts.
        /// </summary>
        protected virtual bool ke(LeO a, LeO b, LeN c) {
            int i = a.IT();
            bool resume = false;
            int index = 0;
            bool[] done = new bool[2] { false, false };
            LeO u = b;
            LeD tw = null;
            int ct = 0;
            Leg x = u;
            int contr = 0;
            cfr[0].E();
            cfr[1].E();
            V.E();
            V.FI(c);
            int s = 0;
            bool cr = false, ev = false;
            while (!resume && index < 2) {
                // Because cr is ORed with itself, once a round sets it, it stays set for every
                // later round of this call.
                cr = cr || ev || u.Fk(i);
                // Side 0 counts as already done whenever u.z() is false, so only side 1 is scanned
                // then.
                done[0] = !u.z();
                done[1] = false;
                Leg le = null;
                LeN re = null;
                LeD pl = null;
                int qz = 0;
                if (!cr && u.FV(i)) {
                    this.kT(u, 1, i);
                }

                for (int k = 0; k < 2; k++) {
                    if (done[k]) {
                        continue;
                    }

                    x = u;
                    contr = k;
                    // In later rounds, when not in cr mode, side 1 starts at u itself with re
                    // taken from side 0 instead of walking out from u.B(1).
                    if (k == 1 && !cr && tw != null) {
                        le = u;
                        s = k;
                        re = u.B(k ^ 1);
                    } else {
                        re = u.B(k);
                        le = re.Fn((Leg)u);
                    }

                    bool stop = false;
                    while (!stop && !done[k]) {
                        if (le is LeD) {
                            LeD uw = (LeD)le;
                            stop = true;
                            if (!cr) {
                                if (k != 1) {
                                    // On side 0 outside cr mode, this links x on side contr to the
                                    // LeD; on side 1 the scan just marks side 0 done.
                                    re = r(x, (Leg)uw, contr, uw.IO(re, k ^ 1), 1);
                                } else {
                                    done[0] = true;
                                }
                            } else if (k == 1 && !done[0]) {
                                r((Leg)u, (Leg)pl, 0, qz, 1);
                                done[0] = true;
                            }

                            pl = uw;
                            qz = uw.IO(re, k ^ 1);
                        } else if (le is LeO) {
                            LeO de = (LeO)le;
                            if (de.Fk(i)) {
                                index++;
                                done[k] = true;
                                r(x, le, contr, de.IO(re, 1 ^ s), 1);
                                ev = true;
                                // Either way done[k] is now true, so the walk over this side ends.
                                stop = !done[0];
                            } else {
                                if (de.Fu(i)) {
                                    s = de.IO(re, s ^ 1) ^ 1;
                                    if (de.FV(i)) {
                                        this.kT(de, s, i);
                                    }

                                    if (!de.Gs().H) {
                                        LeN pn = de.Gn();
                                        contr = s;
                                        x = de;

                                        // The new LeN goes to FV when contr is 0 and to FM when
                                        // contr is 1, opposite to the side it records.
                                        if (contr != 1) {
                                            de.FV(pn);
                                        } else {
                                            de.FM(pn);
                                        }

                                        re = pn;
                                        cfr[k].FI(pn);
                                        // In cr mode, finding a new LeN also closes the other
                                        // side; the guard on done[k^1] makes sure that side is
                                        // counted in index only once.
                                        if (cr) {
                                            if (k == 1 && !done[0]) {
                                                r((Leg)u, (Leg)pl, 0, qz, 1);
                                            }

                                            if (!done[k ^ 1]) {
                                                index++;
                                            }

                                            done[k ^ 1] = true;
                                        }
                                    }
                                }

                                re = le.Fk(re);
                                le = re.Fn(le);
                            }
                        }
                    }
                }

                // Here resume is still false, so the method returns false.
                if (index >= 2) {
                    break;
                }

                // The chosen side is 1 when side 0 was done and 0 otherwise; for example
                // done[0]=true gives side 1, and c goes to FV.
                int side = done[0] ? 1 : 0;
                if (tw == null) {
                    if (side != 0) {
                        u.FV(c);
                    } else {
                        u.FM(c);
                    }

                    u.Gn();
                } else {
                    // When the side found in this round equals the qz saved from the previous
                    // round, tw.o() is called before the lists are joined.
                    if (ct == side) {
                        tw.o();
                    }

                    if (side != 0) {
                        u.U().FI(((Leg)tw).U());
                    } else {
                        u.U().Fx(((Leg)tw).U());
                    }
                }

                V.FI(cfr[side]);
                // Outside cr mode the other side's list is added to V as well, through FS instead
                // of FI.
                if (!cr) {
                    V.FS(cfr[side ^ 1]);
                }

                // Back at the level of the first argument, every collected LeN is tied to pl, and
                // V is added through Fb when qz is nonzero and through Fx when it is 0.
                if (pl.IT() == i) {
                    resume = true;
                    for (BB ex = V.U(); ex.l; ) {
                        LeN pe = (LeN)ex.u();
                        pe.E((Leg)pl);
                        pe.m();
                    }

                    if (qz != 0) {
                        ((Leg)pl).U().Fb(V);
                    } else {
                        ((Leg)pl).U().Fx(V);
                    }

                    V.E();
                } else {
                    // Otherwise the walk goes on from pl.IZ(), and index resets to 0 for the new
                    // round.
                    pl.U();
                    tw = pl;
                    ct = qz;
                    u = pl.IZ();
                    index = 0;
                }

                cfr[0].E();
                cfr[1].E();
            }

            return resume;
        }

        /// <summary>
        /// Every entry gets m(); FQ is called only on entries whose U() is not b, and the whole
        /// list is then kept in spokeLists for h.
        /// </summary>
        private void ReleaseSpokes(LeL a, LeO b) {
            BB ex;
            for (ex = a.U(); ex.l; ) {
                LeN re = (LeN)ex.u();
                if (re.U() != b) {
                    re.U().FQ(re);
                }

                re.m();
            }

            spokeLists.FI(a);
        }

        /// <summary>
        /// Walks the same way as ke, with these differences. g keeps the first round's side, and at
        /// the end c goes to b's FV for any g other than 0, including -1, and to FM for 0. In cr
        /// mode a side that hits Fk(i) first has its list released. On failure all three work lists
        /// are released before the method returns false.
        /// </summary>
        private bool TestAndEmbed(LeO a, LeO b, LeN c) {
            int i = a.IT();
            bool resume = false;
            int index = 0;
            bool[] done = new bool[2] { false, false };
            int g = -1;
            LeO u = b;
            LeD tw = null;
            int contr = 0;
            Leg x = u;
            int ct = 0;
            cfr[0].E();
            cfr[1].E();
            V.E();
            V.FI(c);
            int s = 0;
            bool cr = false, ev = false;
            // Called once before the first round, whereas ke calls u.Gn() after the first round.
            u.Gn();
            while (!resume && index < 2) {
                cr = cr || ev || u.Fk(i);
                done[0] = !u.z();
                done[1] = false;
                Leg he = null;
                LeN re = null;
                LeD pp = null;
                int qc = 0;
                if (!cr && u.FV(i)) {
                    this.kT(u, 1, i);
                }

                for (int k = 0; k < 2; k++) {
                    if (done[k]) {
                        continue;
                    }

                    x = u;
                    ct = k;
                    if (k == 1 && !cr && tw != null) {
                        he = u;
                        s = k;
                        re = u.B(k ^ 1);
                    } else {
                        re = u.B(k);
                        he = re.Fn((Leg)u);
                    }

                    bool stop = false;
                    while (!stop && !done[k]) {
                        if (he is LeD) {
                            LeD dag = (LeD)he;
                            stop = true;
                            if (!cr) {
                                if (k != 1) {
                                    re = r(x, (Leg)dag, ct, dag.IO(re, k ^ 1), 1);
                                } else {
                                    done[0] = true;
                                }
                            } else if (k == 1 && !done[0]) {
                                r((Leg)u, (Leg)pp, 0, qc, 1);
                                done[0] = true;
                            }

                            pp = dag;
                            qc = dag.IO(re, k ^ 1);
                        } else if (he is LeO) {
                            LeO au = (LeO)he;
                            if (au.Fk(i)) {
                                index++;
                                done[k] = true;
                                if (cr) {
                                    ReleaseSpokes(cfr[k], b);
                                    // If side 0 ends only after side 1 was already counted, side 1
                                    // is reopened and its count is taken back, so the loop for k
                                    // ends with done[1] false and index one lower.
                                    if (k == 0 && done[1]) {
                                        done[1] = false;
                                        index--;
                                    }

                                    r((Leg)u, he, k, au.IO(re, 1 ^ s), 1);
                                } else {
                                    r(x, he, ct, au.IO(re, 1 ^ s), 1);
                                }

                                ev = true;
                                stop = !done[0];
                            } else {
                                if (au.Fu(i)) {
                                    s = au.IO(re, s ^ 1) ^ 1;
                                    if (au.FV(i)) {
                                        this.kT(au, s, i);
                                    }

                                    if (!au.Gs().H) {
                                        LeN rn2 = au.Gn();
                                        ct = s;
                                        x = au;

                                        if (ct != 1) {
                                            au.FV(rn2);
                                        } else {
                                            au.FM(rn2);
                                        }

                                        re = rn2;
                                        cfr[k].FI(rn2);
                                        if (cr) {
                                            if (k == 1 && !done[0]) {
                                                r((Leg)u, (Leg)pp, 0, qc, 1);
                                            }

                                            if (!done[k ^ 1]) {
                                                index++;
                                            }

                                            done[k ^ 1] = true;
                                        }
                                    }
                                }

                                re = he.Fk(re);
                                he = re.Fn(he);
                            }
                        }
                    }
                }

                if (index >= 2) {
                    ReleaseSpokes(cfr[0], b);
                    ReleaseSpokes(cfr[1], b);
                    ReleaseSpokes(V, b);
                    // On failure the last LeD is passed to u.Fj unless tw.FO(i) holds.
                    if (tw != null && !tw.FO(i)) {
                        u.Fj(tw);
                    }

                    break;
                }

                int side = done[0] ? 1 : 0;
                if (tw == null) {
                    g = side;
                } else {
                    // Later rounds join through tw.y() and kZ, using the previous round's qc as
                    // contr.
                    tw.y();
                    u.kZ(tw, contr, side);
                }

                V.FI(cfr[side]);
                if (!cr) {
                    V.FS(cfr[side ^ 1]);
                }

                if (pp.IT() == i) {
                    resume = true;
                    if (g != 0) {
                        b.FV(c);
                    } else {
                        b.FM(c);
                    }

                    for (BB ex = V.U(); ex.l; ) {
                        LeN rn = (LeN)ex.u();
                        rn.E((Leg)pp);
                        rn.m();
                    }

                    if (qc != 0) {
                        ((Leg)pp).U().Fb(V);
                    } else {
                        ((Leg)pp).U().Fx(V);
                    }

                    V.E();
                } else {
                    tw = pp;
                    contr = qc;
                    u = pp.IZ();
                    // pp.U() is called only when tw.FO(i) is false.
                    if (!tw.FO(i)) {
                        pp.U();
                    }

                    index = 0;
                }

                cfr[0].E();
                cfr[1].E();
            }

            return resume;
        }

        /// <summary>
        ///  may be overridden for customizing the order of embedding
        /// </summary>
        protected virtual void y() {
            for (int i = 0; i < cfq.Length; i++) {
                cfq[i].X();
            }
        }

        /// <summary>
        /// Runs a depth-first walk with BM as a stack, taking from its last index. b marks each
        /// entry: 0 means unseen, a root gets 1, and a child gets its parent's mark times re.C().
        /// Entries with a negative mark call C() on their U() list. For example, if re.C() gives -1
        /// on two steps in a row, the marks go 1, -1, 1, so only the middle entry calls C().
        /// </summary>
        private void ReverseParallelEdges() {
            BM a = new BM();
            int[] b = new int[cfq.Length];

            for (int i = 0; i < cfq.Length; i++) {
                if (b[cfq[i].IT()] != 0) {
                    continue;
                }

                b[cfq[i].IT()] = 1;
                a.Add(cfq[i]);
                while (!a.Empty) {
                    LeO u = (LeO)a.Remove(a.Count - 1);
                    int idx = b[u.IT()];
                    if (idx < 0) {
                        u.U().C();
                    }

                    for (BB f = u.U().U(); f.l; ) {
                        LeN re = (LeN)f.u();
                        if (re.E() == null || !re.o()) {
                            continue;
                        }

                        LeO v = re.Fn((Leg)u).IZ();
                        // A child is followed only through the LeN that its own y() returns, and
                        // only when re.E() is non-null and re.o() holds.
                        if (v.y() != re) {
                            continue;
                        }

                        a.Add(v);
                        b[v.IT()] = idx * re.C();
                    }
                }
            }
        }

        /// <summary>
        /// Each node from cfp.xn() is passed to Pu. Then, for each LeN with non-null E() and o()
        /// true, only the edges whose e equals the entry's E() go to Pj, followed by the entry's
        /// Gf() edges.
        /// </summary>
        private void RestoreGraph() {
            NL nodes = cfp.xn();
            for (; nodes.D; nodes.Ph()) {
                cfp.Pu(nodes.Y);
            }

            for (int i = 0; i < cfq.Length; i++) {
                LeO de = cfq[i];
                for (BB c = de.U().U(); c.l; ) {
                    LeN re = (LeN)c.u();
                    if (re.E() == null || !re.o()) {
                        continue;
                    }

                    for (BB ee = re.E().V(); ee.l; ) {
                        Lz edge = (Lz)ee.u();
                        if (edge.e == de.E())
                            cfp.Pj(edge);
                    }
                }

                if (de.Gf() == null)
                    continue;
                for (BB d = de.Gf().V(); d.l; ) {
                    cfp.Pj((Lz)d.u());
                }
            }
        }

        /// <summary>
        /// Each LeN is handled once, from the side whose index j is below the other end's IT().
        /// When o() holds, its edge list is rebuilt through MapEdge; otherwise its edges go to
        /// cfp.Pu. Gf() edges are paired with their mapped edges: e1,e2 becomes
        /// e1,map(e1),e2,map(e2).
        /// </summary>
        private void AssignEdgeLists() {
            LF el = new LF();
            for (int j = 0; j < cfq.Length; j++) {
                BB ab;
                for (ab = cfq[j].U().U(); ab.l; ) {
                    LeN re = (LeN)ab.u();
                    if (re.E() == null) {
                        continue;
                    }

                    if (re.Fn((Leg)cfq[j]).IT() <= j) {
                        continue;
                    }

                    if (re.o()) {
                        // One el is reused for every LeN and handed to h after being rebuilt.
                        el.Clear();
                        for (BB c = re.E().V(); c.l; ) {
                            el.d(this.MapEdge((Lz)c.u()));
                        }

                        re.E().h((BO)el);
                    } else {
                        for (BB _c = re.E().V(); _c.l; ) {
                            cfp.Pu((Lz)_c.u());
                        }
                    }
                }

                if (cfq[j].Gf() == null) {
                    continue;
                }

                LF el2 = new LF();
                for (BB ac = cfq[j].Gf().V(); ac.l; ) {
                    Lz lz = (Lz)ac.u();
                    el2.E(lz);
                    el2.E(this.MapEdge(lz));
                }

                cfq[j].Fj(el2);
            }
        }

        /// <summary>
        /// A null argument returns false before W or any other state is touched.
        /// </summary>
        private bool Test(LwY a) {
            if (a == null)
                return false;
            W = a;
            return GZ(a.k());
        }

        public virtual bool GZ(Graph a) {
            cfp = a;
            // J must run before IW, and cfp must be set first, because IW builds cfq for that
            // graph.
            J();

            IW();
            for (int i = cfq.Length - 1; i >= 0; i--) {
                BB ff;
                for (ff = cfq[i].C().V(); ff.l; ) {
                    LeN de = (LeN)ff.u();
                    if (de.o()) {
                        continue;
                    }

                    // Returns on the first failure, leaving cfq and the work lists as they were at
                    // that point.
                    if (!ke(cfq[i], de.Fn((Leg)cfq[i]).IZ(), de)) {
                        return false;
                    }
                }
            }

            return true;
        }

        private bool TestForEmbedding(LwY a) {
            if (a == null)
                return false;
            W = a;
            return TestAndEmbedGraph(a.k());
        }

        private bool TestAndEmbedGraph(Graph a) {
            cfp = a;
            J();

            IW();
            bool o = true;
            // Unlike GZ, this does not stop at the first failure: every entry is still processed,
            // and the result is false if any call failed.
            for (int i = cfq.Length - 1; i >= 0; i--) {
                BB ac;
                for (ac = cfq[i].C().V(); ac.l; ) {
                    LeN le = (LeN)ac.u();
                    if (le.o()) {
                        continue;
                    }

                    if (!TestAndEmbed(cfq[i], le.Fn((Leg)cfq[i]).IZ(), le)) {
                        o = false;
                    }
                }
            }

            return o;
        }

        /// <summary>
        /// AssignEdgeLists runs before RestoreGraph, so RestoreGraph reads re.E() lists that
        /// already hold MapEdge results.
        /// </summary>
        private void CompleteEmbedding() {
            ReverseParallelEdges();
            y();
            AssignEdgeLists();
            RestoreGraph();
        }

        /// <summary>
        ///  planarity test; the largest face becomes the outer face of the embedding
        /// </summary>
        /// <returns> true if graph is planar; false if graph is non-planar
        /// </returns>
        public virtual bool GT(LwY a) {
            if (Test(a)) {
                this.CompleteEmbedding();

                ((LLF)a).y();

                LMT faces = a.N();
                // With no faces at all, the test result is returned without choosing an outer
                // face.
                if (!faces.D) {
                    return true;
                }

                LMv stmp = null;
                int max = 0;
                for (LMT e = a.N(); e.D; e.Ph()) {
                    int size = e.hd().m().o;
                    // A strict greater-than keeps the first face of the largest size; for sizes 3,
                    // 5, 5 the first 5 wins.
                    if (size > max) {
                        max = size;
                        stmp = e.hd();
                    }
                }

                a.d(stmp);

                // If the LwY check fails after the outer face is set, an exception is thrown
                // instead of returning false.
                if (!a.p()) {
                    throw new Syst.Exception(
                        "Constructed planar embedding was corrupt!");
                } else {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only ReleaseSpokes fills spokeLists, and only TestAndEmbed calls it, so after GT (whose
        /// GZ calls J) this returns an empty NY.
        /// </summary>
        public virtual NY h() {
            NY o = new NY();
            for (BB c = spokeLists.U(); c.l; ) {
                o.h((BO)((LeN)c.u()).E());
            }

            return o;
        }

        /// <summary>
        /// The embedding is completed and the first face is made outer even when the test failed;
        /// the test result is returned afterwards.
        /// </summary>
        public virtual bool fx(LwY a) {
            bool cy = TestForEmbedding(a);
            this.CompleteEmbedding();

            ((LLF)a).y();
            LMv stmp = a.N().hd();
            a.d(stmp);
            return cy;
        }

        /// <summary>
        /// Sets cfp and rebuilds cfq without calling J and without changing W.
        /// </summary>
        internal virtual void Ge(Graph a) {
            cfp = a;
            IW();
        }
    }
}
