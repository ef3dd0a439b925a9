/*
 * Runs an orthogonal compaction step and manages edge labels during layout. KKB is set up through
 * its setters and then driven by XT. XT prepares the representation, optionally adds two
 * constraints per marked face, and hands representation, flag and coordinate map to a compactor
 * chosen by compactorType. It then scales every node position by A and writes it back. KKu and KKT
 * pair edges and take medians of integer lists, and KKr prints debug output. KKJ and KKo keep one
 * sorted label list per edge in bur, registered by ps, turned into sized label nodes by B and
 * unregistered by r.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace W {

    /// <summary>
    /// Configuration must be complete before XT runs: ad and af have to be called first, because XT
    /// dereferences graph, representation and statistics without null checks.
    /// </summary>
    internal sealed class KKB : KKH {

        /// <summary>
        /// Set only through ad, which also derives graph from representation.p(), so the two fields
        /// stay consistent only when ad is used.
        /// </summary>
        private Kwp representation;
        private sv graph;
        /// <summary>
        /// Only the value 1 makes XT process marked faces; any other value skips that step.
        /// </summary>
        private short faceMode;
        /// <summary>
        /// Chooses the compactor parts in XT: 0, 1 and 2 select a strategy, and any other value
        /// only logs a message.
        /// </summary>
        private short compactorType;
        /// <summary>
        /// Factor applied to both axes of every node at the end of XT: with A = 2 the point (3, 5)
        /// becomes (6, 10), and with A = 0 every node collapses to (0, 0).
        /// </summary>
        public int A;
        private bool option;
        private KwK statistics;
        /// <summary>
        /// Passed unchanged to compactor.a(int) before the strategy is chosen; 3 unless a(int) is
        /// called.
        /// </summary>
        private int compactionLevel = 3;
        public KKB() {
        }
        public void ad(Kwp d) {
            representation = d;
            graph = (sv) representation.p();
        }
        public void ae(int d) {
            A = d;
        }
        public void af(KwK d) {
            statistics = d;
        }
        public void a(short d) {
            faceMode = d;
        }
        public void b(short d) {
            compactorType = d;
        }
        public int b() {
            return compactionLevel;
        }
        public void a(int d) {
            compactionLevel = d;
        }
        public bool a() {
            return option;
        }
        public void a(bool d) {
            option = d;
        }
        public void XT() {
            // The timer runs across the whole phase. After each stage its c() value is stored in
            // statistics and u() is called, and the final timer text is logged at the end.
            sY.C(this, "------->>> Entering Compaction Phase");
            Ko timer = new Ko();
            Kz[] edges = graph.g();
            // Every edge of graph.g() for which representation.A reports true is skipped; every
            // other edge is passed to WU.
            for (int index = 0; index < edges.Length; index++) {
                Kz edge = edges[index];
                if (representation.A(edge)) continue;
                representation.WU(edge);
            }
            // Both YD overloads, one taking the int 1 and one the double 1d, are applied to each
            // edge from representation.p().A().
            sK cursor = representation.p().A();
            while (cursor.W) {
                representation.YD(cursor.D, 1);
                representation.YD(cursor.D, 1d);
                cursor.V();
            }
            // Only faces accepted by this marker get the two extra Kwl entries below.
            Kg faceMarker = graph.Hj((object) Kfz.k);
            if (faceMode == 1) {
                KB faces = representation.F();
                while (faces.W) {
                    Kwo face = (Kwo) faces.l;
                    if (faceMarker.C(face)) {
                        // Slots are indexed by representation.S(edge).P(), which must lie in 0..3
                        // or the store throws IndexOutOfRangeException. Only edges whose iE value
                        // is 1 fill a slot, with their F node.
                        sH[] corners = new sH[4];
                        sK faceEdges = face.A();
                        while (faceEdges.W) {
                            Kz faceEdge = faceEdges.D;
                            if (representation.iE(faceEdge) == 1) {
                                corners[representation.S(faceEdge).P()] = faceEdge.F;
                            }
                            faceEdges.V();
                        }
                        // Two entries chain corners[2] to corners[1] to corners[0], the first
                        // tagged KwM.W and the second KwM.U, both with arguments 2 and 1. Slot 3
                        // is filled but not read here.
                        Kwl first = new Kwl(corners[1], corners[0], 2, 1, KwM.W);
                        representation.a(first);
                        Kwl second = new Kwl(corners[2], corners[1], 2, 1, KwM.U);
                        representation.a(second);
                    }
                    faces.V();
                }
            }
            statistics.W = (int) timer.c();
            timer.u();
            // Configuration order is level, then strategy parts, then representation, flag and
            // coordinates. Cases 0 to 2 differ only in the Kwi instance; each adds a new KKQ.
            Kwc compactor = new Kwc();
            compactor.a(compactionLevel);
            switch (compactorType) {
                case 0: {
                    compactor.a((Kwi) new KwY());
                    compactor.a((KKd) new KKQ());
                    break;
                }
                case 1: {
                    compactor.a((Kwi) new Kww());
                    compactor.a((KKd) new KKQ());
                    break;
                }
                case 2: {
                    compactor.a((Kwi) new Kwf());
                    compactor.a((KKd) new KKQ());
                    break;
                }
                default: {
                    // The unknown case does not stop the phase; the compactor still receives the
                    // representation and runs without the parts the other cases add.
                    sY.y("Unknown Compactor !");
                    break;
                }
            }
            // This map is the compactor's output container. It is read back in the scaling loop
            // and released through graph.OJ, matching the Jh/OJ pairing used by KKJ.ps and KKJ.r.
            si coordinates = graph.Jh();
            compactor.a(representation);
            compactor.a(option);
            compactor.a(coordinates);
            statistics.G = (int) timer.c();
            timer.u();
            // Both axes use the same factor A. Each node's scaled point replaces the map entry and
            // is also written to the graph through graph.l.
            int scaleX = A;
            int scaleY = A;
            sc nodes = graph.S();
            while (nodes.W) {
                sH node = nodes.I;
                Ki point = (Ki) coordinates.D(node);
                Ki scaled = new Ki(point.w * scaleX, point.u * scaleY);
                coordinates.V(node, scaled);
                graph.l(node, scaled.w, scaled.u);
                nodes.V();
            }
            graph.OJ(coordinates);
            // Four result values are copied from the compactor only after it has run, while the
            // timer values were taken earlier.
            statistics.Q = compactor.c();
            statistics.X = compactor.e();
            statistics.F = compactor.f();
            statistics.z = compactor.a();
            sY.C(this, "Prof: -> Total running time of compaction Phase: " + timer);
            sY.C(this, "<<<------- Leaving Compaction Phase");
        }
    }

    internal sealed partial class KKr : KKH {

        private Kwp c;
        private sv W;
        internal KYu Q;
        private short y;
        public int H;
        private bool B;
        private KwK buf;
        private int bue = 3;
        public KKr() {
        }
        public void ad(Kwp d) {
            c = d;
            this.W = (sv) c.p();
        }
        public void ae(int d) {
            H = d;
        }
        public void af(KwK d) {
            buf = d;
        }
        public void a(short d) {
            y = d;
        }
        public int b() {
            return bue;
        }
        public void a(int d) {
            bue = d;
        }
        public bool a() {
            return B;
        }
        public void a(bool d) {
            B = d;
        }
        /// <summary>
        /// Returns edge.C, or edge.F.x when edge.C is null.
        /// </summary>
        internal Kz a(Kz edge) {
            Kz next = edge.C;
            return next != null ? next : edge.F.x;
        }
        /// <summary>
        /// Lookup in Q; Q must be set before this is called, or it throws NullReferenceException.
        /// </summary>
        internal Kz L(Kz edge) {
            return (Kz) Q.v(edge);
        }
        internal void Xl(Kz edge, string prefix) {
            sY.S(prefix + ' ');
            o(edge);
        }
        /// <summary>
        /// Prints one line per edge with the representation's iE, iT and ik values, labelled angle,
        /// shape and minDist.
        /// </summary>
        internal void o(Kz edge) {
            sY.y(edge + " angle=" + c.iE(edge) + " shape=" + c.iT(edge) + " minDist=" + c.ik(edge));
        }
        /// <summary>
        /// Prints the face's edge count from face.A().c, then one line per edge via o, then a
        /// closing marker.
        /// </summary>
        internal void a(Kwo face) {
            sY.y(">>>face size=" + face.A().c);
            sK cursor = face.A();
            while (cursor.W) {
                o(cursor.D);
                cursor.V();
            }
            sY.y("<<<face");
        }
        /// <summary>
        /// Writes the prefix and a space without a line break, then delegates to a(node).
        /// </summary>
        internal void Xl(sH node, string prefix) {
            sY.S(prefix + ' ');
            a(node);
        }
    }

    internal sealed partial class KKu : KKe {

        private sv R;
        private KcX J;
        private sv Q;
        private KYu K;
        private short E;
        private int Y;
        private si bug;
        private sp p;
        private sp buh;
        private sp bui;
        public KKu() {
        }
        public void s(KYu b) {
            R = (sv) b.k();
            J = b;
        }
        public void a(short b) {
            E = b;
        }
        public void t(int b) {
            Y = b;
        }
        public KYu u() {
            return K;
        }
        /// <summary>
        /// Returns null when the Ke.v check on the two nodes is true. Otherwise it creates
        /// source→target in Q and a target→source edge, pairs them through K.J and returns the
        /// backward one. If target has an out-edge, the cursor is advanced once and the edge there
        /// anchors Q.Y with sw.g and sw.j; if not, Q.c is used.
        /// </summary>
        private Kz h(sH source, sH target) {
            Kz forward;
            Kz backward;
            if (Ke.v<object, object>(source, target, 582, 617)) {
                return null;
            }
            forward = Q.c(source, target);
            {
                sK cursor = target.JJ();
                if (cursor.W) {
                    cursor.V();
                    Kz edge = cursor.D;
                    backward = (Kz) Q.Y(target, edge, source, null, sw.g, sw.j);
                } else {
                    backward = Q.c(target, source);
                }
            }
            K.J(forward, backward);
            return backward;
        }
        /// <summary>
        /// The first pass must fill nodeMap completely before the second reads it. Example: edge e
        /// with reverse r, where nodeMap holds e→a and r→b, ends with oppositeMap e→b and r→a.
        /// </summary>
        private void M(sp nodeMap, sp oppositeMap) {
            sc nodes;
            for (nodes = R.S(); nodes.W; nodes.V()) {
                sH node = nodes.I;
                {
                    sK outEdges = node.JJ();
                    while (outEdges.W) {
                        Kz edge = outEdges.D;
                        {
                            sH mapped = S(edge);
                            nodeMap.V(edge, mapped);
                        }
                        outEdges.V();
                    }
                }
            }
            for (sK edges = R.A(); edges.W; edges.V()) {
                Kz edge = edges.D;
                Kz reverse = J.v(edge);
                oppositeMap.V(edge, nodeMap.D(reverse));
                oppositeMap.V(reverse, nodeMap.D(edge));
            }
        }
        /// <summary>
        /// Returns the median of both lists combined. If both are empty it returns the integer
        /// midpoint, for example lower 3 and upper 8 give 5. If only one list is non-empty, that
        /// list itself is reordered by P. Otherwise both are copied into merged, so neither input
        /// is reordered.
        /// </summary>
        private int L(KY first, KY second, int lower, int upper) {
            KY merged = new KY();
            if (first.W == 0 && second.W == 0) return (upper + lower) / 2;
            if (first.W > 0 && second.W == 0) return P(first);
            if (first.W == 0 && second.W > 0) return P(second);
            {
                KB cursor = first.h();
                while (cursor.W) {
                    merged.Add(cursor.l);
                    cursor.V();
                }
            }
            {
                KB cursor = second.h();
                while (cursor.W) {
                    merged.Add(cursor.l);
                    cursor.V();
                }
            }
            return P(merged);
        }
        /// <summary>
        /// Orders values with OJC, then walks W/2 steps. Five items give index 2, the middle one;
        /// four items also give index 2, the upper of the two middle items. An empty list is not
        /// guarded here; callers return before reaching it.
        /// </summary>
        private int P(KY values) {
            values.V(new KKu.OJC());
            KB cursor = values.h();
            for (int index = 0; index < values.W / 2; index++) cursor.V();
            return sf.v((int) cursor.l);
        }

        private sealed class OJC : IComparer {

            public OJC() {
            }

            /// <summary>
            /// Compares the two boxed ints by their sf.v values through Kd.y. The int casts throw
            /// InvalidCastException for other element types.
            /// </summary>
            public int Compare(object x, object y) {
                int first = (int) x;
                int second = (int) y;
                return Kd.y(sf.v(first), sf.v(second));
            }
        }
    }

    internal sealed partial class KKT : KKe {

        private sv buj;
        private KcX E;
        private sv R;
        private KYu buk;
        private short bul;
        private int N;
        private si bum;
        private sp bun;
        private sp v;
        private sp B;
        private si bup;
        private int buo = 4;
        public static readonly string W = "y.layout.orthogonal.ring.FixedSizeNodeSplitter#NODE_SIZE";
        public KKT() {
        }
        public void s(KYu b) {
            buj = (sv) b.k();
            E = b;
        }
        public void a(short b) {
            bul = b;
        }
        public void t(int b) {
            N = b;
        }
        public KYu u() {
            return buk;
        }

        /// <summary>
        /// Same rule as KKu.h: null when the Ke.v check is true, otherwise a forward and backward
        /// edge in R, paired via buk.J, returning the backward edge.
        /// </summary>
        private Kz M(sH source, sH target) {
            Kz forward;
            Kz backward;
            if (Ke.v<object, object>(source, target, 595, 636)) {
                return null;
            }
            forward = R.c(source, target);
            {
                sK cursor = target.JJ();
                if (cursor.W) {
                    cursor.V();
                    Kz edge = cursor.D;
                    backward = (Kz) R.Y(target, edge, source, null, sw.g, sw.j);
                } else {
                    backward = R.c(target, source);
                }
            }
            buk.J(forward, backward);
            return backward;
        }

        /// <summary>
        /// Works like KKu.M: nodeMap is filled completely from L(edge) before each edge and its E.v
        /// reverse swap the mapped nodes into oppositeMap.
        /// </summary>
        private void A(sp nodeMap, sp oppositeMap) {
            sc nodes;
            for (nodes = buj.S(); nodes.W; nodes.V()) {
                sH node = nodes.I;
                {
                    sK outEdges = node.JJ();
                    while (outEdges.W) {
                        Kz edge = outEdges.D;
                        {
                            sH mapped = L(edge);
                            nodeMap.V(edge, mapped);
                        }
                        outEdges.V();
                    }
                }
            }
            for (sK edges = buj.A(); edges.W; edges.V()) {
                Kz edge = edges.D;
                Kz reverse = E.v(edge);
                oppositeMap.V(edge, nodeMap.D(reverse));
                oppositeMap.V(reverse, nodeMap.D(edge));
            }
        }
        /// <summary>
        /// The same path object is applied to the edge, modified by path.D(), then applied to the
        /// reverse edge from E.v. Reordering these calls changes what each edge receives.
        /// </summary>
        internal void x(Kz edge, KY path) {
            buj.O(edge, path);
            edge = E.v(edge);
            path.D();
            buj.O(edge, path);
        }
        /// <summary>
        /// Unlike KKu.L, this always copies both lists into merged, so the inputs are not
        /// reordered. Empty input returns the integer midpoint of lower and upper.
        /// </summary>
        private int J(KY first, KY second, int lower, int upper) {
            KY merged = new KY();
            merged.W((sr) first);
            merged.W((sr) second);
            if (merged.W == 0) return (upper + lower) / 2;
            merged.o();
            return o(merged);
        }
        /// <summary>
        /// Keeps an item of width size centred inside [lower, upper]. With lower 0, upper 100 and
        /// size 20, a median of 95 becomes 90 and a median of 5 becomes 10. When size ≥ upper −
        /// lower, the result is lower + size/2 and the median is not computed.
        /// </summary>
        private int I(KY first, KY second, int lower, int upper, int size) {
            if (size >= upper - lower) return lower + size / 2;
            int position = J(first, second, lower, upper);
            if (position - size / 2 < lower) {
                position = lower + size / 2;
            } else if (position + size / 2 > upper) {
                position = upper - size / 2;
            }
            return position;
        }
        /// <summary>
        /// Same median walk as KKu.P, using OJU as comparer.
        /// </summary>
        private int o(KY values) {
            values.V(new KKT.OJU(this));
            KB cursor = values.h();
            for (int index = 0; index < values.W / 2; index++) cursor.V();
            return sf.v((int) cursor.l);
        }

        internal sealed class OJU : IComparer {
            private readonly KKT owner;
            internal OJU(KKT owner) {
                this.owner = owner;
            }

            public int Compare(object x, object y) {
                int first = (int) x;
                int second = (int) y;
                return Kd.y(sf.v(first), sf.v(second));
            }
        }
        internal sealed class OJD : IComparer {
            private readonly KKT owner;
            internal OJD(KKT owner) {
                this.owner = owner;
            }

            internal zaldaNia.jalsaTro.Algorithms.Graph V;
            internal int I;

            public int Compare(object x, object y) {
                Ki first = owner.buj.tD((Kz) x);
                Ki second = owner.buj.tD((Kz) y);
                int result = 0;
                switch (I) {
                    case 0: {
                        result = Kd.N(first.L, second.L);
                        break;
                    }
                    case 1: {
                        result = Kd.N(second.t, first.t);
                        break;
                    }
                    case 2: {
                        result = Kd.N(second.L, first.L);
                        break;
                    }
                    case 3: {
                        result = Kd.N(first.t, second.t);
                        break;
                    }
                }
                return result;
            }
        }
        internal sealed class OJL : cY {
            internal Kwu d;
            internal si J;
            internal OJL(Kwu d, si J) {
                this.d = d;
                this.J = J;
            }

            /// <summary>
            /// Dispatches by key type: Kwo keys go to d and sH keys go to J. Any other key,
            /// including null, throws InvalidOperationException.
            /// </summary>
            public override object D(object key) {
                if (key is Kwo) {
                    return d.D(key);
                }
                if (key is sH) {
                    return J.D(key);
                }
                throw new InvalidOperationException("Illegal Type " + key);
            }
        }
    }

    internal class KKo : KKJ {

        public KKo() {
        }
        /// <summary>
        /// Label lists are moved before base.XG counts them, so counts go to the receiving edges. K
        /// is false when this returns, as it is after base.XG.
        /// </summary>
        public override void XG() {
            B();
            base.XG();
            K = false;
        }
        /// <summary>
        /// Only edges flagged in W.kL(), indexed by edge.l, are processed. Target and edge are both
        /// resolved through W.ij when W.A holds. The edge's own entry is cleared, and its list
        /// moves to the target or merges with the target's. The merge direction is tested on the
        /// original cursor.D, because edge may have been replaced.
        /// </summary>
        protected virtual void B() {
            bool[] marked = this.W.kL();
            {
                sK cursor = buq.A();
                while (cursor.W) {
                    Kz edge = cursor.D;
                    if (!marked[edge.l]) {
                        cursor.V();
                        continue;
                    }
                    Kz target = G.bp(this.W.ij(edge));
                    if (this.W.A(target)) {
                        target = this.W.ij(target);
                    }
                    if (this.W.A(edge)) {
                        edge = this.W.ij(edge);
                    }
                    su edgeLabels = (su) bur.D(edge);
                    su targetLabels = (su) bur.D(target);
                    bur.V(edge, null);
                    if (targetLabels == null) {
                        if (edgeLabels != null) {
                            bur.V(target, edgeLabels);
                        }
                    } else if (edgeLabels == null) {
                        bur.V(target, targetLabels);
                    } else if (!this.W.A(cursor.D)) {
                        edgeLabels.W(targetLabels);
                        bur.V(target, edgeLabels);
                    } else {
                        targetLabels.W(edgeLabels);
                        bur.V(target, targetLabels);
                    }
                    cursor.V();
                }
            }
        }
    }

    internal partial class KKJ : Kfp {

        /// <summary>
        /// Shared by the label handling: bur maps edges to label lists, bus maps label nodes to
        /// labels, J collects every list, and K is true only during XG's counting loop.
        /// </summary>
        protected Kwp W;
        protected KYu G;
        protected sv buq;
        protected sp bur;
        protected si bus;
        protected nw C;
        protected sp c;
        protected bool K;
        protected int D;
        /// <summary>
        /// Key under which bus is registered on buq in ps and removed in r.
        /// </summary>
        public static readonly object V = "EDGE_LABEL_REF";
        protected aQ y;
        protected sl J;
        public KKJ() {
            J = new su();
        }
        /// <summary>
        /// Must run before XG, B or Xs, because it fills bur and bus. Edges without labels get no
        /// bur entry. Each list is sorted by OJz rank. C comes from the first element of HT for the
        /// first labelled edge that has a non-empty array. The while-with-break reads at most one
        /// element.
        /// </summary>
        public virtual void ps(KYu layoutGraph, Kg labelProvider, int spacing) {
            this.G = layoutGraph;
            this.D = spacing;
            buq = (sv) layoutGraph.k();
            bur = buq.Jq();
            bus = buq.Jh();
            C = null;
            buq.S(V, (Kg) bus);
            {
              sK cursor = buq.A();
              while (cursor.W) {
                  Kz edge = cursor.D;
                  wo[] labels = (wo[]) labelProvider.D(edge);
                  if (labels == null) {
                      cursor.V();
                      continue;
                  }
                  su labelList = new su(labels.Length);
                  for (int index = 0; index < labels.Length; index++) {
                      labelList.Add(labels[index]);
                  }
                  this.J.W(labelList);
                  Kd.r((su) labelList, new KKJ.OJz());
                  this.bur.V(edge, labelList);
                  if (C != null) {
                      cursor.V();
                      continue;
                  }
                  {
                      np[] layouts = (np[]) buq.HT(edge);
                      while (layouts != null && layouts.Length > 0) {
                          np layout = layouts[0];
                          this.C = layout.H;
                          break;
                      }
                  }
                  cursor.V();
              }
            }
            layoutGraph.b(this);
            y = new aQ();
        }
        public virtual void a(sp b) {
            this.c = b;
        }
        public virtual void a(Kwp b) {
            this.W = b;
        }
        /// <summary>
        /// Undoes ps in reverse: removes the V registration, returns bur and bus to buq, and
        /// unregisters from G.
        /// </summary>
        public virtual void r() {
            buq.Op(V);
            buq.Of(bur);
            buq.OJ(bus);
            this.G.a(this);
        }
        /// <summary>
        /// Edges for which G.mm is true are skipped, as are edges with no list or an empty list.
        /// Every other edge passes its label count to W.N.
        /// </summary>
        public virtual void XG() {
            this.K = true;
            Kz[] edges = buq.g();
            for (int index = 0; index < edges.Length; index++) {
                Kz edge = edges[index];
                if (G.mm(edge)) {
                     continue;
                }
                su labels = (su) bur.D(edge);
                if (labels == null) continue;
                int count = labels.get_Count();
                if (count == 0) continue;
                this.W.N(edge, count);
            }
            K = false;
        }
        /// <summary>
        /// Grows the box by 5 on each side before combining it with the point. For example, a box
        /// at (10, 20) of size 30×40 becomes (5, 15) of size 40×50.
        /// </summary>
        private static KT S(KT box, Ki point) {
            KT enlarged = new KT(box.J - 5d, box.R - 5d, ((KQ) box).J + 10d, ((KQ) box).R + 10d);
            double minX = ni.YK.C(enlarged.J, point.w, 1015, 992);
            double minY = ni.YK.C(enlarged.R, point.u, 416, 439);
            double maxX = Qf.aI.m(enlarged.J + ((KQ) enlarged).J, point.w, 'ί', 961);
            double maxY = Qf.aI.m(enlarged.R + ((KQ) enlarged).R, point.u, '̩', 839);
            return new KT(minX, minY, maxX - minX, maxY - minY);
        }
        /// <summary>
        /// Returns, in list order, every box that passes any of the three KT tests against box; the
        /// input list is not changed.
        /// </summary>
        private KY e(KT box, KY boxes) {
            KY result = new KY();
            {
              KB cursor = boxes.h();
              while (cursor.W) {
                  KT other = (KT) cursor.l;
                  if (KT.C(other, box) || other.a(box) || box.a(other)) {
                      result.Add(other);
                  }
                  cursor.V();
              }
            }
            return result;
        }
        /// <summary>
        /// Routes to B while K is true, which in this class is only the span of XG's loop, and to P
        /// otherwise.
        /// </summary>
        public virtual void Xj(Kz edge, Kz[] parts) {
            if (K) {
                B(edge, parts);
            } else {
                P(edge, parts);
            }
        }
        private static Kpa w(double value) {
            Kpa result = new Kpa();
            result.O = result.C = 0d;
            result.S = value;
            return result;
        }
        /// <summary>
        /// labels must exist in bur for edge, and parts needs at least as many entries as labels.
        /// With a c entry, the space above the labels' total extent is split into multiples of D. D
        /// must be nonzero. Example: D = 10, available 100, required 40, two labels: share =
        /// 10·(60/30) = 20, remainder = 40, so part 0 gets 60 and the others 20.
        /// </summary>
        public virtual void B(Kz edge, Kz[] parts) {
            su labels = (su) bur.D(edge);
            YM direction = u(edge);
            if (c != null && c.D(edge) != null) {
                Kpa current = (Kpa) c.D(edge);
                int required = 0;
                for (int index = 0; index < labels.get_Count(); index++) {
                    wo label = (wo) labels.s(index);
                    if (y != null) {
                        y.d(buq, label, direction);
                    }
                    double extent;
                    if (direction.D) {
                        extent = label.k;
                    } else {
                        extent = label.A;
                    }
                    required += sf.Ce(Kwe.Oge.F(extent, 230, 128));
                }
                int available = sf.Ce(Kw.O(Qf.aI.m(current.O + current.C, current.S, 'Ũ', 262), 62, 86));
                if (available > required) {
                    int share = D * ((available - required) / ((labels.get_Count() + 1) * D));
                    int remainder = available - share * (labels.get_Count() + 1);
                    for (int index = 0; index < parts.Length; index++) {
                        int value;
                        if (index == 0) {
                            value = share + remainder;
                        } else {
                            value = share;
                        }
                        c.V(parts[index], w(value));
                    }
                }
            }
            // The j node of each part becomes a label node: it is passed to G.kQ, mapped to its
            // label in bus, and sized by d.
            for (int index = 0; index < labels.get_Count(); index++) {
                sH labelNode = parts[index].j;
                G.kQ(labelNode);
                
                wo label = (wo) labels.s(index);
                
                bus.V(labelNode, label);
                KQ size = d(label, edge);
                buq.c(labelNode, size);
            }
        }
        /// <summary>
        /// Maps each of the four KwM directions to a YM value. Any other direction yields null,
        /// which later makes d add nothing and v return 4.
        /// </summary>
        private YM u(Kz edge) {
            KwM direction = this.W.S(edge);
            if (KwM.n.im(direction)) {
                return YM.agd;
            }
            if (KwM.W.im(direction)) {
                return YM.j;
            }
            if (KwM.U.im(direction)) {
                return YM.Y;
            }
            if (KwM.j.im(direction)) {
                return YM.P;
            }
            return null;
        }
        /// <summary>
        /// Starts from the label's A×k size. When model.G is false, it adds a value derived from
        /// model.X to the width for Y or agd directions, or to the height for P or j.
        /// </summary>
        private KQ d(wo label, Kz edge) {
            YM direction = u(edge);
            wQ model = label.m;
            double width = label.A;
            double height = label.k;
            if (!model.G) {
                if (direction == YM.Y || direction == YM.agd) {
                    width = width + Qf.aI.m(0d, model.X, 'Ş', 304);
                } else if (direction == YM.P || direction == YM.j) {
                    height = height + Qf.aI.m(0d, model.X, 'ϙ', 951);
                }
            }
            return new KQ(width, height);
        }
        /// <summary>
        /// Side 0 sets labelY = y − distance − height, 1 sets y + distance, 2 sets labelX = x +
        /// distance, and 3 sets x − distance − width. Example: y 100, distance 5, height 20 gives
        /// labelY 75 and center y 85. Side 4 keeps the node's own coordinates.
        /// </summary>
        private void u(wo label, sH node) {
            Kz edge = I(node);
            double x = buq.tD(edge).w;
            double y = buq.tD(edge).u;
            wQ model = label.m;
            int side = v(edge, model);
            double width = label.A;
            double height = label.k;
            double labelX = buq.J(node);
            double labelY = buq.q(node);
            double distance = Qf.aI.m(0d, model.X, 'R', 60);
            switch (side) {
                case 0: {
                    labelY = y - distance - height;
                    break;
                }
                case 1: {
                    labelY = y + distance;
                    break;
                }
                case 2: {
                    labelX = x + distance;
                    break;
                }
                case 3: {
                    labelX = x - distance - width;
                    break;
                }
            }
            Ki center = new Ki(labelX + width * 0.5, labelY + height * 0.5);
            label.c.a = center;
        }
        private Kz I(sH node) {
            Kz edge = node.L;
            if (this.W.A(edge)) {
                edge = this.W.ij(edge);
            }
            return edge;
        }
        /// <summary>
        /// Does nothing unless y is set; otherwise every label collected in J is passed to y.h.
        /// </summary>
        public virtual void v() {
            if (this.y != null) {
                sB cursor = ((sr) this.J).H();
                while (cursor.g) {
                    wo label = (wo) cursor.Y();
                    this.y.h((zaldaNia.jalsaTro.Algorithms.Graph) this.buq, label);
                }
            }
        }
        /// <summary>
        /// model.S is read as a signed byte. Positions 16 and 32 give opposite sides for the same
        /// direction, for example agd gives 3 for 16 and 2 for 32. Any other position, or a null
        /// direction, returns 4.
        /// </summary>
        private int v(Kz edge, wQ model) {
            sbyte position = (sbyte) model.S;
            YM direction = u(edge);
            switch (position) {
                case 16: {
                    if (direction == YM.agd) {
                        return 3;
                    }
                    if (direction == YM.Y) {
                        return 2;
                    }
                    if (direction == YM.j) {
                        return 0;
                    }
                    if (direction == YM.P) {
                        return 1;
                    }
                    break;
                }
                case 32: {
                    if (direction == YM.Y) {
                        return 3;
                    }
                    if (direction == YM.agd) {
                        return 2;
                    }
                    if (direction == YM.P) {
                        return 0;
                    }
                    if (direction == YM.j) {
                        return 1;
                    }
                    break;
                }
                default: {
                    break;
                }
            }
            return 4;
        }
        /// <summary>
        /// The first non-null list among the parts absorbs the others and is stored under edge. If
        /// no part has a list, edge is mapped to null.
        /// </summary>
        public virtual void Xs(Kz[] parts, Kz edge) {
            su merged = null;
            for (int index = 0; index < parts.Length; index++) {
                su labels = (su) this.bur.D(parts[index]);
                if (labels == null) {
                    continue;
                }
                if (merged == null) {
                    merged = labels;
                    continue;
                }
                merged.W(labels);
            }
            bur.V(edge, merged);
        }
        public virtual void pY(Kz edge, Kwo[] first, Kwo[] second) {
            
        }
        public virtual void pj(Kz edge, Kwo[] first, Kwo[] second) {
            
        }
        private wo r(sH node) {
            return (wo) bus.D(node);
        }
        internal sealed partial class OJz : IComparer {

            public OJz() {
            }
            /// <summary>
            /// Orders labels by ascending J rank of their model; equal ranks compare as 0.
            /// </summary>
            public int Compare(object x, object y) {
                wo first = (wo) x;
                wo second = (wo) y;
                int firstRank = J(first.m);
                int secondRank = J(second.m);
                if (firstRank < secondRank) {
                    return -1;
                }
                if (firstRank > secondRank) {
                    return 1;
                }
                return 0;
            }
        }
        internal sealed class OJa : IComparer {
            private si values;
            private bool reverse;
            internal OJa(si values, bool reverse) {
                this.values = values;
                this.reverse = reverse;
            }
            /// <summary>
            /// Orders keys by values.f, ascending, or descending when reverse is set. A NaN value
            /// compares as 0 with everything.
            /// </summary>
            public int Compare(object x, object y) {
                double first = values.f(x);
                double second = values.f(y);
                if (first < second) {
                    return reverse ? 1 : -1;
                } else if (first > second) {
                    return reverse ? -1 : 1;
                }
                return 0;
            }
        }
    }
}
