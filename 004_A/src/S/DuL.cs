using System;

namespace S
{
	internal sealed class DuL
	{
		/// <summary>
		/// Der verwaltete(kapseliert) Graph.
		/// </summary>
		internal zaldaNia.jalsaTro.Algorithms.Graph u;
		/// <summary>
		/// Die Knoten und Faces
		/// </summary>
		internal DuC N;
		private DuD embedding;
		private eX nodeInfos;
		private eL edgeInfos;
		private readonly DjX faceUpdater;
		
		public DuL(KX b, DuD c)
		{
			faceUpdater = new DualEdgeUpdater(this);
			u = b;
			embedding = c;
			// Both maps come from the graph and go back through I; every record lookup uses them.
			nodeInfos = b.pN();
			edgeInfos = b.pb();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public DuC l()
		{
			return N;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a(DuC b)
		{
			N = b;
		}
		
		public void I()
		{
			u.DX(nodeInfos);
			u.DQ(edgeInfos);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public DuD e()
		{
			return embedding;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public zaldaNia.jalsaTro.Algorithms.Graph d()
		{
			return u;
		}
		
		public bool L(Dz b)
		{
			return N.K(b);
		}
		
		public void dS(Dz b, bool c)
		{
			((DLq) N).wu(b, c);
		}
		
		public DRG D(Dz b)
		{
			return N.v(b);
		}
		
		public Dz H(Dz b)
		{
			return ((DLq) N).H(b);
		}
		
		public void dR(Dz b, Dz c)
		{
			N.L(b, c);
		}
		
		public DRa L()
		{
			return N.K();
		}
		
		public void U()
		{
			((DLq) N).a(faceUpdater);
		}
		
		/// <summary>
		/// Path is one shared slot: this overload flags HasPath, de(Dz, Dz) flags HasEdge and
		/// dR(Dz, eM) flags HasList. Each getter checks only its own flag and casts with as, so a
		/// slot holding the other kind reads as null.
		/// </summary>
		public void dw(Dz b, eM c)
		{
			if (c == null)
				dw(b, false);
			else
				dw(b, true);
			GetEdgeInfo(b).Path = c;
		}
		
		/// <summary>
		/// When N.K(b) holds, b is swapped for its counterpart H(b), so both directions read one
		/// record; the setters store under b as given, so they must be called with that
		/// counterpart.
		/// </summary>
		public eM P(Dz b)
		{
			if (N.K(b))
			{
				b = ((DLq) N).H(b);
			}
			if (!yd(b))
				return null;
			return GetEdgeInfo(b).Path as eM;
		}
		
		public void dS(Dz b, Dz c)
		{
			GetEdgeInfo(b).TreeEdge = c;
		}
		
		public Dz F(Dz b)
		{
			if (N.K(b))
			{
				b = ((DLq) N).H(b);
			}
			return GetEdgeInfo(b).TreeEdge;
		}
		
		public eM Q(Dz b)
		{
			if (N.K(b))
			{
				b = ((DLq) N).H(b);
			}
			Dz c = F(b);
			if (c == null)
				return null;
			return P(c);
		}
		
		/// <summary>
		/// Returns the edge in the list neighbour that b() gives for b's cell, or null if there is
		/// no cell or no such neighbour; K does the same with c().
		/// </summary>
		public Dz U(Dz b)
		{
			if (N.K(b))
			{
				b = ((DLq) N).H(b);
			}
			Dn c = GetEdgeInfo(b).Cell;
			if (c == null)
			{
				return null;
			}
			c = c.b();
			if (c == null)
			{
				return null;
			}
			return (Dz) c.a;
		}
		
		public Dz K(Dz b)
		{
			if (N.K(b))
			{
				b = ((DLq) N).H(b);
			}
			Dn c = GetEdgeInfo(b).Cell;
			if (c == null)
			{
				return null;
			}
			c = c.c();
			if (c == null)
			{
				return null;
			}
			return (Dz) c.a;
		}
		
		public void dw(Dz b, Dz c)
		{
			GetEdgeInfo(b).DijkstraEdge = c;
		}
		
		public Dz Cz(Dz b)
		{
			if (N.K(b))
			{
				b = ((DLq) N).H(b);
			}
			return GetEdgeInfo(b).DijkstraEdge;
		}
		
		public void dw(Dz b, Dn c)
		{
			GetEdgeInfo(b).Cell = c;
		}
		
		public Dn yp(Dz b)
		{
			return GetEdgeInfo(b).Cell;
		}
		
		public Dz B(Dz b)
		{
			Dz c = ((DLq) N).H(b);
			c = u.Q(b.J, b.c);
			N.L(b, c);
			N.U(c);
			return c;
		}
		
		/// <summary>
		/// Uses b.J's inner list when b.J's Duu is the iv() of b.c's Duu, else its outer list, and
		/// returns the edge that s gives after b's counterpart there; DualEdgeUpdater.Aw forwards
		/// here.
		/// </summary>
		public Dz yO(Dz b)
		{
			Duu c = embedding.a(b.J);
			Duu f = embedding.a(b.c);
			Dz g = ((DLq) N).H(b);
			eM h;
			if ((object) c == (object) f.iv())
			{
				h = this.ye(b.J);
			}
			else
			{
				h = this.Cz(b.J);
			}
			Dz i = (Dz) h.s(h.G(g)).a;
			return i;
		}
		
		public void mL(Dz b)
		{
			GetEdgeInfo(b).RedTraversed = true;
		}
		
		public bool yS(Dz b)
		{
			return GetEdgeInfo(b).RedTraversed;
		}
		
		public void mm(Dz b)
		{
			GetEdgeInfo(b).RedGenerated = true;
		}
		
		public bool mD(Dz b)
		{
			return GetEdgeInfo(b).RedGenerated;
		}
		
		public void yR(Dz b)
		{
			GetEdgeInfo(b).FaceMarked = true;
		}
		
		public bool yw(Dz b)
		{
			return GetEdgeInfo(b).FaceMarked;
		}
		
		public void mi(Dz b)
		{
			GetEdgeInfo(b).FaceGray = true;
		}
		
		public bool ye(Dz b)
		{
			return GetEdgeInfo(b).FaceGray;
		}
		
		public void mH(Dz b)
		{
			GetEdgeInfo(b).FaceBlack = true;
		}
		
		public bool mw(Dz b)
		{
			return GetEdgeInfo(b).FaceBlack;
		}
		
		public void dw(Dz b, bool c)
		{
			GetEdgeInfo(b).HasPath = c;
		}
		
		public bool yd(Dz b)
		{
			return GetEdgeInfo(b).HasPath;
		}
		
		public void dR(Dz b, bool c)
		{
			GetEdgeInfo(b).HasEdge = c;
		}
		
		public bool mP(Dz b)
		{
			return GetEdgeInfo(b).HasEdge;
		}
		
		public void de(Dz b, Dz c)
		{
			if (c == null)
				GetEdgeInfo(b).HasEdge = false;
			else
				GetEdgeInfo(b).HasEdge = true;
			GetEdgeInfo(b).Path = c;
		}
		
		public Dz yf(Dz b)
		{
			if (!GetEdgeInfo(b).HasEdge)
			{
				return null;
			}
			return GetEdgeInfo(b).Path as Dz;
		}
		
		public void de(Dz b, bool c)
		{
			GetEdgeInfo(b).HasList = c;
		}
		
		public bool mC(Dz b)
		{
			return GetEdgeInfo(b).HasList;
		}
		
		public void dR(Dz b, eM c)
		{
			if (c == null)
				GetEdgeInfo(b).HasList = false;
			else
				GetEdgeInfo(b).HasList = true;
			GetEdgeInfo(b).Path = c;
		}
		
		public eM mF(Dz b)
		{
			if (!GetEdgeInfo(b).HasList)
			{
				return null;
			}
			return GetEdgeInfo(b).Path as eM;
		}
		
		public void mQ(Dz b)
		{
			GetEdgeInfo(b).Winding++;
		}
		
		public void yi(Dz b)
		{
			GetEdgeInfo(b).Winding--;
		}
		
		public void dw(Dz b, int c)
		{
			GetEdgeInfo(b).Winding = c;
		}
		
		public int yb(Dz b)
		{
			return GetEdgeInfo(b).Winding;
		}
		
		/// <summary>
		/// Creates and stores the record on first lookup, so flags read false, Winding 0 and
		/// references null until set.
		/// </summary>
		private EdgeInfo GetEdgeInfo(Dz b)
		{
			EdgeInfo c = (EdgeInfo) edgeInfos.u(b);
			if (c == null)
			{
				c = CreateEdgeInfo();
				edgeInfos.h(b, c);
			}
			return c;
		}
		
		private EdgeInfo CreateEdgeInfo()
		{
			return new EdgeInfo();
		}
		
		public eM Cz(eP b)
		{
			return GetNodeInfo(b).OuterEdges;
		}
		
		public void dR(eP b, eM c)
		{
			GetNodeInfo(b).OuterEdges = c;
		}
		
		public void dR(eP b, Dz c)
		{
			eM f = this.Cz(b);
			f.Remove(c);
		}
		
		/// <summary>
		/// Y inserts f at c's cell in b's outer list through K, and W does so through L; Su inserts
		/// like Y and then removes c, so f takes c's place. U, X and Q mirror these on the inner
		/// list.
		/// </summary>
		public void Y(eP b, Dz c, Dz f)
		{
			eM g = this.Cz(b);
			g.K(f, g.G(c));
		}
		
		public void W(eP b, Dz c, Dz f)
		{
			eM g = this.Cz(b);
			g.L(f, g.G(c));
		}
		
		public void Su(eP b, Dz c, Dz f)
		{
			eM g = this.Cz(b);
			g.K(f, g.G(c));
			g.Remove(c);
		}
		
		public eM ye(eP b)
		{
			return GetNodeInfo(b).InnerEdges;
		}
		
		public void dw(eP b, eM c)
		{
			GetNodeInfo(b).InnerEdges = c;
		}
		
		public void dw(eP b, Dz c)
		{
			eM f = this.ye(b);
			f.Remove(c);
		}
		
		public void U(eP b, Dz c, Dz f)
		{
			eM g = this.ye(b);
			g.K(f, g.G(c));
		}
		
		public void X(eP b, Dz c, Dz f)
		{
			eM g = this.ye(b);
			g.L(f, g.G(c));
		}
		
		public void Q(eP b, Dz c, Dz f)
		{
			eM g = this.ye(b);
			g.K(f, g.G(c));
			g.Remove(c);
		}
		
		public void yw(eP b)
		{
			GetNodeInfo(b).State = 1;
		}
		
		public bool yS(eP b)
		{
			return GetNodeInfo(b).State == 1;
		}
		
		public bool yb(eP b)
		{
			return GetNodeInfo(b).State == 0;
		}
		
		public void yi(eP b)
		{
			GetNodeInfo(b).State = 2;
		}
		
		public bool yf(eP b)
		{
			return GetNodeInfo(b).State == 2;
		}
		
		public int yp(eP b)
		{
			return GetNodeInfo(b).State;
		}
		
		public void dS(eP b, eM c)
		{
			GetNodeInfo(b).AuxEdges = c;
		}
		
		public eM yd(eP b)
		{
			return GetNodeInfo(b).AuxEdges;
		}
		
		/// <summary>
		/// A new node record has empty inner and outer lists, State 0 and no aux list.
		/// </summary>
		private NodeInfo GetNodeInfo(eP b)
		{
			NodeInfo c = (NodeInfo) nodeInfos.u(b);
			if (c == null)
			{
				c = new NodeInfo();
				c.InnerEdges = new eM();
				c.OuterEdges = new eM();
				c.State = 0;
				c.AuxEdges = null;
				nodeInfos.h(b, c);
			}
			return c;
		}
		
		public void M()
		{
			eR b = u.pL();
			while (b.L)
			{
				this.yO(b.A);
				b.h();
			}
		}
		
		/// <summary>
		/// Clears and refills both lists in b.I() order: an edge goes to the inner list when b's
		/// Duu is the iv() of the Duu at its J end, otherwise to the outer list.
		/// </summary>
		public void yO(eP b)
		{
			eM c = this.Cz(b);
			c.Clear();
			eM f = this.ye(b);
			f.Clear();
			eD g = b.I();
			while (g.L)
			{
				eP h = g.h.J;
				Duu i = embedding.a(h);
				Duu j = embedding.a(b);
				if ((object) j == (object) i.iv())
				{
					f.K(g.h);
				}
				else
				{
					c.K(g.h);
				}
				((Df) g).h();
			}
		}
		
		public void X()
		{
			eR b = u.pL();
			while (b.L)
			{
				this.yR(b.A);
				b.h();
			}
		}
		
		/// <summary>
		/// Joins the inner edges and then the outer ones into one sequence and has b reorder its
		/// edges by their index in it; the lists must be filled by M first.
		/// </summary>
		public void yR(eP b)
		{
			eM c = new eM();
			c.p((Df) this.ye(b).c());
			c.p((Df) this.Cz(b).c());
			b.c(new EdgeOrderComparer(c));
		}
		
		/// <summary>
		/// Drops face b from N.h and builds two faces with SV from c and from its counterpart; both
		/// walks share one bool array sized u.T, so marks from the first are seen by the second.
		/// </summary>
		public DRG[] dw(DRG b, Dz c)
		{
			N.h.Remove(b);
			DRG[] f = new DRG[2];
			bool[] g = new bool[u.T];
			f[0] = ((DLq) N).SV(c, faceUpdater, g);
			f[1] = ((DLq) N).SV(H(c), faceUpdater, g);
			return f;
		}
		
		/// <summary>
		/// g is c, or its counterpart when c.J is f. In f's outer list, the counterpart of the edge
		/// after g becomes j and the edge two further on becomes k. The loop seeks an edge m of
		/// face b whose c end is k.J and whose J end is j.c; the face of m's counterpart takes j
		/// and k through L, both are assigned to it, and then b is split along c.
		/// </summary>
		public DRG[] Su(DRG b, Dz c, eP f)
		{
			Dz g = c;
			if ((object) c.J == (object) f)
				g = H(c);
			eM h = this.Cz(f);
			Dn i = h.G(g);
			i = h.s(i);
			Dz j = H((Dz) i.a);
			i = h.s(h.s(i));
			Dz k = (Dz) i.a;
			Dz m = null;
			eD n = b.Q();
			while (n.L)
			{
				m = n.h;
				if ((object) m.c == (object) k.J && (object) m.J == (object) j.c)
				{
					break;
				}
				((Df) n).h();
			}
			if (m == null)
			{
				Console.Error.WriteLine("Error in splitFace!");
			}
			m = H(m);
			DRG o = D(m);
			o.L(m, j, k);
			((DLq) N).wu(j, o);
			((DLq) N).wu(k, o);
			return dw(b, c);
		}
		
		/// <summary>
		/// Debug output: each node's edges from I(), with Y also printing their tree edges; K and P
		/// print the edge lists and the faces.
		/// </summary>
		public void E()
		{
			eR b = u.pL();
			while (b.L)
			{
				eP c = b.A;
				Console.Out.Write("\nNode [" + c + "]: ");
				eD f = c.I();
				while (f.L)
				{
					Console.Out.WriteLine("\t" + f.h);
					((Df) f).h();
				}
				b.h();
			}
		}
		
		public void K()
		{
			Console.Out.Write("\nEdgeorders: \n-----------");
			eR b = u.pL();
			while (b.L)
			{
				eP c = b.A;
				Console.Out.Write("\nNode [" + c + "]: ");
				Console.Out.WriteLine("Inner edges: ");
				PrintEdges(this.ye(c));
				System.Console.Out.WriteLine("Outer edges: ");
				PrintEdges(this.Cz(c));
				b.h();
			}
		}
		
		public void Y()
		{
			eR b = u.pL();
			while (b.L)
			{
				eP c = b.A;
				Console.Out.Write("\nNode [" + c + "]: ");
				Console.Out.Write("Outedges: ");
				eD f = c.I();
				while (f.L)
				{
					Console.Out.WriteLine("\t" + f.h + "\t" + F(f.h));
					((Df) f).h();
				}
				b.h();
			}
		}
		
		private void PrintEdges(eM b)
		{
			eD c = b.c();
			while (c.L)
			{
				Console.Out.WriteLine(c.h + "\t" + F(c.h));
				((Df) c).h();
			}
		}
		
		public void P()
		{
			Console.Out.Write("\nFaces: \n------");
			DRa b = N.K();
			while (b.L)
			{
				Console.Out.WriteLine(b.hd());
				b.h();
			}
		}
		
		/// <summary>
		/// Lets DLq calls that take a DjX get the next edge by forwarding Aw to yO(Dz).
		/// </summary>
		private sealed class DualEdgeUpdater : DjX
		{
			private readonly DuL owner;
			
			public DualEdgeUpdater(DuL b)
			{
				owner = b;
			}
			
			public Dz Aw(Dz b)
			{
				return owner.yO(b);
			}
		}
		
		private sealed class EdgeInfo : DLq.NXF
		{
			internal object Path;
			internal Dz TreeEdge;
			internal Dz DijkstraEdge;
			internal Dn Cell;
			internal bool RedTraversed;
			internal bool RedGenerated;
			internal bool FaceMarked;
			internal bool FaceGray;
			internal bool FaceBlack;
			internal bool HasPath;
			internal bool HasEdge;
			internal bool HasList;
			internal int Winding;
		}
		
		private sealed class NodeInfo
		{
			internal int State;
			internal eM InnerEdges;
			internal eM OuterEdges;
			internal eM AuxEdges;
		}
		
		internal sealed class EdgeOrderComparer : System.Collections.IComparer
		{
			private readonly eM order;
			
			internal EdgeOrderComparer(eM b)
			{
				order = b;
			}
			
			public int Compare(object b, object c)
			{
				Dz f = (Dz) b;
				Dz g = (Dz) c;
				return Dv.L(order.IndexOf(f), order.IndexOf(g));
			}
		}
	}
}
