/*
 * Keeps per-edge and per-node bookkeeping for an embedded graph, and lays out a graph one group of
 * nodes at a time. DUS stores one Vpl record per edge and one Vpj record per node, in two maps
 * taken from the graph in its constructor and handed back by X(). Face queries go to the DVq
 * object D, mostly through its zx view, and zx reaches xq(Dz) through the Vpy adapter. DUz keeps a
 * node-to-DUa map that DUS reads to sort each node's edges into inner and outer lists. DVM walks
 * DUN trees and calls a visitor on each node, and DVw numbers node groups, runs its base JC per
 * group, then places the groups in reverse order.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace B {
    internal sealed partial class DUS {
        /// <summary>
        /// The wa given to the constructor, used as a Graph to create edges, to iterate nodes and
        /// to size the bool array in sv(DUK, Dz).
        /// </summary>
        internal Graph y;
        /// <summary>
        /// Starts null and is set only through a(DVq); nearly every edge and face method
        /// dereferences it, so a(DVq) must run before them.
        /// </summary>
        internal DVq D;
        /// <summary>
        /// Gives each node its DUa record; xq(wG) and xq(Dz) compare one end's record with iv() of
        /// the other end's record.
        /// </summary>
        private DUz r;
        /// <summary>
        /// Node map from b.OQ(); tj fills it with one Vpj per node on first access.
        /// </summary>
        private wV G;
        /// <summary>
        /// Edge map from b.OE(); tD fills it with one Vpl per edge on first access.
        /// </summary>
        private wM byq;
        /// <summary>
        /// Vpy bound to this instance, handed to zx so that its calls land in xq(Dz).
        /// </summary>
        private readonly DGL byr;
        public DUS(wa b, DUz c) {
            byr = new Vpy(this);
            y = b;
            r = c;
            G = b.OQ();
            byq = b.OE();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public DVq l() {
            return D;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void a(DVq b) {
            D = b;
        }
        /// <summary>
        /// Passes the node map G to y.TG and the edge map byq to y.Tm, the same objects the
        /// constructor obtained from OQ and OE.
        /// </summary>
        public void X() {
            y.TG(G);
            y.Tm(byq);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public DUz e() {
            return r;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public Graph d() {
            return y;
        }
        public bool E(Dz b) {
            return D.Gj(b);
        }
        public void sy(Dz b, bool c) {
            ((zx)D).WT(b, c);
        }
        public DUK Y(Dz b) {
            return D.Gx(b);
        }
        public Dz tu(Dz b) {
            return ((zx)D).U(b);
        }
        public void sW(Dz b, Dz c) {
            D.A(b, c);
        }
        public DUi P() {
            return ((zx)D).Y();
        }
        /// <summary>
        /// Registers byr with zx, so that zx can reach xq(Dz) through Vpy.Ha.
        /// </summary>
        public void U() {
            ((zx)D).a(byr);
        }
        /// <summary>
        /// The object slot G of an edge record is shared by this setter, ss(Dz, Dz) and sW(Dz, wL).
        /// Each setter pairs the slot with its own flag (H, p or X), and each getter checks only
        /// that flag, so the last setter decides what the slot holds.
        /// </summary>
        public void sv(Dz b, wL c) {
            if (c == null) {
                sv(b, false);
            }
            else {
                sv(b, true);
            }
            tD(b).G = c;
        }
        /// <summary>
        /// When D.Gj(b) holds, the record of zx.U(b) is read instead of b's own; the slot is
        /// returned only while H is set, otherwise null.
        /// </summary>
        public wL tt(Dz b) {
            if (D.Gj(b)) {
                b = ((zx)D).U(b);
            }
            if (xo(b)) {
                return (wL)tD(b).G;
            } else {
                return null;
            }
        }
        public void sy(Dz b, Dz c) {
            tD(b).bys = c;
        }
        /// <summary>
        /// Uses the same redirection as tt and returns the edge stored by sy(Dz, Dz), or null on a
        /// fresh record.
        /// </summary>
        public Dz tl(Dz b) {
            if (D.Gj(b)) {
                b = ((zx)D).U(b);
            }
            return tD(b).bys;
        }
        /// <summary>
        /// Follows the edge stored with sy(Dz, Dz) and returns the list that sv(Dz, wL) stored on
        /// that edge. It returns null when no edge is stored or that edge's H flag is clear.
        /// </summary>
        public wL tk(Dz b) {
            if (D.Gj(b)) {
                b = ((zx)D).U(b);
            }
            Dz c = tl(b);
            if (c != null) {
                return tt(c);
            } else {
                return null;
            }
        }
        /// <summary>
        /// Reads the list cell stored by sv(Dz, Dj), steps once with P() and returns that cell's
        /// element. It returns null when no cell was stored or P() gives null; to does the same
        /// with R().
        /// </summary>
        public Dz tE(Dz b) {
            if (D.Gj(b)) {
                b = ((zx)D).U(b);
            }
            Dj c = tD(b).y;
            if (c != null) {
                c = c.P();
            }
            if (c != null) {
                return (Dz)c.l;
            } else {
                return null;
            }
        }
        public Dz to(Dz b) {
            if (D.Gj(b)) {
                b = ((zx)D).U(b);
            }
            Dj c = tD(b).y;
            if (c != null) {
                c = c.R();
            }
            if (c != null) {
                return (Dz)c.l;
            } else {
                return null;
            }
        }
        public void sv(Dz b, Dz c) {
            tD(b).s = c;
        }
        public Dz xx(Dz b) {
            if (D.Gj(b)) {
                b = ((zx)D).U(b);
            }
            return tD(b).s;
        }
        public void sv(Dz b, Dj c) {
            tD(b).y = c;
        }
        public Dj xa(Dz b) {
            return tD(b).y;
        }
        /// <summary>
        /// Creates a new edge between b.H and b.M through y.u, links it to b with D.A, passes it to
        /// D.Gd and returns it.
        /// </summary>
        public Dz tM(Dz b) {
            Dz c = ((zx)D).U(b);
            c = y.u(b.H, b.M);
            D.A(b, c);
            D.Gd(c);
            return c;
        }
        /// <summary>
        /// Picks b.H's inner list when b.H's DUa record equals iv() of b.M's record, and its outer
        /// list otherwise. It finds the cell holding zx.U(b) there and returns the edge in the cell
        /// that aO gives for it.
        /// </summary>
        public Dz xq(Dz b) {
            DVU c = r.a(b.H);
            DVU f = r.a(b.M);
            Dz g = ((zx)D).U(b);
            wL h;
            if (c == f.iv()) {
                h = xD(b.H);
            }
            else {
                h = xx(b.H);
            }
            Dz i = (Dz)h.aO(h.aU(g)).l;
            return i;
        }
        /// <summary>
        /// The five flags byt, O, w, N and R are only set to true by their setters; nothing in this
        /// class clears them, so they stay set for the life of the record.
        /// </summary>
        public void tV(Dz b) {
            tD(b).byt = true;
        }
        public bool xF(Dz b) {
            return tD(b).byt;
        }
        public void tF(Dz b) {
            tD(b).O = true;
        }
        public bool tI(Dz b) {
            return tD(b).O;
        }
        public void xN(Dz b) {
            tD(b).w = true;
        }
        public bool xk(Dz b) {
            return tD(b).w;
        }
        public void tn(Dz b) {
            tD(b).N = true;
        }
        public bool xD(Dz b) {
            return tD(b).N;
        }
        public void tg(Dz b) {
            tD(b).R = true;
        }
        public bool tw(Dz b) {
            return tD(b).R;
        }
        public void sv(Dz b, bool c) {
            tD(b).H = c;
        }
        public bool xo(Dz b) {
            return tD(b).H;
        }
        public void sW(Dz b, bool c) {
            tD(b).p = c;
        }
        public bool tb(Dz b) {
            return tD(b).p;
        }
        /// <summary>
        /// Stores an edge in the shared slot under flag p; sW(Dz, bool) can also set p directly
        /// without touching the slot.
        /// </summary>
        public void ss(Dz b, Dz c) {
            if (c == null) {
                tD(b).p = false;
            }
            else {
                tD(b).p = true;
            }
            tD(b).G = c;
        }
        public Dz xe(Dz b) {
            if (tD(b).p) {
                return (Dz)tD(b).G;
            } else {
                return null;
            }
        }
        public void ss(Dz b, bool c) {
            tD(b).X = c;
        }
        public bool tY(Dz b) {
            return tD(b).X;
        }
        public void sW(Dz b, wL c) {
            if (c == null) {
                tD(b).X = false;
            }
            else {
                tD(b).X = true;
            }
            tD(b).G = c;
        }
        public wL tc(Dz b) {
            if (tD(b).X) {
                return (wL)tD(b).G;
            } else {
                return null;
            }
        }
        /// <summary>
        /// Counter t starts at 0 on a new record. tq adds one, xT subtracts one and sv(Dz, int)
        /// overwrites it, with no lower bound.
        /// </summary>
        public void tq(Dz b) {
            tD(b).t++;
        }
        public void xT(Dz b) {
            tD(b).t--;
        }
        public void sv(Dz b, int c) {
            tD(b).t = c;
        }
        public int xp(Dz b) {
            return tD(b).t;
        }
        /// <summary>
        /// A miss creates and stores a new Vpl, so every getter returns false, null or 0 on a fresh
        /// edge, and a read alone also adds an entry to byq.
        /// </summary>
        private Vpl tD(Dz b) {
            Vpl c = (Vpl)byq.m(b);
            if (c == null) {
                c = Y();
                byq.m(b, c);
            }
            return c;
        }
        private Vpl Y() {
            return new Vpl();
        }
        public wL xx(wG b) {
            return tj(b).C;
        }
        public void sW(wG b, wL c) {
            tj(b).C = c;
        }
        public void sW(wG b, Dz c) {
            wL f = xx(b);
            f.Remove(c);
        }
        /// <summary>
        /// M and U differ only in calling g.d or g.C with f and the cell holding c in the outer
        /// list. Je makes the same g.d call as M and then removes c; V, E and K do the same on the
        /// inner list.
        /// </summary>
        public void M(wG b, Dz c, Dz f) {
            wL g = xx(b);
            g.d(f, g.aU(c));
        }
        public void U(wG b, Dz c, Dz f) {
            wL g = xx(b);
            g.C(f, g.aU(c));
        }
        public void Je(wG b, Dz c, Dz f) {
            wL g = xx(b);
            g.d(f, g.aU(c));
            g.Remove(c);
        }
        public wL xD(wG b) {
            return tj(b).y;
        }
        public void sv(wG b, wL c) {
            tj(b).y = c;
        }
        public void sv(wG b, Dz c) {
            wL f = xD(b);
            f.Remove(c);
        }
        public void V(wG b, Dz c, Dz f) {
            wL g = xD(b);
            g.d(f, g.aU(c));
        }
        public void E(wG b, Dz c, Dz f) {
            wL g = xD(b);
            g.C(f, g.aU(c));
        }
        public void K(wG b, Dz c, Dz f) {
            wL g = xD(b);
            g.d(f, g.aU(c));
            g.Remove(c);
        }
        /// <summary>
        /// Node state G is 0 on creation, 1 after xk and 2 after xT. xp, xF and xe test these three
        /// values, and xa returns the raw number.
        /// </summary>
        public void xk(wG b) {
            tj(b).G = 1;
        }
        public bool xF(wG b) {
            return tj(b).G == 1;
        }
        public bool xp(wG b) {
            return tj(b).G == 0;
        }
        public void xT(wG b) {
            tj(b).G = 2;
        }
        public bool xe(wG b) {
            return tj(b).G == 2;
        }
        public int xa(wG b) {
            return tj(b).G;
        }
        public void sy(wG b, wL c) {
            tj(b).U = c;
        }
        public wL xo(wG b) {
            return tj(b).U;
        }
        /// <summary>
        /// A new node record starts with empty inner and outer lists, state 0 and no U list. xx and
        /// xD therefore return an empty list, not null, unless a list was replaced through sW(wG,
        /// wL) or sv(wG, wL).
        /// </summary>
        private Vpj tj(wG b) {
            Vpj c = (Vpj)G.m(b);
            if (c == null) {
                c = new Vpj();
                c.y = new wL();
                c.C = new wL();
                c.G = 0;
                c.U = null;
                G.m(b, c);
            }
            return c;
        }
        /// <summary>
        /// Rebuilds the inner and outer lists of every node from its current edges.
        /// </summary>
        public void E() {
            wU b = y.OT();
            while (b.C) {
                xq(b.f);
                b.T();
            }
        }
        /// <summary>
        /// Both lists are cleared first, so repeated calls don't duplicate edges. An edge of b.rY()
        /// goes to the inner list when b's DUa record equals iv() of its H node's record, otherwise
        /// to the outer list, in the order rY yields them.
        /// </summary>
        public void xq(wG b) {
            wL c = xx(b);
            c.Clear();
            wL f = xD(b);
            f.Clear();
            wD g = b.rY();
            while (g.C) {
                wG h = g.b.H;
                DVU i = r.a(h);
                DVU j = r.a(b);
                if (j == i.iv()) {
                    f.X(g.b);
                }
                else {
                    c.X(g.b);
                }
                g.T();
            }
        }
        public void tl() {
            wU b = y.OT();
            while (b.C) {
                xN(b.f);
                b.T();
            }
        }
        /// <summary>
        /// Joins the inner list and then the outer list into one list, and gives b.uN a Vpz
        /// comparer over it, so edges compare by their index there. With inner [e1, e2] and outer
        /// [e3], comparing e3 with e1 calls DC.X(2, 0).
        /// </summary>
        public void xN(wG b) {
            wL c = new wL();
            c.G(xD(b).h());
            c.G(xx(b).h());
            b.uN(new Vpz(c));
        }
        /// <summary>
        /// Removes face b from D.M, then builds two new faces with zx.Jq, one from c and one from
        /// tu(c). Both calls share a single bool array of y.V entries, so what the first call
        /// writes into it is seen by the second.
        /// </summary>
        public DUK[] sv(DUK b, Dz c) {
            D.M.Remove(b);
            DUK[] f = new DUK[2];
            bool[] g = new bool[y.V];
            f[0] = ((zx)D).Jq(c, byr, g);
            f[1] = ((zx)D).Jq(tu(c), byr, g);
            return f;
        }
        /// <summary>
        /// Uses c, or tu(c) when c.H is f, and finds it in f's outer list. j is tu of the edge one
        /// aO step further, and k is the edge two more aO steps on.
        /// </summary>
        public DUK[] Je(DUK b, Dz c, wG f) {
            Dz g = c;
            if (c.H == f) {
                g = tu(c);
            }
            wL h = xx(f);
            Dj i = h.aU(g);
            i = h.aO(i);
            Dz j = tu((Dz)i.l);
            i = h.aO(h.aO(i));
            Dz k = (Dz)i.l;
            Dz m = null;
            // The scan stops at the first edge of b whose M equals k.H and whose H equals j.M.
            // Without a match, m keeps the last edge visited, and the message is printed only when
            // b yielded no edge.
            wD n = b.h();
            while (n.C) {
                m = n.b;
                if (m.M == k.H && m.H == j.M) {
                    break;
                }
                n.T();
            }
            if (m == null) {
                System.Console.Error.WriteLine("Error in splitFace!");
            }
            // A new face o is made from tu(m) and filled with m, j and k. j and k are pointed at o
            // through WT, and then b is removed and rebuilt through sv(b, c).
            m = tu(m);
            DUK o = Y(m);
            o.g(m, j, k);
            ((zx)D).WT(j, o);
            ((zx)D).WT(k, o);
            return sv(b, c);
        }
        /// <summary>
        /// Prints each node followed by the edges of its rY().
        /// </summary>
        public void tt() {
            wU b = y.OT();
            while (b.C) {
                wG c = b.f;
                System.Console.Out.WriteLine("\nNode [" + c + "]: ");
                wD f = c.rY();
                while (f.C) {
                    System.Console.Out.WriteLine("\t" + f.b);
                    f.T();
                }
                b.T();
            }
        }
        /// <summary>
        /// Prints each node's inner and outer lists, with each edge beside the edge that tl gives
        /// for it.
        /// </summary>
        public void ta() {
            System.Console.Out.WriteLine("\nEdgeorders: \n-----------");
            wU b = y.OT();
            while (b.C) {
                wG c = b.f;
                System.Console.Out.WriteLine("\nNode [" + c + "]: ");
                System.Console.Out.WriteLine("Inner edges: ");
                tx(xD(c));
                System.Console.Out.WriteLine("Outer edges: ");
                tx(xx(c));
                b.T();
            }
        }
        public void tk() {
            wU b = y.OT();
            while (b.C) {
                wG c = b.f;
                System.Console.Out.WriteLine("\nNode [" + c + "]: ");
                System.Console.Out.WriteLine("Outedges: ");
                wD f = c.rY();
                while (f.C) {
                    System.Console.Out.WriteLine("\t" + f.b + "\t" + tl(f.b));
                    f.T();
                }
                b.T();
            }
        }
        private void tx(wL b) {
            wD c = b.h();
            while (c.C) {
                System.Console.Out.WriteLine(c.b + "\t" + tl(c.b));
                c.T();
            }
        }
        /// <summary>
        /// Prints every face that zx.Y() yields, one per line, through hd().
        /// </summary>
        public void tg() {
            System.Console.Out.WriteLine("\nFaces: \n------");
            DUi b = ((zx)D).Y();
            while (b.C) {
                System.Console.Out.WriteLine(b.hd());
                b.T();
            }
        }
        /// <summary>
        /// Adapter that lets zx call xq(Dz) on the owning DUS.
        /// </summary>
        private sealed class Vpy : DGL {
            private readonly DUS q;
            public Vpy(DUS b) {
                q = b;
            }
            public Dz Ha(Dz b) {
                return q.xq(b);
            }
        }
        /// <summary>
        /// Per-edge record; G is the slot shared by the wL and Dz setters, so its readers cast it
        /// according to the flag that guards them.
        /// </summary>
        private sealed class Vpl : zx.VAm {
            internal object G;
            internal Dz bys;
            internal Dz s;
            internal Dj y;
            internal bool byt;
            internal bool O;
            internal bool w;
            internal bool N;
            internal bool R;
            internal bool H;
            internal bool p;
            internal bool X;
            internal int t;
        }
        /// <summary>
        /// Per-node record: G is the 0/1/2 state, y the inner list, C the outer list and U an extra
        /// list set by sy(wG, wL).
        /// </summary>
        private sealed class Vpj {
            internal int G;
            internal wL y;
            internal wL C;
            internal wL U;
        }
        internal sealed partial class Vpz : System.Collections.IComparer {
            internal Vpz(wL b) {
                G = b;
            }
            public int Compare(object b, object c) {
                Dz f = (Dz)b;
                Dz g = (Dz)c;
                return DC.X(G.IndexOf(f), G.IndexOf(g));
            }
        }
    }
    /// <summary>
    /// Keeps a DUa record per node in the map G created in the constructor; a(wG) looks records up
    /// by node.
    /// </summary>
    internal sealed class DUz : DVa {
        protected Graph i;
        protected wS G;
        public DUz() {
            G = new UM();
        }
        public DUz(Graph b) : this() {
            a(b);
        }
        public void f() {
        }
        public DUa sC(DUa b, wG c) {
            return t(b, null, c);
        }
        /// <summary>
        /// The new DUa is registered under d only when d is non-null, so a(d) finds it later. With
        /// d null it is reachable only through the returned value.
        /// </summary>
        public DUa t(DUa b, Dx c, wG d) {
            DUa e = new DUa(b, c, d);
            if (d != null) {
                sC(d, e);
            }
            return e;
        }
        public void l() {
            y = null;
        }
        public void j() {
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void a(Graph b) {
            i = b;
        }
        /// <summary>
        /// A null argument gives the inherited y a fresh, unregistered DUa built from all-null
        /// arguments.
        /// </summary>
        public void xR(DUa b) {
            if (b == null) {
                y = t(null, null, null);
            }
            else {
                y = b;
            }
        }
        public void sC(wG b, DUa c) {
            G.T(b, c);
        }
        public DUa a(wG b) {
            return (DUa)G.JB(b);
        }
        public wG a(DUa b) {
            return b.a();
        }
        public override string ToString() {
            return DVF.j(this);
        }
        /// <summary>
        /// m() steps the cursor on; a node whose x is not null is kept, every other node is removed
        /// through b.C().
        /// </summary>
        public void X() {
            wq b = ((wi)G.JJ()).B();
            while (b.M) {
                wG c = (wG)b.m();
                if (c.x != null) {
                    continue;
                }
                b.C();
            }
        }
    }
    /// <summary>
    /// Three ways to visit the DUN nodes reachable through it() from a start node, calling a.xH on
    /// each node as it is reached.
    /// </summary>
    internal sealed class DVM {
        /// <summary>
        /// Works through a Dx, adding with X and taking with H. P differs only in adding with d,
        /// which changes which pending node comes next.
        /// </summary>
        public static void t(DUC a, DUN b) {
            Dx c = new Dx();
            c.X(b);
            DUN d;
            while (!c.A) {
                d = (DUN)c.H();
                a.xH(d);
                Dq e = d.it();
                while (e.C) {
                    c.X((DUN)e.M);
                    e.T();
                }
            }
        }
        public static void E(DUC a, DVD b) {
            P(a, b.gy());
        }
        public static void P(DUC a, DUN b) {
            Dx c = new Dx();
            c.d(b);
            DUN d;
            while (!c.A) {
                d = (DUN)c.H();
                a.xH(d);
                Dq e = d.it();
                while (e.C) {
                    c.d((DUN)e.M);
                    e.T();
                }
            }
        }
        /// <summary>
        /// Recursive: each child subtree is visited before its node, so the start node comes last.
        /// For root r with children a and b, and c under a, the order is c, a, b, r.
        /// </summary>
        public static void l(DUC a, DUN b) {
            Dq c = b.it();
            while (c.C) {
                DUN d = (DUN)c.M;
                l(a, d);
                c.T();
            }
            a.xH(b);
        }
        public static void A(DUC a, DVD b) {
            l(a, b.gy());
        }
    }
    public class DVw : RK {
        private Ga i;
        private iN l;
        public DVw(Uz b) : base(b) {
            l = new iN();
        }
        public DVw() {
            l = new iN();
        }

        /// <summary>
        /// Delegates unchanged to the base class.
        /// </summary>
        public override bool Js(wa b) {
            return base.Js(b);
        }

        /// <summary>
        /// Sets every node's group to -1 in c, then calls X for group k on each node of h that
        /// passes i.P, i.Yl(m).A and i.YF(m).A. k advances only when X assigned at least one node,
        /// and a last X call from null takes what remains. For example, two qualifying nodes plus a
        /// non-empty final call return 3.
        /// </summary>
        protected virtual int M(wa b, wV c) {
            ww h = i.U(i.C);
            ((Dx)h).U();
            wU j = b.OT();
            while (j.C) {
                c.q(j.f, -1);
                j.T();
            }
            int k = 0;
            wU l = h.l();
            while (l.C) {
                wG m = l.f;
                // && stops at the first false test, so X, which writes group numbers, runs only
                // for nodes that pass the three checks.
                if (i.P(m) && i.Yl(m).A && i.YF(m).A && X(b, m, c, k) > 0) {
                    k++;
                }
                l.T();
            }
            if (X(b, null, c, k) > 0) {
                k++;
            }
            return k;
        }
        /// <summary>
        /// Gives group j to each unassigned node in i.E(c), and descends into it when i.P holds. A
        /// node that already has a group is skipped together with everything below it. Returns how
        /// many nodes were assigned.
        /// </summary>
        internal virtual int X(Graph b, wG c, wV h, int j) {
            int k = 0;
            wU l = i.E(c).l();
            while (l.C) {
                wG m = l.f;
                if (h.q(m) < 0) {
                    h.q(m, j);
                    k++;
                    if (i.P(m)) {
                        k += X(b, m, h, j);
                    }
                }
                l.T();
            }
            return k;
        }
        public override void JC(wa b) {
            if (((Graph)b).D) {
                return;
            }
            // c is the inherited e, used as the snapping step; a value of zero or less turns
            // snapping off.
            double c = e;
            i = new Ga((Graph)b);
            // ((RK)this).l reads the base class's field l, which this class's own field l hides.
            l.i = ((RK)this).l;
            wV h = b.OQ();
            int j = M(b, h);
            ww[] k = new ww[j];
            wL[] m = new wL[j];
            DP[] o = new DP[j];
            wG[] p = new wG[j];
            int q = 0;
            while (q < j) {
                k[q] = new ww();
                m[q] = new wL();
                q++;
            }
            // Each edge joins the group of its M node, even when its H node is in another group.
            // Every edge and then every node is passed to b.Bm.
            wD r = b.OI();
            while (r.C) {
                Dz s = r.b;
                m[h.q(s.M)].Add(s);
                b.Bm(s);
                r.T();
            }
            wU v = b.OT();
            while (v.C) {
                wG w = v.f;
                k[h.q(w)].Add(w);
                b.Bm(v.f);
                v.T();
            }
            // For each group in turn, its nodes and edges are passed to b.BH and the base layout
            // runs. The first node whose i.X value lies in a later group is kept as p[x]; no later
            // group exists for x = j - 1, so p[j - 1] stays null.
            int x = 0;
            while (x < j) {
                wU z = k[x].l();
                while (z.C) {
                    b.BH(z.f);
                    z.T();
                }
                wD aa = m[x].h();
                while (aa.C) {
                    b.BH(aa.b);
                    aa.T();
                }
                base.JC(b);
                wU ab = b.OT();
                while (ab.C) {
                    wG ac = i.X(ab.f);
                    if (ac != null && h.q(ac) > x) {
                        p[x] = ac;
                        break;
                    }
                    ab.T();
                }
                if (p[x] != null) {
                    wt ad = b.BR();
                    Db ae = l.e(b, p[x], i.E(p[x]));
                    // af is wF.Lo(ae.D / c) * c minus ae.D. If wF.Lo(2.3) gave 2, then c = 10 and
                    // ae.D = 23 would give af = -3, so U drops by 6 and L grows by 6. A positive
                    // af only grows L, and ag does the same with O and d. With c at zero or less
                    // both are 0 and the box is unchanged.
                    double af = c > 0 ? wF.Lo(ae.D / c) * c - ae.D : 0;
                    double ag = c > 0 ? wF.Lo(ae.s / c) * c - ae.s : 0;
                    if (af < 0) {
                        ae.G(ae.U + 2 * af, ae.O, ae.L - 2 * af, ae.d);
                    } else {
                        ae.G(ae.U, ae.O, ae.L + 2 * af, ae.d);
                    }
                    if (ag < 0) {
                        ae.G(ae.U, ae.O + 2 * ag, ae.L, ae.d - 2 * ag);
                    } else {
                        ae.G(ae.U, ae.O, ae.L, ae.d + 2 * ag);
                    }
                    // Saves the adjusted corner with ad.t and ad.m for later placement, then
                    // passes p[x] with the adjusted L and d to b.Y.
                    o[x] = new DP(ae.U, ae.O, ad.t, ad.m);
                    b.Y(p[x], ae.L, ae.d);
                }
                // This group's edges and then its nodes go back to b.Bm before the next group is
                // processed.
                wD ah = m[x].h();
                while (ah.C) {
                    b.Bm(ah.b);
                    ah.T();
                }
                wU aj = k[x].l();
                while (aj.C) {
                    b.Bm(aj.f);
                    aj.T();
                }
                x++;
            }
            // After all groups are done, every node and then every edge of every group is passed
            // to b.BH.
            int ak = 0;
            while (ak < j) {
                wU al = k[ak].l();
                while (al.C) {
                    b.BH(al.f);
                    al.T();
                }
                ak++;
            }
            int am = 0;
            while (am < j) {
                wD an = m[am].h();
                while (an.C) {
                    b.BH(an.b);
                    an.T();
                }
                am++;
            }
            // Groups are placed from j - 2 down to 0, skipping the last group, which has no p
            // entry. Without snapping, E gets ar's position from b.oo; otherwise ar's offset from
            // the saved corner is first snapped to a multiple of c.
            if (c <= 0) {
                int ao = j - 2;
                while (ao >= 0) {
                    wG ap = p[ao];
                    E(b, k[ao], m[ao], b.oo(ap), o[ao]);
                    ao--;
                }
            } else {
                int aq = j - 2;
                while (aq >= 0) {
                    wG ar = p[aq];
                    double @as = wF.Lo((b.f(ar) - o[aq].U) / c) * c;
                    double at = wF.Lo((b.oP(ar) - o[aq].Q) / c) * c;
                    double au = o[aq].U + @as;
                    double av = o[aq].Q + at;
                    E(b, k[aq], m[aq], new DV(au, av), o[aq]);
                    aq--;
                }
            }
            // Calls i.h() and passes the group map h back to b.TG.
            i.h();
            b.TG(h);
        }
    }
}
