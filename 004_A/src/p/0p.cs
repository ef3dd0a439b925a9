/*
 * Holds the node, edge and list structures for a graph planarization step, plus two LkF handlers
 * that drive it. LSv first offers the input to an LSP test, which forwards to LSA, and hands it to
 * a fallback LkF only when that test fails. It records which path ran, so g() can return the
 * matching nk. LSM nodes keep their incident LSO edges in an LSF, a doubly linked list of LSW
 * cells between two sentinel cells. A cell's two links have no fixed direction, so each traversal
 * step must pass the cell it came from. LSB extends LSM with a number, two bounds and merge logic
 * that moves edges and whole lists between nodes, while LSQ turns a cursor into a source of
 * element pairs.
 */
using p;
using System;
using System.IO;
using System.Xml;
namespace p
{
	internal sealed class LSj:vM,LkF
	{
		/// <summary>
		/// Graph read from the argument of sm; it stays null until sm has run.
		/// </summary>
		private zaldaNia.jalsaTro.Algorithms.Graph cjm;
		/// <summary>
		/// Hands each element of the graph's gD cursor to a through LTZ.T, then calls a.e(), then
		/// passes the cursor's element after repositioning through a.F to a.d; a must also be an
		/// LTZ, or the cast throws InvalidCastException.
		/// </summary>
		public void sm(LkD a)
		{
			cjm=a.k();
			cy(cjm);
			nr.P(0,"  Create reversed edges ...");
			nL b=cjm.gD();
			// Puts the cursor in place before the loop; u reports whether it rests on an element
			// and h steps forward.
			b.nK();
			while (true)
			{
				if (!(b.u))
				{
					break;
				}
				((LTZ)a).T(b.X);
				b.h();
			}
			a.e();
			// The loop has run the cursor past its last element, so it is repositioned before b.X
			// is read again.
			b.nK();
			a.d(a.F(b.X));
		}
		[System.Runtime.CompilerServices.SpecialName]
		public nk g()
		{
			return P;
		}
		public LSj()
		{
			// g() returns this P; a call before sm returns an empty nk rather than null.
			P=new nk();
			cjm=null;
		}
		internal static System.Xml.XmlElement K<T0>(T0 a,int b,int c)where T0:System.Xml.XmlDocument
		{
			System.Xml.XmlLinkedNode j=null;
			int i=0,k=0,l=0,m=10;
			while (true)
			{
				switch (m)
				{
					case 0:
						i=0;
						m=10;
						break;
					case 1:
						System.Xml.XmlElement result=j as System.Xml.XmlElement;
						LkA.OQ[33]=(byte)(LkA.OQ[33]-b&205);
						return result;
					case 2:
						m=l%2!=0?10:1;
						break;
					case 3:
					case 9:
						m=11;
						break;
					case 5:
						j=null;
						m=11;
						break;
					case 6:
						l=k+l;
						m=l%2!=0?10:1;
						break;
					case 7:
						j=a.DocumentElement;
						m=11;
						break;
					case 8:
						m=Lik.TsI.B[264]-Lik.TsI.B[389];
						break;
					case 10:
						m=((c^b)-106^i)==0?7:LTZ.TFL.Os[4]-170;
						break;
					case 11:
						i++;
						k=283;
						l=k*k;
						m=Fi.UD.OY[91];
						break;
					default:
						m=LSW.On[265]-149;
						break;
				}
			}
		}
	}
}

namespace p
{
	/// <summary>
	/// Routes a LkD either to an LSP test or to the fallback handler S; m records which: 0 before
	/// any sm call, 1 when the test handled it, 2 when S did.
	/// </summary>
	internal sealed class LSv:LkF
	{
		internal LkF S;
		private int m;
		private LSP u;
		public LSv(LkF a)
		{
			// The null check throws ArgumentException before S or u is set.
			S=null;
			if (a==null)
			{
				throw new System.ArgumentException("You must specify a handler for non-planar graphs!");
			}
			S=a;
			u=new LSP();
		}
		public void sm(LkD a)
		{
			// When the LSP test succeeds, its own result is kept and S is never called for this
			// input.
			if (u.hc(a))
			{
				m=1;
				return;
				
			}
			S.sm(a);
			m=2;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public nk g()
		{
			// m selects the result source to match the last sm call; if sm was never called, g
			// throws instead of returning an empty result.
			switch (m)
			{
				case 0:
					throw new System.Exception("Invalid Execution Order: call 'createPlanarization' first!");
				case 1:
					return u.a();
				default:
					return S.g();
			}
		}
	}
}

namespace p
{
	/// <summary>
	/// Cursor that yields consecutive pairs from the wrapped cursor. Validity is cached in e and
	/// updated after every move.
	/// </summary>
	internal sealed class LSQ:LiL
	{
		private nL R;
		private bool e;
		public LSQ(nL a)
		{
			// The cursor's validity is cached right after t(), so Ok is correct before any move.
			R=a;
			R.t();
			e=R.u;
		}
		/// <summary>
		/// Copies the current element into a[0], steps with ny to read a[1], then calls nO; e is
		/// not refreshed here, so Ok reflects the last s, h, t or nK call. Entries after a[1] are
		/// left untouched.
		/// </summary>
		public void sL(LZ[] a)
		{
			if (a==null)
			{
				throw new System.ArgumentException("Parameter == null");
			}
			
			if (a.Length<2)
			{
				throw new System.ArgumentException("Parameter Array Size < 2");
			}
			
			// Checks the cached flag, not R.u, so it relies on every move going through this
			// wrapper.
			if (!e)
			{
				throw new System.Exception("Cursor is not valid");
			}
			
			a[0]=R.X;
			R.ny();
			a[1]=R.X;
			R.nO();
		}
		public bool Ok
		{
			get
			{
				return e;
			}
		}
		public void s()
		{
			R.s();
			e=R.u;
		}
		public void h()
		{
			R.h();
			e=R.u;
		}
		public void t()
		{
			R.t();
			e=R.u;
		}
		public void nK()
		{
			R.nK();
			e=R.u;
		}
		/// <summary>
		/// Allocates a fresh two-element array on every read, so callers may keep the returned
		/// array.
		/// </summary>
		public object Current
		{
			get
			{
				LZ[] array=new LZ[2];
				sL(array);
				return array;
			}
		}
		public int Size
		{
			get
			{
				// Reports the wrapped cursor's count, not the number of pairs.
				return R.R;
			}
		}
	}
}

namespace p
{
	/// <summary>
	/// Thin facade over one LSA; the two hc overloads reach different LSA checks (hB for a raw
	/// graph, hn for a LkD).
	/// </summary>
	internal sealed class LSP
	{
		internal LSA D;
		public LSP()
		{
			D=new LSA();
		}
		public bool hc(zaldaNia.jalsaTro.Algorithms.Graph b)
		{
			return D.hB(b);
		}
		public bool hc(LkD b)
		{
			return D.hn(b);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public nk a()
		{
			return D.h();
		}
		public bool p(LkD b)
		{
			return D.On(b);
		}
	}
}

namespace p
{
	internal abstract class LSx
	{
		/// <summary>
		/// Graph set through l; derived code can read it from mI onward.
		/// </summary>
		internal zaldaNia.jalsaTro.Algorithms.Graph m;
		protected abstract void mI();
		internal abstract nU hG(nD p0);
		internal abstract nU mE();
		internal LSx()
		{
		}
		/// <summary>
		/// Calls the virtual l from the constructor, so a derived mI runs before the derived
		/// constructor body.
		/// </summary>
		internal LSx(zaldaNia.jalsaTro.Algorithms.Graph a)
		{
			l(a);
		}
		/// <summary>
		/// Stores the graph before calling mI, so mI already sees the new m.
		/// </summary>
		internal virtual void l(zaldaNia.jalsaTro.Algorithms.Graph a)
		{
			m=a;
			mI();
		}
		internal static string X<T0,T1,T2>(T1 a,T0 b,T2 c,char d,int e)where T0:class where T1:class where T2:class
		{
			System.Collections.Generic.IEnumerable<char> g=default(System.Collections.Generic.IEnumerable<char>);
			int i=default(int);
			int f,h,j;
			f=0;
			j=Lik.TsI.B[179]-74;
			while (true)
			{
				switch (j)
				{
					case 0:
						j=LkA.OQ[74]-233;
						break;
					case 1:
						j=4;
						break;
					case 2:
						h=327;
						j=1962>h-i*6?Uc.OR[478]-24861:1;
						break;
					case 3:
						g=null;
						j=6;
						break;
					case 4:
						j=((d^e)-92^f)==0?Lkc.Oh[377]:Uc.OR[130]-55941;
						break;
					case 5:
						f=0;
						j=Lik.TsI.B[179]-74;
						break;
					case 6:
						f++;
						i=178;
						h=327;
						j=1962>h-i*6?Uc.OR[478]-24861:1;
						break;
					case 7:
						return (string)g;
					case 8:
					case 11:
						g=string.Concat((string)(object)a,(string)(object)b,(string)(object)c);
						j=6;
						break;
					default:
						j=5;
						break;
				}
			}
		}
	}
}

namespace p
{
	/// <summary>
	/// Base node type whose incident edges live in the ordered list y; index 0 means the first edge
	/// (Ej) and 1 the last (EQ).
	/// </summary>
	internal abstract class LSM
	{
		internal LSF y;
		internal abstract string mt();
		internal abstract int mv();
		internal abstract LSB mO();
		internal LSM()
		{
			y=new LSF();
		}
		internal virtual string i()
		{
			return rS.sZ.j<object>(y,363,303);
		}
		internal virtual LSF U()
		{
			return y;
		}
		internal virtual LSO hm(LSO a)
		{
			return y.hx(a);
		}
		internal virtual LSO z()
		{
			return y.Ej();
		}
		internal virtual LSO Db()
		{
			return y.EQ();
		}
		/// <summary>
		/// 0 selects the first edge; any other value selects the last.
		/// </summary>
		internal virtual LSO hf(int a)
		{
			if (a==0)
			{
				return y.Ej();
			}
			
			return y.EQ();
		}
		/// <summary>
		/// Gives the end (0 or 1) at which a lies. If y is empty or its first and last edge are the
		/// same, b is returned unchanged. Example: list [e] with b=1 gives 1; list [e1,e2] with
		/// a=e2 gives 1. An a at neither end throws.
		/// </summary>
		internal virtual int mt(LSO a,int b)
		{
			if (!(y.EK()))
			{
				return b;
			}
			if (y.Ej()==a)
			{
				return 0;
			}
			if (y.EQ()==a)
			{
				return 1;
			}
			throw new System.Exception("Edge "+rS.sZ.j<object>(a,720,660)+" not adjacent to the node"+rS.sZ.j<object>(this,986,926)+"!");
		}
		/// <summary>
		/// Removes and returns the first edge when ma() holds for it, otherwise the last edge under
		/// the same test, otherwise null. e() unlinks the cell from the list.
		/// </summary>
		internal virtual LSO DD()
		{
			if (y.Ej().ma())
			{
				return y.N().e().J();
			}
			
			if (y.EQ().ma())
			{
				return y.z().e().J();
			}
			
			return null;
		}
		internal virtual bool Dm()
		{
			return y.EK();
		}
		/// <summary>
		/// Appends a new cell for a at the tail and returns it; hL prepends at the head.
		/// </summary>
		internal virtual LSW hD(LSO a)
		{
			return y.hf(a);
		}
		internal virtual LSW hL(LSO a)
		{
			return y.hj(a);
		}
		/// <summary>
		/// Removes the shortcut edge (one with mu() true) at end a from this list, then removes the
		/// same edge from the far node b's list. Only b's first or last cell is checked, so an edge
		/// in the middle of b's list stays there.
		/// </summary>
		internal virtual void hj(int a)
		{
			LSM b=null;
			LSO c=null;
			if (a==0 && y.Ej().mu())
			{
				b=y.Ej().hs(this);
				c=y.N().e().J();
			}
			else if (a==1 && y.EQ().mu())
			{
				b=y.EQ().hs(this);
				c=y.z().e().J();
			}
			else
			{
				throw new System.Exception("Couldn't find any Shortcut-Edge!");
			}
			if (b.z()==c)
			{
				b.U().N().e();
				return;
			}
			if (b.Db()==c)
			{
				b.U().z().e();
			}
		}
		/// <summary>
		/// When b is the first edge, a is prepended if the list has distinct ends or c is 0, and
		/// appended otherwise; when b is only the last edge, a is appended. A single-edge list
		/// takes the first branch.
		/// </summary>
		internal virtual void rZ(LSO a,LSO b,int c)
		{
			if (y.Ej()==b)
			{
				if (Dm())
				{
					this.hL(a);
					return;
				}
				
				if (c==0)
				{
					this.hL(a);
					return;
				}
				
				this.hD(a);
				return;
			}
			
			if (y.EQ()==b)
			{
				this.hD(a);
				return;
			}
			
			throw new System.Exception("Edge was not found!");
		}
		/// <summary>
		/// Ends are unlinked directly; any other position falls back to the linear search in y.hq.
		/// </summary>
		internal virtual void hw(LSO a)
		{
			if (y.Ej()==a)
			{
				y.N().e();
				return;
			}
			
			if (y.EQ()==a)
			{
				y.z().e();
				return;
			}
			
			y.hq(a);
		}
		/// <summary>
		/// LSO.N and LSO.hs call mO on any endpoint for which this returns true, replacing it with
		/// that LSB.
		/// </summary>
		internal virtual bool my()
		{
			return false;
		}
	}
}

namespace p
{
	/// <summary>
	/// Doubly linked list with head sentinel M and tail sentinel w. Each sentinel's unused link is
	/// null, so p(null) on a sentinel yields its neighbour inside the list.
	/// </summary>
	internal sealed class LSF
	{
		private LSW M;
		private LSW w;
		internal LSF()
		{
			// Empty state: M.R points to w and w.V points to M.
			M=new LSW(null,null,null);
			w=new LSW(null,null,M);
			M.mv(0,w);
		}
		/// <summary>
		/// Empty when the head sentinel's neighbour is the tail sentinel.
		/// </summary>
		internal bool p()
		{
			return M.p(null)==w;
		}
		/// <summary>
		/// Relinks the sentinels to each other as in the constructor; the former cells are not
		/// touched, so anyone still holding them keeps stale links.
		/// </summary>
		internal void X()
		{
			M.mv(0,w);
			M.mv(1,null);
			w.mv(1,M);
			w.mv(0,null);
		}
		/// <summary>
		/// Swapping the sentinels reverses traversal order in constant time, because each step only
		/// asks for the neighbour other than the previous cell.
		/// </summary>
		internal void V()
		{
			LSW lSW=M;
			M=w;
			w=lSW;
		}
		public nU T()
		{
			return new LSF.TWK(this);
		}
		internal LSW hf(LSO a)
		{
			LSW lSW=new LSW(a,null,null);
			hf(lSW);
			return lSW;
		}
		/// <summary>
		/// w.p(null) is the last cell (or M when empty). Asking it for its neighbour other than w
		/// picks the insertion side, so a lands just before w.
		/// </summary>
		internal void hf(LSW a)
		{
			LSW lSW=w.p(null).p(w);
			w.p(null).mv(lSW,a);
		}
		internal LSW hj(LSO a)
		{
			LSW lSW=new LSW(a,null,null);
			hx(lSW);
			return lSW;
		}
		/// <summary>
		/// Inserts a directly after M, on the side opposite M's null link.
		/// </summary>
		internal void hx(LSW a)
		{
			M.mv(null,a);
		}
		/// <summary>
		/// Splices every cell of a before the tail; LSW.my empties a afterwards, so its cells move
		/// rather than being copied.
		/// </summary>
		internal void hf(LSF a)
		{
			LSW lSW=w.p(null).p(w);
			w.p(null).my(lSW,a);
		}
		internal void hj(LSF a)
		{
			M.my(null,a);
		}
		/// <summary>
		/// Reverses a before appending it; hq(LSF) does the same before prepending.
		/// </summary>
		internal void hx(LSF a)
		{
			a.V();
			hf(a);
		}
		internal void hq(LSF a)
		{
			a.V();
			hj(a);
		}
		/// <summary>
		/// Each m() call advances one cell; the loop stops at the first cell holding a, and c()
		/// unlinks the cell that m last returned.
		/// </summary>
		internal void hq(LSO a)
		{
			nU nU=T();
			while (nU.u)
			{
				if (nU.m()==a)
				{
					break;
				}
			}
			nU.c();
		}
		/// <summary>
		/// First real cell, or w itself when empty; z gives the last real cell, or M when empty.
		/// </summary>
		internal LSW N()
		{
			return M.p(null);
		}
		internal LSW z()
		{
			return w.p(null);
		}
		internal LSW Eu()
		{
			return M;
		}
		internal LSW EE()
		{
			return w;
		}
		/// <summary>
		/// Sentinels hold no edge, so Ej and EQ return null on an empty list.
		/// </summary>
		internal LSO Ej()
		{
			return M.p(null).J();
		}
		internal LSO EQ()
		{
			return w.p(null).J();
		}
		/// <summary>
		/// Edge of the second cell; on a one-element list this reaches w and yields null.
		/// </summary>
		internal LSO ER()
		{
			LSW lSW=M.p(null);
			if (lSW!=null)
			{
				lSW=lSW.p(M);
			}
			return lSW.J();
		}
		internal LSW EC()
		{
			LSW lSW=M.p(null);
			if (lSW!=null)
			{
				lSW=lSW.p(M);
			}
			return lSW;
		}
		/// <summary>
		/// Edge of the second-to-last cell, reached by stepping back from w's neighbour.
		/// </summary>
		internal LSO Ep()
		{
			LSW lSW=w.p(null).p(w);
			if (lSW!=null)
			{
				return lSW.J();
			}
			return null;
		}
		internal LSW EI()
		{
			LSW lSW=w.p(null).p(w);
			if (lSW!=null)
			{
				return lSW;
			}
			return null;
		}
		/// <summary>
		/// Redirects only the last cell's link to w so that it points at a; the caller must set a's
		/// own links. hq(LSW) does the same at the head.
		/// </summary>
		internal void hj(LSW a)
		{
			w.p(null).my(w,a);
		}
		internal void hq(LSW a)
		{
			M.p(null).my(M,a);
		}
		/// <summary>
		/// Returns the edge at the other end. Example: [e1,e2,e3] with e1 gives e3; a one-element
		/// list [e1] with e1 gives e1. An empty list or an a at neither end throws.
		/// </summary>
		internal LSO hx(LSO a)
		{
			if (this.p())
			{
				throw new System.Exception("Cannot search for the opposite element if list is empty!");
			}
			if (M.p(null).J()==a)
			{
				return w.p(null).J();
			}
			if (w.p(null).J()==a)
			{
				return M.p(null).J();
			}
			string[] parts=new string[5];
			parts[0]="Element ";
			parts[1]=rS.sZ.j<object>(a,715,655);
			parts[2]=" is not at one of the ends of the list ";
			parts[3]=rS.sZ.j<object>(this,931,999);
			parts[4]="!";
			throw new System.Exception(LB.e(parts,'à',218));
		}
		/// <summary>
		/// True only for a non-empty list whose first and last edge differ, so a single edge gives
		/// false.
		/// </summary>
		internal bool EK()
		{
			if (!(this.p()))
			{
				return !(M.p(null).J()==w.p(null).J());
			}
			return false;
		}
		public override string ToString()
		{
			string text="[";
			nU nU=T();
			while (nU.u)
			{
				if (MD.F<string,string>(text,"[",955,982))
				{
					text=hA.K<string,string>(text,", ",354,266);
				}
				text=LSE.D<string,string,string,string>(text,"(",rS.sZ.j<object>(nU.m(),717,649),")",46,17);
			}
			return text+"]";
		}
		internal static float R(float a,char b,short c)
		{
			float result=default(float);
			int d=0,e=2,f=0;
			while (true)
			{
				switch (e)
				{
					case 0:
					case 1:
						d=0;
						e=2;
						break;
					case 2:
						e=((b^c)-30^d)==0?LTc.TFK.OM[414]-44596:LkT.Tce.OJ[354]-11450;
						break;
					case 3:
					case 7:
						d++;
						f=b*b;
						f=b+f;
						e=10;
						break;
					case 4:
						result=System.Math.Abs(a);
						e=7;
						break;
					case 5:
						e=2;
						break;
					case 6:
						return result;
					case 8:
						e=10;
						break;
					case 10:
						e=f%2==0?Uc.OR[353]-52288:LTc.TFK.OM[325]-59970;
						break;
					case 11:
						result=a;
						e=LkA.OQ[52];
						break;
					default:
						e=LTZ.TFL.Os[160]-94;
						break;
				}
			}
		}
		/// <summary>
		/// Iterator keeping the previous cell O and the current cell G, starting at the head
		/// sentinel with O null.
		/// </summary>
		private sealed class TWK:nU
		{
			internal LSW O;
			internal LSW G;
			private readonly LSF cjn;
			public TWK(LSF a)
			{
				cjn=a;
				O=null;
				G=cjn.M;
			}
			public bool HasNext
			{
				get
				{
					return !(G.p(O)==cjn.w);
				}
			}
			/// <summary>
			/// Moves one cell forward and returns that cell's edge.
			/// </summary>
			public object m()
			{
				LSW lSW=G;
				G=G.p(O);
				O=lSW;
				return G.J();
			}
			/// <summary>
			/// Steps back one cell, then unlinks the cell last returned by m, so the next m
			/// continues with the cell that followed it.
			/// </summary>
			public void c()
			{
				LSW lSW=O;
				O=O.p(G);
				G=lSW;
				G.p(O).e();
			}
		}
	}
}

namespace p
{
	internal partial class LSO
	{
		/// <summary>
		/// Endpoints; h is resolved through mO when it reports my(), D never is.
		/// </summary>
		private LSM h;
		private LSM D;
		/// <summary>
		/// Mark set by XX; ma() turns false once it is set.
		/// </summary>
		private bool A;
		/// <summary>
		/// Orientation sign, 1 on creation and negated by each F call.
		/// </summary>
		private int R;
		internal LSO(LSM a,LSM b,LZ c)
		{
			R=1;
			j=null;
			j=new Lr();
			j.Add(c);
			h=a;
			D=b;
		}
		/// <summary>
		/// Leaves j null, which makes mu() true; the LSM messages call such an edge a shortcut.
		/// </summary>
		internal LSO(LSM a,LSM b)
		{
			R=1;
			j=null;
			h=a;
			D=b;
		}
		public override string ToString()
		{
			string text=LSx.X<string,string,string>(h.mt(),"->",D.mt(),'ͫ',823);
			if (R<0)
			{
				text=hA.K<string,string>("-",text,523,611);
			}
			if (this.mu())
			{
				text=hA.K<string,string>(text,"*",869,781);
			}
			// " (ne)" is appended while the edge is unmarked.
			if (!(this.XR()))
			{
				text+=" (ne)";
			}
			return text;
		}
		internal virtual Lr X()
		{
			return j;
		}
		internal virtual bool mu()
		{
			return j==null;
		}
		internal virtual bool ma()
		{
			if (j!=null)
			{
				return !(A);
			}
			return false;
		}
		/// <summary>
		/// Returns the opposite endpoint of a. h is resolved first, so a must match the resolved
		/// node or D; otherwise it throws.
		/// </summary>
		internal virtual LSM hs(LSM a)
		{
			if (h.my())
			{
				h=h.mO();
			}
			if (h==a)
			{
				return D;
			}
			if (D==a)
			{
				return h;
			}
			throw new System.Exception("The edge "+rS.sZ.j<object>(this,163,231)+" is not connected to the node "+rS.sZ.j<object>(a,700,760)+"!");
		}
		internal virtual void T(LSM a)
		{
			h=a;
		}
		internal virtual LSM N()
		{
			if (h.my())
			{
				h=h.mO();
			}
			return h;
		}
		internal virtual LSM Y()
		{
			return D;
		}
		internal virtual void F()
		{
			R*=-1;
		}
		internal virtual int T()
		{
			return R;
		}
		/// <summary>
		/// Needs an edge built with an LZ, since the other constructor leaves j null.
		/// </summary>
		internal virtual void hs(LZ a)
		{
			j.Add(a);
		}
		internal virtual int o()
		{
			if (j==null)
			{
				return 0;
			}
			return j.A;
		}
		internal virtual LZ Xu()
		{
			return (LZ)j.u;
		}
		internal virtual void XX()
		{
			A=true;
		}
		internal virtual bool XR()
		{
			return A;
		}
		/// <summary>
		/// Weight of a plain edge; LSB.rZ adds two of these for the edge it creates.
		/// </summary>
		internal virtual int mZ()
		{
			return 1;
		}
	}
}

namespace p
{
	/// <summary>
	/// List cell holding edge A with two unordered links R and V.
	/// </summary>
	internal sealed class LSW
	{
		internal LSW R;
		internal LSW V;
		internal LSO A;
		internal static byte[] On;
		internal LSW(LSO a,LSW b,LSW c)
		{
			A=a;
			R=b;
			V=c;
		}
		internal LSO J()
		{
			return A;
		}
		/// <summary>
		/// Returns the neighbour across from a; if a matches both links (for example both null), V
		/// is returned.
		/// </summary>
		internal LSW p(LSW a)
		{
			if (a==R)
			{
				return V;
			}
			if (a==V)
			{
				return R;
			}
			throw new System.Exception("Link not known!");
		}
		internal LSW hh(int a)
		{
			if (a==0)
			{
				return R;
			}
			return V;
		}
		internal void mv(int a,LSW b)
		{
			if (a==0)
			{
				R=b;
				return;
			}
			V=b;
		}
		/// <summary>
		/// Replaces the link equal to a with b, checking R first.
		/// </summary>
		internal void my(LSW a,LSW b)
		{
			if (a==R)
			{
				R=b;
				return;
			}
			if (a==V)
			{
				V=b;
				return;
			}
			throw new System.Exception("Link not known!");
		}
		internal int hh(LSW a)
		{
			if (a==R)
			{
				return 0;
			}
			if (a==V)
			{
				return 1;
			}
			throw new System.Exception("Element not adjacent to this element!");
		}
		/// <summary>
		/// Joins the two neighbours directly, clears both own links and returns this cell for
		/// reuse.
		/// </summary>
		internal LSW e()
		{
			if (R!=null)
			{
				R.my(this,V);
			}
			if (V!=null)
			{
				V.my(this,R);
			}
			R=null;
			V=null;
			return this;
		}
		/// <summary>
		/// Inserts b between this cell and its neighbour opposite a. Example: with a==R, b takes
		/// V's place, b.V is the old V and b.R is this cell. The opposite neighbour must be
		/// non-null.
		/// </summary>
		internal void mv(LSW a,LSW b)
		{
			if (a==R)
			{
				V.my(this,b);
				b.mv(1,V);
				V=b;
				b.mv(0,this);
				return;
			}
			if (a==V)
			{
				R.my(this,b);
				b.mv(0,R);
				R=b;
				b.mv(1,this);
				return;
			}
			throw new System.Exception("Link not known!");
		}
		/// <summary>
		/// Splices all cells of b on the side opposite a and then resets b to empty; an empty b
		/// leaves everything unchanged.
		/// </summary>
		internal void my(LSW a,LSF b)
		{
			if (!(b.p()))
			{
				if (a==R)
				{
					V.my(this,b.z());
					b.hj(V);
					V=b.N();
					b.hq(this);
				}
				else if (a==V)
				{
					R.my(this,b.z());
					b.hj(R);
					R=b.N();
					b.hq(this);
				}
				else
				{
					throw new System.Exception("Link not known!");
				}
				b.X();
			}
		}
		/// <summary>
		/// Inserts b on link a. Example with a=0: b.R is the old R, b.V is this cell, and the old R
		/// now points to b.
		/// </summary>
		internal LSW my(int a,LSW b)
		{
			LSW lSW=hh(a);
			b.mv(a,lSW);
			b.mv(a^1,this);
			lSW.my(this,b);
			mv(a,b);
			return b;
		}
		internal LSW my(int a,LSO b)
		{
			return my(a,new LSW(b,null,null));
		}
	}
}


namespace p
{
	internal sealed partial class LSB:LSM
	{
		private nD cjo;
		private int B;
		private int W;
		private int o;
		private LSE m;
		private LSO L;
		/// <summary>
		/// B, W and o all start at b, so the int.MaxValue defaults are overwritten at once; c
		/// becomes L.
		/// </summary>
		internal LSB(nD a,int b,LSO c)
		{
			B=-1;
			W=int.MaxValue;
			o=int.MaxValue;
			cjo=null;
			m=new LSE();
			l=new Lr();
			n=new Lr();
			q=null;
			cjo=a;
			B=b;
			o=b;
			W=b;
			L=c;
		}
		public override string ToString()
		{
			if (y!=null)
			{
				return LDM.e(mv(),'ɋ',543)+": "+rS.sZ.j<object>(y,13,73);
			}
			return Convert.ToString(mv());
		}
		internal override string mt()
		{
			return LDM.e(mv(),'ͥ',817);
		}
		internal override LSB mO()
		{
			return this;
		}
		internal LSh hP(LSc a)
		{
			return m.hE(a);
		}
		internal LSh hm(LSc a)
		{
			return m.ht(a);
		}
		internal LSE X()
		{
			return m;
		}
		internal Lr V()
		{
			return l;
		}
		/// <summary>
		/// Joins edge end b of a with this node's edge end c: each end's opposite node and its end
		/// index are found, and LSA.A creates a new edge weighted by the sum of both mZ values. An
		/// edge popped from lSM2 by DD is put back at the front (num2 0) or back (num2 1). Finally
		/// a's list is spliced to the front of y when c is 0, or to the back otherwise; the new
		/// edge is returned.
		/// </summary>
		internal LSO rZ(LSc a,int b,int c)
		{
			LSO lSO=a.hf(b);
			if (lSO==null)
			{
				Lnx.a<System.IO.TextWriter,string>(iP.u(181,131),"Error!",'Ɵ','ǀ');
			}
			LSM lSM=lSO.hs(a);
			int num=lSM.mt(lSO,b^1);
			LSO lSO2=hf(c);
			LSM lSM2=lSO2.hs(this);
			LSO lSO3=lSM2.DD();
			int num2=lSM2.mt(lSO2,c^1);
			LSO lSO4=LSA.A(lSM,lSM2,num,num2,lSO.mZ()+lSO2.mZ());
			if (lSO3!=null)
			{
				if (num2==0)
				{
					lSM2.hL(lSO3);
				}
				else if (num2==1)
				{
					lSM2.hD(lSO3);
				}
			}
			a.J();
			if (b==c)
			{
				a.l();
			}
			if (c==0)
			{
				y.hj(a.U());
			}
			else
			{
				y.hf(a.U());
			}
			return lSO4;
		}
		/// <summary>
		/// Creates cjp on first use; T later splices each recorded node's list onto y.
		/// </summary>
		internal void hI(LSc a)
		{
			if (cjp==null)
			{
				cjp=new Lr();
			}
			cjp.Add(a);
		}
		/// <summary>
		/// Appends the list of each recorded LSc to y in insertion order and calls J on it; nothing
		/// happens when none were recorded.
		/// </summary>
		internal void T()
		{
			if (cjp!=null)
			{
				nU nU=cjp.r();
				while (true)
				{
					if (!(nU.u))
					{
						break;
					}
					LSc lSc=(LSc)nU.m();
					y.hf(lSc.U());
					lSc.J();
				}
			}
		}
		internal Lr N()
		{
			return cjp;
		}
		internal override int mv()
		{
			return B;
		}
		/// <summary>
		/// Resets all three values to a, as the constructor does.
		/// </summary>
		internal void mt(int a,LSO b)
		{
			B=a;
			W=a;
			o=a;
			L=b;
		}
		internal nD z()
		{
			return cjo;
		}
		internal LSO Eu()
		{
			return L;
		}
		/// <summary>
		/// Number of the node across L, or -1 when L is null.
		/// </summary>
		internal int EE()
		{
			if (L==null)
			{
				return -1;
			}
			return L.hs(this).mv();
		}
		/// <summary>
		/// W is updated through yU.E, then o is lowered to at most W.
		/// </summary>
		internal void hw(int a)
		{
			W=yU.E(W,a,808,'̈');
			o=Math.Min(W,o);
		}
		internal void hL(int a)
		{
			o=yU.E(o,a,538,'Ⱥ');
		}
		internal int Ej()
		{
			return o;
		}
		internal void hI(LSO a)
		{
			l.c(a);
		}
		internal Lr EQ()
		{
			return n;
		}
		internal LSO ER()
		{
			return (LSO)l.E;
		}
		internal void hP(LSO a)
		{
			n.c(a);
		}
		/// <summary>
		/// -1 when n is empty, so EC()==a in hP is false for any non-negative a.
		/// </summary>
		internal int EC()
		{
			if (n.P)
			{
				return -1;
			}
			return ((LSO)n.E).N().mv();
		}
		/// <summary>
		/// int.MaxValue when n is empty.
		/// </summary>
		internal int Ep()
		{
			if (n.P)
			{
				return int.MaxValue;
			}
			return ((LSO)n.u).N().mv();
		}
		internal LSO EI()
		{
			if (n.P)
			{
				return null;
			}
			LSO lSO=(LSO)n.e();
			return lSO;
		}
		internal LSO EK()
		{
			if (n.P)
			{
				return null;
			}
			return (LSO)n.E;
		}
		/// <summary>
		/// True at once when W is below a. Otherwise m.Y() decides, and the result is false if it
		/// is null. Example: W=3, a=5 gives true without consulting m.
		/// </summary>
		internal bool hm(int a)
		{
			if (W>=a)
			{
				if (m.Y()==null)
				{
					return false;
				}
				return m.Y().hy(a);
			}
			return true;
		}
		internal bool hw(LSc a)
		{
			return m.Y()==a;
		}
		internal bool hD(int a)
		{
			if (m.pI()==null)
			{
				return false;
			}
			return m.pI().i(a);
		}
		internal bool hP(int a)
		{
			return this.hD(a) || EC()==a;
		}
		/// <summary>
		/// True only when both hP(a) and hm(a) are false.
		/// </summary>
		internal bool hI(int a)
		{
			return !(this.hP(a)) && !(this.hm(a));
		}
		/// <summary>
		/// Creates q on first use.
		/// </summary>
		internal void hI(LZ a)
		{
			if (q==null)
			{
				q=new Lr();
			}
			q.Add(a);
		}
		internal Lr Ef()
		{
			return q;
		}
		/// <summary>
		/// Replaces q outright; a null argument empties it for Ef.
		/// </summary>
		internal void hI(Lr a)
		{
			q=a;
		}
	}
}
