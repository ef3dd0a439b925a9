/*
 * Builds a rooted tree over graph nodes and keeps per-edge and per-node working data for a layout
 * pass, then drives that pass. YdK pairs a graph node with a place in the tree, and Yds maps graph
 * nodes to those tree nodes. Ydd stores edge records in map C and node records in map P, created
 * on first access. Its vn splits each node's edges into inner and outer lists by tree parenthood,
 * and vC sorts adjacency by those lists. Ydw.Ou sets the structure R, runs a subgraph algorithm,
 * fills the lists, runs the later steps, and copies edge data back onto each original edge.
 */
namespace r
{
	using System;

	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;


	/// <summary> Rooted tree organizes an undirected tree into a structure.
	/// 
	/// Each node in the tree has a corresponding RootedTreeNode
	/// and vice versa. The RootedTreeNodes are linked together in such a way
	/// that exactly one of them is the root node, and each
	/// node has a reference to its parent and children.
	/// 
	/// </summary>
	internal sealed class YdK : YdC
	{
		/// <summary>
		/// The graph node this tree node stands for; it is null when built through the
		/// parameterless constructor.
		/// </summary>
		protected tK T;

		/// <summary> Create a new <code>RootedTreeNode</code>
		/// 
		/// </summary>
		public YdK():this(null, null, null)
		{
		}

		/// <summary>
		/// Parent and geometry go to the base YdC; only the graph node is kept in this class.
		/// </summary>
		public YdK(YdK parent, YR geomNode, tK node):base(parent, geomNode)
		{
			this.T = node;
		}

		public tK a()
		{
			return T;
		}

		public void a(tK node)
		{
			this.T = node;
		}

		public override System.String ToString()
		{
			// The text holds the node T and the depth B inherited from the base.
			return Vf.L(new System.Object[] { "\n\nNode: ", this.T, "\nDepth: ", B }, 159, 233);
		}

		/// <summary>
		/// Returns value as a double only when the two characters XOR to 115, otherwise a fixed
		/// constant; for example first 'a' (97) and second (char)18 give 97 ^ 18 = 115, so value is
		/// returned.
		/// </summary>
		internal static double Y(int value, char first, char second)
		{
			if ((first ^ second) == 115)
			{
				return System.Convert.ToDouble(value);
			}
			return 0.5311317392737696d;
		}
	}

    internal sealed partial class Ydd
    {
        /// <summary>
        /// Graph whose nodes and edges this store describes; P and C are allocated from it.
        /// </summary>
        internal Graph r;

        /// <summary>
        /// Structure that redirects edges (ut/ur) and answers face queries; several methods cast it
        /// to YYB and throw InvalidCastException when it is another YdU.
        /// </summary>
        internal YdU R;
        /// <summary>
        /// Tree that maps graph nodes to YdK nodes; vn uses it to decide which edges are inner.
        /// </summary>
        private Yds u;
        /// <summary>
        /// Node map holding one qsT record per node, created lazily by XX.
        /// </summary>
        private tN P;
        /// <summary>
        /// Edge map holding one qsJ record per edge, created lazily by Xv.
        /// </summary>
        private tL C;
        /// <summary>
        /// Helper handed to YYB calls so they can reach this store's vn.
        /// </summary>
        private readonly YsG bzw;

        /// <summary>
        /// Allocates the node map P and edge map C from the graph; V must later give both back to
        /// the same graph.
        /// </summary>
        public Ydd(tx g, Yds t)
        {
            bzw = new RoutingSkeletonCloner(this);
            r = g;
            u = t;
            P = g.xm();
            C = g.xY();
        }

        public YdU l()
        {
            return R;
        }

        public void a(YdU value)
        {
            R = value;
        }

        /// <summary>
        /// Deregister the maps which have been registered in the constructor;
        /// </summary>
        public void V()
        {
            // Call only when the store is no longer needed, since every per-edge and per-node
            // accessor reads these maps.
            r.Pr(P);
            r.PE(C);
        }

        public Yds e()
        {
            return u;
        }

        public Graph d()
        {
            return r;
        }

        /// <summary>
        /// True when R redirects m; the redirecting readers below then use the record of R.ur(m)
        /// instead of m's own.
        /// </summary>
        public bool vi(Yz m)
        {
            return R.ut(m);
        }

        public void hZ(Yz m, bool b)
        {
            ((YYB) R).OF(m, b);
        }

        public YKo vw(Yz m)
        {
            return R.uu(m);
        }

        public Yz vS(Yz m)
        {
            return R.ur(m);
        }

        public void LP(Yz m, Yz x)
        {
            R.H(m, x);
        }

        public YKx pc()
        {
            return ((YYB) R).w();
        }

        public void pp()
        {
            ((YYB) R).a(bzw);
        }

        /// <summary>
        /// D is one slot shared by this method, Lk(Yz, Yz) and LP(Yz, td); the last write wins, and
        /// each reader returns D only while its own flag (w, Q or R) is set.
        /// </summary>
        public void LQ(Yz m, td t)
        {
            if (t == null)
            {
                LQ(m, false);
            }
            else
            {
                LQ(m, true);
            }
            Xv(m).D = t;
        }

        /// <summary>
        /// Redirects m through R first, so a list stored on the counterpart edge is also found from
        /// m.
        /// </summary>
        public td vU(Yz m)
        {
            if (R.ut(m))
            {
                m = R.ur(m);
            }
            if (vA(m))
            {
                return (td) Xv(m).D;
            }
            return null;
        }

        /// <summary>
        /// Writes to m's own record without redirection, while vc reads through R.ur; set the
        /// partner on the counterpart edge if redirected edges must see it.
        /// </summary>
        public void hZ(Yz m, Yz tk)
        {
            Xv(m).A = tk;
        }

        public Yz vc(Yz m)
        {
            if (R.ut(m))
            {
                m = R.ur(m);
            }
            return Xv(m).A;
        }

        /// <summary>
        /// Reads the partner of m and returns the list stored on that partner, or null when m has
        /// no partner.
        /// </summary>
        public td vt(Yz m)
        {
            if (R.ut(m))
            {
                m = R.ur(m);
            }
            Yz partner = vc(m);
            if (partner == null)
            {
                return null;
            }
            return vU(partner);
        }

        /// <summary>
        /// Follows m's cell C to its W() neighbour and returns that neighbour's Y as an edge; null
        /// when m has no cell or the cell has no W() neighbour.
        /// </summary>
        public Yz va(Yz m)
        {
            if (R.ut(m))
            {
                m = R.ur(m);
            }
            Ys cell = Xv(m).C;
            if (cell == null)
            {
                return null;
            }
            Ys w = cell.W();
            if (w == null)
            {
                return null;
            }
            return (Yz) w.Y;
        }

        /// <summary>
        /// Same as va but through the cell's M() neighbour.
        /// </summary>
        public Yz vp(Yz m)
        {
            if (R.ut(m))
            {
                m = R.ur(m);
            }
            Ys cell = Xv(m).C;
            if (cell == null)
            {
                return null;
            }
            Ys m2 = cell.M();
            if (m2 == null)
            {
                return null;
            }
            return (Yz) m2.Y;
        }

        public void LQ(Yz m, Yz tk)
        {
            Xv(m).H = tk;
        }

        public Yz vR(Yz m)
        {
            if (R.ut(m))
            {
                m = R.ur(m);
            }
            return Xv(m).H;
        }

        public void LQ(Yz m, Ys a)
        {
            Xv(m).C = a;
        }

        /// <summary>
        /// Unlike most readers here, this one does not redirect m through R.
        /// </summary>
        public Ys vI(Yz m)
        {
            return Xv(m).C;
        }

        /// <summary>
        /// Flags v, t, K, X and p are only ever set here, never cleared by this class.
        /// </summary>
        public void vf(Yz m)
        {
            Xv(m).v = true;
        }

        public bool vd(Yz m)
        {
            return Xv(m).v;
        }

        public void vD(Yz m)
        {
            Xv(m).t = true;
        }

        public bool vb(Yz m)
        {
            return Xv(m).t;
        }

        public void vC(Yz m)
        {
            Xv(m).K = true;
        }

        public bool vv(Yz m)
        {
            return Xv(m).K;
        }

        public void vm(Yz m)
        {
            Xv(m).X = true;
        }

        public bool vW(Yz m)
        {
            return Xv(m).X;
        }

        public void vJ(Yz m)
        {
            Xv(m).p = true;
        }

        public bool vG(Yz m)
        {
            return Xv(m).p;
        }

        public void LQ(Yz m, bool p)
        {
            Xv(m).w = p;
        }

        public bool vA(Yz m)
        {
            return Xv(m).w;
        }

        public void LP(Yz m, bool p)
        {
            Xv(m).Q = p;
        }

        public bool vY(Yz m)
        {
            return Xv(m).Q;
        }

        public void Lk(Yz m, Yz s)
        {
            if (s == null)
            {
                Xv(m).Q = false;
            }
            else
            {
                Xv(m).Q = true;
            }
            Xv(m).D = s;
        }

        public Yz vy(Yz m)
        {
            if (!Xv(m).Q)
            {
                return null;
            }
            return (Yz) Xv(m).D;
        }

        public void Lk(Yz m, bool p)
        {
            Xv(m).R = p;
        }

        public bool vl(Yz m)
        {
            return Xv(m).R;
        }

        public void LP(Yz m, td t)
        {
            if (t == null)
            {
                Xv(m).R = false;
            }
            else
            {
                Xv(m).R = true;
            }
            Xv(m).D = t;
        }

        public td vz(Yz m)
        {
            if (!Xv(m).R)
            {
                return null;
            }
            return (td) Xv(m).D;
        }

        /// <summary>
        /// N is a plain counter: XQ adds one, vX subtracts one, LQ overwrites it, with no bounds
        /// check.
        /// </summary>
        public void XQ(Yz m)
        {
            Xv(m).N++;
        }

        public void vX(Yz m)
        {
            Xv(m).N--;
        }

        public void LQ(Yz m, int i)
        {
            Xv(m).N = i;
        }

        public int vF(Yz m)
        {
            return Xv(m).N;
        }

        /// <summary>
        /// Every reader goes through here, so even a read creates a record; an unseen edge reads as
        /// false, null and 0.
        /// </summary>
        private qsJ Xv(Yz m)
        {
            var nodeToCycNodeInfo = (qsJ) C.g(m);
            if (nodeToCycNodeInfo == null)
            {
                nodeToCycNodeInfo = pW();
                C.g(m, nodeToCycNodeInfo);
            }
            return nodeToCycNodeInfo;
        }

        private qsJ pW()
        {
            return new qsJ();
        }

        /// <summary>
        /// Per-node lists: bzx holds the outer edges and C the inner edges, both filled by vn.
        /// </summary>
        public td vR(tK q)
        {
            return XX(q).bzx;
        }

        public void LP(tK q, td n)
        {
            XX(q).bzx = n;
        }

        public void LP(tK q, Yz w)
        {
            td outerEdges = vR(q);
            outerEdges.Remove(w);
        }

        /// <summary>
        /// Inserts v relative to w's current position in the outer list using R; D does the same
        /// using h.
        /// </summary>
        public void B(tK q, Yz w, Yz v)
        {
            td outerEdges = vR(q);
            outerEdges.R(v, outerEdges.Gj(w));
        }

        public void D(tK q, Yz w, Yz v)
        {
            td outerEdges = vR(q);
            outerEdges.h(v, outerEdges.Gj(w));
        }

        /// <summary>
        /// Inserts v at w's position and then removes w, so v takes w's place in the outer list.
        /// </summary>
        public void kM(tK q, Yz w, Yz v)
        {
            td outerEdges = vR(q);
            outerEdges.R(v, outerEdges.Gj(w));
            outerEdges.Remove(w);
        }

        public td vW(tK q)
        {
            return XX(q).C;
        }

        public void LQ(tK q, td n)
        {
            XX(q).C = n;
        }

        public void LQ(tK q, Yz w)
        {
            td innerEdges = vW(q);
            innerEdges.Remove(w);
        }

        public void Y(tK q, Yz w, Yz v)
        {
            td innerEdges = vW(q);
            innerEdges.R(v, innerEdges.Gj(w));
        }

        public void G(tK q, Yz w, Yz v)
        {
            td innerEdges = vW(q);
            innerEdges.h(v, innerEdges.Gj(w));
        }

        /// <summary>
        /// Inner-list counterpart of kM: v takes w's place.
        /// </summary>
        public void V(tK q, Yz w, Yz v)
        {
            td innerEdges = vW(q);
            innerEdges.R(v, innerEdges.Gj(w));
            innerEdges.Remove(w);
        }

        /// <summary>
        /// Node state a: 0 on creation, 1 after vv, 2 after vX; vF, vd and vy test for 0, 1 and 2.
        /// </summary>
        public void vv(tK q)
        {
            XX(q).a = 1;
        }

        public bool vd(tK q)
        {
            return XX(q).a == 1;
        }

        public bool vF(tK q)
        {
            return XX(q).a == 0;
        }

        public void vX(tK q)
        {
            XX(q).a = 2;
        }

        public bool vy(tK q)
        {
            return XX(q).a == 2;
        }

        public int vI(tK q)
        {
            return XX(q).a;
        }

        public void hZ(tK q, td n)
        {
            XX(q).T = n;
        }

        public td vA(tK q)
        {
            return XX(q).T;
        }

        /// <summary>
        /// A new record starts with empty inner and outer lists, state 0 and no T list.
        /// </summary>
        private qsT XX(tK q)
        {
            var g = (qsT) P.g(q);
            if (g == null)
            {
                g = new qsT();
                g.C = new td();
                g.bzx = new td();
                g.a = 0;
                g.T = null;
                P.g(q, g);
            }
            return g;
        }

        /// <summary>
        /// Rebuilds the inner and outer lists of every node in the graph.
        /// </summary>
        public void pR()
        {
            var qN = r.xh();
            for (; qN.I;)
            {
                vn(qN.J);
                qN.X();
            }
        }

        /// <summary>
        /// Rebuilds both lists of n from its SI() edges; the target of every such edge must have a
        /// tree node in u, or iv() is called on null.
        /// </summary>
        public void vn(tK n)
        {
            td outerEdges = vR(n);
            outerEdges.Clear();
            td innerEdges = vW(n);
            innerEdges.Clear();
            tY qd = n.SI();
            for (; qd.I;)
            {
                tK targetNode = qd.C.S;
                YdC geomNode = u.a(targetNode);
                YdC geomNode2 = u.a(n);
                // An edge is inner when n's tree node is the parent of the target's tree node; for
                // example, with tree A over B, edge A to B is inner for A, and edge B to A is
                // outer for B.
                if (geomNode2 == geomNode.iv())
                {
                    innerEdges.q(qd.C);
                }
                else
                {
                    outerEdges.q(qd.C);
                }
                qd.X();
            }
        }

        public void pD()
        {
            var qN = r.xh();
            for (; qN.I;)
            {
                vC(qN.J);
                qN.X();
            }
        }

        /// <summary>
        /// Orders q's adjacency by one combined list, inner edges first and then outer; with inner
        /// [e1, e2] and outer [e3] the order becomes e1, e2, e3.
        /// </summary>
        public void vC(tK q)
        {
            td td = new td();
            td.P(vW(q).t());
            td.P(vR(q).t());
            q.nn(new qsD(td));
        }

        /// <summary>
        /// Removes sm from R.o and builds two results with kA, one from m and one from its
        /// counterpart vS(m); both calls share the mark array tm, sized to r.d.
        /// </summary>
        public YKo[] LQ(YKo sm, Yz m)
        {
            R.o.Remove(sm);
            YKo[] yKo3 = new YKo[2];
            bool[] tm = new bool[r.d];
            yKo3[0] = ((YYB) R).kA(m, bzw, tm);
            yKo3[1] = ((YYB) R).kA(vS(m), bzw, tm);
            return yKo3;
        }

        // Prints the outgoing edges of all nodes.
        public void pB()
        {
            var qN = r.xh();
            while (qN.I)
            {
                tK j = qN.J;
                Ki.PV.a(Vf.C(285, 363), YiC.i<object, object, object>("\nNode [", j, "]: ", 'Ǭ', 439), 43, 94);
                tY j0 = j.SI();
                for (; j0.I;)
                {
                    Vf.C(289, 343).WriteLine("\t" + j0.C);
                    j0.X();
                }
                qN.X();
            }
        }

        // Prints the inner and outer edge lists of all nodes.
        public void pO()
        {
            Ki.PV.a(Vf.C(660, 738), "\nEdgeorders: \n-----------", 307, 326);
            var qN = r.xh();
            while (qN.I)
            {
                tK j = qN.J;
                Ki.PV.a(Vf.C(747, 669), YiC.i<object, object, object>("\nNode [", j, "]: ", 'ø', 163), 156, 233);
                Vf.C(716, 698).WriteLine("Inner edges: ");
                Xi(vW(j));
                System.Console.Out.WriteLine("Outer edges: ");
                Xi(vR(j));
                qN.X();
            }
        }

        public void pM()
        {
            var qN = r.xh();
            while (qN.I)
            {
                tK n = qN.J;
                Ki.PV.a(Vf.C(690, 708), YiC.i<object, object, object>("\nNode [", n, "]: ", '\r', 86), 894, 779);
                Ki.PV.a(Vf.C(554, 604), "Outedges: ", 190, 203);
                tY d = n.SI();
                for (; d.I;)
                {
                    // Each edge is printed next to its partner as read by vc.
                    Vf.C(159, 233).WriteLine("\t" + d.C + "\t" + vc(d.C));
                    d.X();
                }
                qN.X();
            }
        }

        /// <summary>
        /// Prints each edge of the list with its partner read through vc.
        /// </summary>
        private void Xi(td n)
        {
            tY t = n.t();
            while (t.I)
            {
                Vf.C(159, 233).WriteLine(YiC.i<object, object, object>(t.C, "\t", vc(t.C), 'Ŀ', 356));
                t.X();
            }
        }

        /// <summary>
        /// Debug method!!!
        ///  
        /// </summary>
        public void pF()
        {
            Ki.PV.a(Vf.C(331, 317), "\nFaces: \n------", 925, 1000);
            // Walks the YYB structure's w() sequence and writes each item's hd() text.
            YKx kx = ((YYB) R).w();
            while (kx.I)
            {
                Vf.C(604, 554).WriteLine(kx.hd());
                kx.X();
            }
        }

        private sealed class RoutingSkeletonCloner : YsG
        {
            private readonly Ydd owner;

            public RoutingSkeletonCloner(Ydd g)
            {
                this.owner = g;
            }

            /// <summary>
            /// Delegates each nv request to the owning store's vn with the same edge.
            /// </summary>
            public Yz nv(Yz m)
            {
                return this.owner.vn(m);
            }
        }

        /// <summary>
        /// Edge record: D is the shared slot read by vU, vy and vz, A the partner, H the edge read
        /// back by vR, C the cell, and N the counter.
        /// </summary>
        private sealed class qsJ : YYB.qYf
        {
            internal object D;
            internal Yz A;
            internal Yz H;
            internal Ys C;
            internal bool v;
            internal bool t;
            internal bool K;
            internal bool X;
            internal bool p;
            internal bool w;
            internal bool Q;
            internal bool R;
            internal int N;
            public qsJ() { }
        }

        private sealed partial class qsT
        {
            /// <summary>
            /// Node state: 0 new, 1 after vv, 2 after vX.
            /// </summary>
            internal int a;
            public qsT()
            {
            }
        }

        internal sealed partial class qsD : System.Collections.IComparer
        {
            internal qsD(td t)
            {
                C = t;
            }

            /// <summary>
            /// Ranks two edges by their positions in C, comparing the two indices through YM.v.
            /// </summary>
            public int Compare(Object l, Object r)
            {
                Yz e = (Yz)l;
                Yz f = (Yz)r;
                return YM.v(C.IndexOf(e), C.IndexOf(f));
            }
        }
    }

    /// <summary>
    /// Tree over graph nodes, with C mapping each graph node to its YdK.
    /// </summary>
    internal sealed class Yds : YsK
    {
        protected zaldaNia.jalsaTro.Algorithms.Graph bzy;
        protected to C;

        public Yds() : base()
        {
            C = new EL();
        }

        public Yds(zaldaNia.jalsaTro.Algorithms.Graph g) : this()
        {
            a(g);
        }

        public void V()
        {
        }

        /// <summary>
        /// Creates a tree node without geometry under w.
        /// </summary>
        public YdK LT(YdK w, tK m)
        {
            return B(w, null, m);
        }

        /// <summary>
        /// A tree node for a null graph node is created but not registered in C.
        /// </summary>
        public YdK B(YdK w, YR b, tK m)
        {
            var treeNode = new YdK(w, b, m);
            if (m != null)
            {
                LT(m, treeNode);
            }
            return treeNode;
        }

        public void l()
        {
            i = null;
        }

        public void K()
        {
        }

        public void a(zaldaNia.jalsaTro.Algorithms.Graph graph)
        {
            bzy = graph;
        }

        /// <summary>
        /// Sets i to c, or to a fresh empty tree node when c is null, so i is not left null by this
        /// call.
        /// </summary>
        public void vJ(YdK c)
        {
            if (c == null)
            {
                i = B(null, null, null);
                return;
            }
            i = c;
        }

        public void LT(tK n, YdK treeNode)
        {
            C.A(n, treeNode);
        }

        /// <summary>
        /// Returns the tree node registered for n, cast to YdK.
        /// </summary>
        public YdK a(tK n)
        {
            return (YdK) C.kP(n);
        }

        public tK a(YdK treeNode)
        {
            return treeNode.a();
        }

        /// <summary>
        /// Used for debugging purpose.
        /// </summary>
        public override System.String ToString()
        {
            return Ydq.r(this);
        }

        public void r()
        {
            tG qN = ((tf) C.kk()).O();

            for (; qN.C;)
            {
                var tk = (tK) qN.d();
                if (tk.B == null)
                {
                    qN.n();
                    continue;
                }
                qN.n();
                continue;
            }
        }
    }

    internal sealed class YdR
    {
        /// <summary>
        /// Visits every node reachable from root, calling tree.vh on each; nodes go onto YR with q
        /// and come off with C, so the visiting order follows YR.
        /// </summary>
        public static void D(YdE tree, YdN root)
        {
            YR stack = new YR();
            stack.q(root);
            while (!stack.W)
            {
                YdN curNode = (YdN) stack.C();
                tree.vh(curNode);
                YG child = curNode.it();
                while (child.I)
                {
                    stack.q((YdN) child.D);
                    child.X();
                }
            }
        }

        public static void r(YdE tree, YdP gRoot)
        {
            s(tree, gRoot.gy());
        }

        /// <summary>
        /// Same walk as D, but children go onto YR with u instead of q.
        /// </summary>
        public static void s(YdE tree, YdN root)
        {
            YR stack = new YR();
            stack.u(root);
            while (!stack.W)
            {
                YdN curNode = (YdN) stack.C();
                tree.vh(curNode);
                YG child = curNode.it();
                while (child.I)
                {
                    stack.u((YdN) child.D);
                    child.X();
                }
            }
        }

        /// <summary>
        /// Visits children before their parent: for root A with children B then C, vh sees B, C, A.
        /// </summary>
        public static void i(YdE tree, YdN root)
        {
            YG child = root.it();
            for (; child.I;)
            {
                YdN childNode = (YdN) child.D;
                i(tree, childNode);
                child.X();
            }
            tree.vh(root);
        }

        public static void o(YdE tree, YdP gRoot)
        {
            i(tree, gRoot.gy());
        }
    }

    public class Ydi : Va
    {
        private Kx C;
        private BK B;

        public Ydi(Ez g) : base(g)
        {
            B = new BK();
        }

        public Ydi() : base()
        {
            B = new BK();
        }

        public override bool kh(tx g)
        {
            return base.kh(g);
        }

        /// <summary>
        /// Gives every node a component label in map and returns how many labels were used; every
        /// node starts at -1.
        /// </summary>
        protected virtual int t(tx g, tN map)
        {
            var st = C.CC(C.C);
            st.y();
            var qN = g.xh();
            while (qN.I)
            {
                map.K(qN.J, -1);
                qN.X();
            }
            int limit = 0;
            var j = st.j();
            while (j.I)
            {
                tK node = j.J;
                // A separate label starts only from a node for which CT holds and both Cy and Ch
                // are W.
                if (C.CT(node) && C.Cy(node).W && C.Ch(node).W)
                {
                    // limit only advances when the call labeled at least one node, so the labels
                    // used are 0 to limit - 1 with no gaps.
                    if (t((zaldaNia.jalsaTro.Algorithms.Graph) g, node, map, limit) > 0)
                    {
                        limit++;
                    }
                }
                j.X();
            }
            // One last pass starts from a null node and takes the next label for anything reached
            // from there.
            if (t((zaldaNia.jalsaTro.Algorithms.Graph) g, null, map, limit) > 0)
            {
                limit++;
            }
            return limit;
        }

        /// <summary>
        /// Labels every unlabeled neighbour of k with component and counts it; the walk goes on
        /// through a neighbour only when CT holds for it, so for k, a (CT true) and b adjacent to
        /// a, the result is 2.
        /// </summary>
        internal virtual int t(zaldaNia.jalsaTro.Algorithms.Graph g, tK k, tN map, int component)
        {
            int j = 0;
            var im = C.Ca(k).j();
            while (im.I)
            {
                tK neighbour = im.J;
                if (map.K(neighbour) < 0)
                {
                    map.K(neighbour, component);
                    j++;
                    if (C.CT(neighbour))
                    {
                        j += t(g, neighbour, map, component);
                    }
                }
                im.X();
            }
            return j;
        }
    }

    internal sealed class Ydw : zP
    {
        private zaldaNia.jalsaTro.Algorithms.Graph B;
        private Yds C;
        private YdU bzz;
        private Ydd caa;
        /// <summary>
        /// Subgraph algorithm selector: 1 picks Yst, 0 picks YsE, any other value makes Ou throw.
        /// </summary>
        private int v;
        private bool cac;
        private bool S;

        public Ydw(Ydd g, td h)
        {
            // cac starts true and is passed to Ydo in Ou.
            cac = true;
            a(g);
            cab = h;
        }

        public void Og()
        {
        }

        public Ydd d()
        {
            return caa;
        }

        /// <summary>
        /// Caches the store's graph and tree, so B and C follow whichever store is set last.
        /// </summary>
        public void a(Ydd value)
        {
            caa = value;
            B = caa.d();
            C = caa.e();
        }

        public void e4(YdU value)
        {
            bzz = value;
        }

        public int e()
        {
            return v;
        }

        public void a(int value)
        {
            v = value;
        }

        public bool c()
        {
            return cac;
        }

        public void a(bool value)
        {
            cac = value;
        }

        public bool f()
        {
            return S;
        }

        public void b(bool value)
        {
            S = value;
        }

        /// <summary>
        /// Keeps only the lists from CK.lr whose count y exceeds 1; Ou passes them to Ydz when S is
        /// set.
        /// </summary>
        private td CollectComponents()
        {
            td td = new td();
            td[] lr = CK.lr(B);
            int i = 0;
            for (; i < lr.Length;)
            {
                td n = lr[i];
                if (n.y > 1)
                {
                    td.GI(n);
                }
                i++;
            }
            return td;
        }

        public void Ou()
        {
            // The edge array is taken before any step runs, so the copy at the end covers the
            // edges of bzz as they were on entry.
            Yz[] xo = bzz.k().xo();
            // R must be set before any step, since the store's readers and the YYB casts go
            // through it.
            caa.a(bzz);
            td td = CollectComponents();
            Ydx vO = CreateSubgraphAlgorithm();
            vO.Wh(caa);
            // E holds the subgraph result; with v equal to 1, JU may replace it with a YsE result.
            E = vO.g2();
            if (v == 1)
            {
                JU(E);
            }
            YsL.r(caa);
            YsY.l(caa);
            // Inner and outer lists must exist before Ydo uses the store; pD then reorders
            // adjacency from the lists as changed by the steps in between.
            caa.pR();
            Ydo tjd = new Ydo(caa);
            tjd.a(cac);
            tjd.l(E);
            tjd.w();
            if (S)
            {
                Ydz tsg = new Ydz(caa);
                tsg.r(td);
            }
            caa.pD();
            YdV.Y(caa, cab);
            for (int i = 0; i < xo.Length; i++)
            {
                // Copies each original edge's data onto the edges in the list stored for it.
                CopyEdgeData(xo[i], caa.vU(xo[i]));
            }
        }

        /// <summary>
        /// Drops edges whose t flag is set; a null list stays null.
        /// </summary>
        private td FilterEdges(td t)
        {
            if (t == null)
            {
                return null;
            }
            td td = new td();
            tY qd = t.t();
            for (; qd.I;)
            {
                Yz tk = qd.C;
                if (!caa.vb(tk))
                {
                    td.Add(tk);
                }
                qd.X();
            }
            return td;
        }

        /// <summary>
        /// Gives every kept edge a value from h.c(): X is zeroed on all but the first and y on all
        /// but the last; with three edges the first keeps X, the middle loses both, and the last
        /// keeps y, while a single edge keeps both.
        /// </summary>
        private void CopyEdgeData(Yz m, td t)
        {
            tL hr = (tL) B.QA(zK.bmb);
            zt h = (zt) hr.g(m);
            td td = FilterEdges(t);
            if (h != null)
            {
                if (td != null)
                {
                    int index = 0;
                    tY qd = td.t();
                    for (; qd.I;)
                    {
                        zt ka = h.c();
                        if (index > 0)
                        {
                            ka.X = 0d;
                        }
                        if (index < td.y - 1)
                        {
                            ka.y = 0d;
                        }
                        hr.g(qd.C, ka);
                        qd.X();
                        index++;
                    }
                }
            }
        }

        private Ydx CreateSubgraphAlgorithm()
        {
            switch (v)
            {
                case 1:
                {
                    return new Yst();
                }

                case 0:
                {
                    return new YsE();
                }

                default:
                {
                    throw new System.Exception("Bad subgraph algorithm!");
                }
            }
        }

        /// <summary>
        /// When YdB.p accepts B and C, only reorders adjacency and keeps E; otherwise it reworks
        /// the graph and reruns with the YsE algorithm.
        /// </summary>
        private void JU(td t)
        {
            caa.pR();
            if (YdB.p(B, C))
            {
                caa.pD();
                return;
            }
            Yz[] jh = B.xo();
            for (int i = 0; i < jh.Length; i++)
            {
                Yz m = jh[i];
                if (!caa.vi(m))
                {
                    continue;
                }
                // Only edges that R redirects are passed to B.j.
                B.j(m);
            }
            tY j0 = E.t();
            for (; j0.I;)
            {
                B.QI(j0.C);
                j0.X();
            }
            E = null;
            // Switches v to 0 so CreateSubgraphAlgorithm returns YsE; this also affects later Ou
            // calls on this object.
            a(0);
            Ydx vO = CreateSubgraphAlgorithm();
            vO.Wh(caa);
            E = vO.g2();
        }
    }

    internal sealed class YdV
    {
    }
}
