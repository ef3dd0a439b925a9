/*
 * Planarization handlers plus a node-and-edge structure whose incident-edge lists are built from
 * links with no fixed direction. DjC first asks DjS (backed by Djy) whether the planarization can
 * be handled directly; if not, it passes the work to a caller-supplied handler, and it records
 * which path ran so that g() reads the result from the same one. DxD holds a node's incident edges
 * as DxU links between two sentinels, so a whole list can be reversed by swapping its sentinels
 * and spliced into another list in constant time. DxV uses those splices to absorb another node's
 * incident edges and to create a joining edge through Djy.r. DxG keeps a separate ring of DxL
 * links around one sentinel.
 */
using System;
using System.IO;
using zaldaNia.jalsaTro.Algorithms;

namespace B
{
	internal sealed partial class Djt : bU, DGD
	{
		private Graph graph;
		/// <summary>
		/// Every item the cursor yields while cursor.C holds is passed to planarization.S first.
		/// Only after that pass do f() and the final d(...) call run, using the item at the
		/// position cursor.z() gives.
		/// </summary>
		public void aI(DVq planarization)
		{
			graph = planarization.k();
			WT(graph);
			wx.t(0, "  Create reversed edges ...");
			wD cursor = graph.OI();
			cursor.z();
			while (true)
			{
				if (!cursor.C)
				{
					break;
				}
				planarization.S(cursor.b);
				cursor.p();
			}
			planarization.f();
			cursor.z();
			planarization.d(planarization.Gx(cursor.b));
		}
		[global::System.Runtime.CompilerServices.SpecialName]
		public wL g()
		{
			return i;
		}
		/// <summary>
		/// Edges with skip set are ignored entirely. Any other edge is collected in i, which g()
		/// returns, and is also handed to owner.x.Bm.
		/// </summary>
		protected override void L(Dz edge, wG owner, bool skip)
		{
			if (!skip)
			{
				i.Add(edge);
				owner.x.Bm(edge);
			}
		}
		/// <summary>
		/// i is created here, so g() returns a non-null list even before aI runs.
		/// </summary>
		public Djt()
		{
			i = new wL();
			graph = null;
		}
	}

	/// <summary>
	/// Runs the planar handler first and calls B only when that check fails. The result must then
	/// be read through g() from whichever handler did the work.
	/// </summary>
	internal sealed class DjC : DGD
	{
		internal DGD B;
		/// <summary>
		/// 0 until aI runs, 1 when the planar check succeeded, 2 when B produced the result. g()
		/// uses it to pick the source.
		/// </summary>
		private int state;
		private DjS planarHandler;
		/// <param name="nonPlanarHandler">The planarization that should be used for non-planar graphs!
		/// This handler will only be invoked, if the graph is non-planar!</param>
		public DjC(DGD nonPlanarHandler)
		{
			// Null is rejected up front, so B is never null once construction succeeds.
			this.B = null;
			if (nonPlanarHandler == null)
			{
				throw new ArgumentException("You must specify a handler for non-planar graphs!");
			}
			this.B = nonPlanarHandler;
			planarHandler = new DjS();
		}
		public void aI(DVq planarization)
		{
			// A true result means the planar path already did the work, so B is skipped. With
			// false, B runs on the same planarization and state becomes 2.
			if (planarHandler.qH(planarization))
			{
				state = 1;
				return;
			}
			this.B.aI(planarization);
			state = 2;
		}
		/// <summary>
		/// Calling g() before aI throws. Otherwise the result comes from the handler that actually
		/// ran; for example, after a failed planar check (state 2) it comes from B.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		public wL g()
		{
			if (state == 0)
			{
				throw new Exception("Invalid Execution Order: call 'createPlanarization' first!");
			}
			if (state == 1)
			{
				return planarHandler.a();
			}
			return this.B.g();
		}
	}
	/// <summary>
	/// Wraps a cursor and caches cursor.C in valid after every move, so Ok reflects the position as
	/// of the last call made through this wrapper.
	/// </summary>
	internal sealed class DjN : DGH
	{
		private wD cursor;
		private bool valid;
		public DjN(wD cursor)
		{
			// R() is applied once during construction and valid is captured immediately, so Ok is
			// meaningful before any move.
			this.cursor = cursor;
			this.cursor.R();
			valid = this.cursor.C;
		}
		public void ax(Dz[] ends)
		{
			if (ends == null)
			{
				throw new ArgumentException("Parameter == null");
			}
			if (ends.Length < 2)
			{
				throw new ArgumentException("Parameter Array Size < 2");
			}
			if (!valid)
			{
				throw new Exception("Cursor is not valid");
			}
			// Both ends are read from cursor.b, separated by Bo(). Be() is called afterwards, so
			// each call leaves the cursor where Be() places it.
			ends[0] = cursor.b;
			cursor.Bo();
			ends[1] = cursor.b;
			cursor.Be();
		}
		public bool Ok
		{
			get
			{
				return valid;
			}
		}
		public void T()
		{
			cursor.T();
			valid = cursor.C;
		}
		public void p()
		{
			cursor.p();
			valid = cursor.C;
		}
		public void R()
		{
			cursor.R();
			valid = cursor.C;
		}
		public void z()
		{
			cursor.z();
			valid = cursor.C;
		}
		/// <summary>
		/// A fresh two-element array is made on every read, so callers may keep the returned value.
		/// An invalid cursor makes this getter throw.
		/// </summary>
		public object Current
		{
			get
			{
				Dz[] ends = new Dz[2];
				ax(ends);
				return ends;
			}
		}
		public int Size
		{
			get
			{
				return cursor.u;
			}
		}
	}
	/// <summary>
	/// Forwards every call to one Djy instance, so results obtained through qH and j share that
	/// instance's state.
	/// </summary>
	internal sealed class DjS
	{
		internal Djy l;
		public DjS()
		{
			l = new Djy();
		}
		public bool qH(Graph graph)
		{
			return l.qm(graph);
		}
		public bool qH(DVq planarization)
		{
			return l.qC(planarization);
		}
		[global::System.Runtime.CompilerServices.SpecialName]
		public wL a()
		{
			return l.h();
		}
		public bool j(DVq planarization)
		{
			return l.YY(planarization);
		}
	}
	internal abstract class Djz
	{
		/// <summary>
		/// The Graph that owns this element.
		/// </summary>
		internal Graph U;
		protected abstract void sF();
		/// <summary>
		/// Creates a new graph element.
		/// </summary>
		internal Djz()
		{
		}
		/// <summary>
		/// Creates a new graph element.
		/// </summary>
		/// <param name="graph">The owning graph.</param> 
		internal Djz(Graph graph)
		{
			// Goes through Y so that setting the owner and running the sF hook happen the same way
			// here as on later owner changes. Because sF is abstract, the subclass override runs
			// before the subclass constructor body.
			Y(graph);
		}
		/// <summary>
		/// Sets the owner graph of this element.
		/// </summary>
		/// <param name="graph">The new owner graph.</param> 
		internal virtual void Y(Graph graph)
		{
			// sF runs after U is assigned, so an override already sees the new owner.
			U = graph;
			sF();
		}
		internal abstract wq qI(wG p0);
		internal abstract wq sN();
	}
	/// <summary>
	/// The abstract implementation of the node search tree.
	/// </summary>
	internal abstract class DxM
	{
		/// <summary>
		/// The incident edges of this node.
		/// </summary>
		internal DxD t;
		/// <summary>
		/// t is shared by every member below. Side 0 means the first end of t and side 1 the last
		/// end.
		/// </summary>
		internal abstract string sk();
		internal abstract int sD();
		internal abstract DxV se();
		internal virtual DxD l()
		{
			return t;
		}
		internal virtual Dxw qu(Dxw edge)
		{
			return t.qk(edge);
		}
		internal virtual Dxw Y()
		{
			return t.qi();
		}
		internal virtual Dxw U()
		{
			return t.qN();
		}
		internal virtual Dxw X(int side)
		{
			if (side == 0)
			{
				return t.qi();
			}
			return t.qN();
		}
		/// <summary>
		/// The side is read from the list only when it holds more than one element. An edge at
		/// neither end throws; with zero or one element, defaultSide is returned unchanged.
		/// </summary>
		internal virtual int so(Dxw edge, int defaultSide)
		{
			if (t.qv())
			{
				if (t.qi() == edge)
				{
					return 0;
				}
				if (t.qN() == edge)
				{
					return 1;
				}
				throw new Exception("Edge " + Ui.L<object>(edge, 832, '\u0308') + " not adjacent to the node" + Ui.L<object>(this, 524, '\u0244') + "!");
			}
			return defaultSide;
		}
		/// <summary>
		/// Whichever end edge qualifies, the first end being checked before the last, has its link
		/// unlinked with h() and is returned. A non-null result has therefore already been removed
		/// from t. Null means neither end qualified.
		/// </summary>
		internal virtual Dxw xs()
		{
			if (t.qi().sp())
			{
				return t.qq().h().S();
			}
			if (t.qN().sp())
			{
				return t.qX().h().S();
			}
			return null;
		}
		internal virtual bool xx()
		{
			return t.qv();
		}
		internal virtual DxU qx(Dxw edge)
		{
			return t.qF(edge);
		}
		internal virtual DxU qa(Dxw edge)
		{
			return t.qN(edge);
		}
		/// <summary>
		/// Removes the sT() edge at the given side from this node, then takes it off the opposite
		/// node too if it sits at either end there. An edge found deeper in the opposite list stays
		/// in place.
		/// </summary>
		internal virtual void U(int side)
		{
			DxM opposite = null;
			Dxw shortcut = null;
			if (side == 0 && t.qi().sT())
			{
				opposite = t.qi().qo(this);
				shortcut = t.qq().h().S();
			}
			else if (side == 1 && t.qN().sT())
			{
				opposite = t.qN().qo(this);
				shortcut = t.qX().h().S();
			}
			else
			{
				throw new Exception("Couldn't find any Shortcut-Edge!");
			}
			if (opposite.Y() == shortcut)
			{
				opposite.l().qq().h();
			}
			else if (opposite.U() == shortcut)
			{
				opposite.l().qX().h();
			}
		}
		/// <summary>
		/// Adds edge next to neighbour, which must be at an end of t. qa prepends and qx appends.
		/// When t has one element, that element is both first and last, so side decides: 0 prepends
		/// and 1 appends.
		/// </summary>
		internal virtual void Jz(Dxw edge, Dxw neighbour, int side)
		{
			if (t.qi() == neighbour)
			{
				if (this.xx())
				{
					this.qa(edge);
				}
				else if (side == 0)
				{
					this.qa(edge);
				}
				else
				{
					this.qx(edge);
				}
			}
			else if (t.qN() == neighbour)
			{
				this.qx(edge);
			}
			else
			{
				throw new Exception("Edge was not found!");
			}
		}
		/// <summary>
		/// End edges are unlinked directly; any other position falls back to a linear search that
		/// removes the first matching link.
		/// </summary>
		internal virtual void qq(Dxw edge)
		{
			if (t.qi() == edge)
			{
				t.qq().h();
			}
			else if (t.qN() == edge)
			{
				t.qX().h();
			}
			else
			{
				t.qD(edge);
			}
		}
		internal virtual bool so()
		{
			return false;
		}
		internal DxM()
		{
			t = new DxD();
		}
		internal virtual string P()
		{
			return Ui.L<object>(t, 747, '\u02A3');
		}
	}
	/// <summary>
	/// The list of incident edges.
	/// </summary>
	internal sealed class DxD
	{
		/// <summary>
		/// first sentinel of this list
		/// </summary>
		private DxU head;
		/// <summary>
		/// last sentinel of this list
		/// </summary>
		private DxU tail;
		/// <summary>
		/// head.N points at tail and tail.cdv at head, while the other slot of each sentinel stays
		/// null. head.U(null) and tail.U(null) therefore give the first and last real links, or the
		/// opposite sentinel when the list is empty.
		/// </summary>
		internal DxD()
		{
			head = new DxU(null, null, null);
			tail = new DxU(null, null, head);
			head.se(0, tail);
		}
		/// <summary>
		/// Empty exactly when the link after head is tail itself.
		/// </summary>
		internal bool X()
		{
			return head.U((DxU)null) == tail;
		}
		internal void P()
		{
			head.se(0, tail);
			head.se(1, null);
			tail.se(1, head);
			tail.se(0, null);
		}
		/// <summary>
		/// Links have no fixed direction, so exchanging the sentinels reverses the whole list in
		/// constant time without touching any element.
		/// </summary>
		internal void U()
		{
			DxU first = head;
			head = tail;
			tail = first;
		}
		/// <returns>An iterator iterating over all elements.</returns>
		public wq qa()
		{
			return new DxD.VTp(this);
		}
		internal DxU qF(Dxw edge)
		{
			DxU link = new DxU(edge, null, null);
			this.qF(link);
			return link;
		}
		internal void qF(DxU link)
		{
			// The neighbour of the last link that is not tail becomes the predecessor, so se
			// inserts link between the last link and tail. In an empty list the last link is head
			// and the predecessor is null, which lands link between the two sentinels.
			DxU predecessor = tail.U(null).U(tail);
			tail.U(null).se(predecessor, link);
		}
		internal DxU qN(Dxw edge)
		{
			DxU link = new DxU(edge, null, null);
			qk(link);
			return link;
		}
		/// <summary>
		/// Passing null as predecessor works because a sentinel's unused slot is null. The new link
		/// goes between head and the first element, whichever slot head uses after a reversal.
		/// </summary>
		internal void qk(DxU link)
		{
			head.se((DxU)null, link);
		}
		/// <summary>
		/// Splices every link of list after the last element. DxU.sT then resets list to empty, so
		/// the links move rather than being shared.
		/// </summary>
		internal void qF(DxD list)
		{
			DxU predecessor = tail.U(null).U(tail);
			tail.U(null).sT(predecessor, list);
		}
		internal void qN(DxD list)
		{
			head.sT((DxU)null, list);
		}
		/// <summary>
		/// list is reversed before splicing, so its elements arrive here in the opposite order; for
		/// example, [a, b] appended to [x] gives [x, b, a].
		/// </summary>
		internal void qk(DxD list)
		{
			list.U();
			this.qF(list);
		}
		internal void qD(DxD list)
		{
			list.U();
			this.qN(list);
		}
		internal void qD(Dxw edge)
		{
			// The first link holding edge is removed; when no edge matches, nothing is removed.
			wq iterator = this.qa();
			while (iterator.M)
			{
				if (iterator.m() == edge)
				{
					iterator.C();
					return;
				}
			}
		}
		internal DxU qq()
		{
			return head.U((DxU)null);
		}
		internal DxU qX()
		{
			return tail.U((DxU)null);
		}
		internal DxU qo()
		{
			return head;
		}
		internal DxU qs()
		{
			return tail;
		}
		internal Dxw qi()
		{
			return head.U((DxU)null).S();
		}
		internal Dxw qN()
		{
			return tail.U((DxU)null).S();
		}
		/// <summary>
		/// Returns the second element. With a single element the second link is tail, whose edge is
		/// null.
		/// </summary>
		internal Dxw qk()
		{
			DxU link = head.U((DxU)null);
			if (link != null)
			{
				link = link.U(head);
			}
			return link.S();
		}
		internal DxU qe()
		{
			DxU link = head.U((DxU)null);
			if (link != null)
			{
				link = link.U(head);
			}
			return link;
		}
		/// <summary>
		/// Second-to-last edge. It is null for both single-element and empty lists, because the
		/// link reached is then head or null.
		/// </summary>
		internal Dxw qd()
		{
			DxU link = tail.U((DxU)null).U(tail);
			if (link != null)
			{
				return link.S();
			}
			return null;
		}
		internal DxU qH()
		{
			DxU link = tail.U((DxU)null).U(tail);
			if (link != null)
			{
				return link;
			}
			return null;
		}
		/// <summary>
		/// Rewires only the last link's side that pointed at tail. The caller must update the new
		/// link's side itself, as the splice in DxU.sT does.
		/// </summary>
		internal void qN(DxU link)
		{
			tail.U((DxU)null).sT(tail, link);
		}
		internal void qD(DxU link)
		{
			head.U((DxU)null).sT(head, link);
		}
		/// <summary>
		/// Gives the edge at the end opposite edge. For a one-element list, first and last are the
		/// same, so the element itself comes back.
		/// </summary>
		internal Dxw qk(Dxw edge)
		{
			if (!X())
			{
				if (head.U((DxU)null).S() == edge)
				{
					return tail.U((DxU)null).S();
				}
				if (tail.U((DxU)null).S() == edge)
				{
					return head.U((DxU)null).S();
				}
				throw new Exception(DxL.i(new string[] { "Element ", Ui.L<object>(edge, 353, '\u0129'), " is not at one of the ends of the list ", Ui.L<object>(this, 160, '\u00E8'), "!" }, 605, 566));
			}
			throw new Exception("Cannot search for the opposite element if list is empty!");
		}
		/// <returns>Checks if list contains more than one element.</returns>
		internal bool qv()
		{
			// Compares the edges of the two end links, so a list whose two ends hold the same edge
			// also yields false.
			if (!X())
			{
				return head.U((DxU)null).S() != tail.U((DxU)null).S();
			}
			return false;
		}
		/// <returns>String-Representation of this list</returns>
		public override string ToString()
		{
			string text = "[";
			wq iterator = this.qa();
			while (iterator.M)
			{
				if (Nt.m<string, string>(text, "[", 484, 488))
				{
					text = PM.B<string, string>(text, ", ", '\u01F1', 409);
				}
				text = DxU.I<string, string, string, string>(text, "(", Ui.L<object>(iterator.m(), 579, '\u020B'), ")", '\u0186', 476);
			}
			return text + "]";
		}
		/// <summary>
		/// k is the link stepped from and cdt the current link. Both are needed because DxU.U finds
		/// the next link from the previous one.
		/// </summary>
		private sealed class VTp : wq
		{
			internal DxU k;
			internal DxU cdt;
			private readonly DxD list;
			public VTp(DxD list)
			{
				this.list = list;
				k = null;
				cdt = this.list.head;
			}
			public bool M
			{
				get
				{
					return cdt.U(k) != list.tail;
				}
			}
			public object m()
			{
				DxU previous = cdt;
				cdt = cdt.U(k);
				k = previous;
				return cdt.S();
			}
			/// <summary>
			/// Steps back to the previous link before unlinking the current one. The next m() then
			/// continues with the element after the removed one.
			/// </summary>
			public void C()
			{
				DxU previous = k;
				k = k.U(cdt);
				cdt = previous;
				cdt.U(k).h();
			}
		}
	}
	/// <summary>
	/// An edge connecting two nodes.
	/// </summary>
	internal partial class Dxw
	{
		private DxM source;
		private DxM target;
		/// <summary>
		/// Whether or not this edge has already been visited.
		/// </summary>
		private bool visited;
		/// <summary>
		/// The orientation of this edge, either 1 or -1.
		/// </summary>
		private int orientation;
		/// <summary>
		/// Creates a new edge.
		/// </summary>
		internal Dxw(DxM source, DxM target, Dz original)
		{
			// Orientation starts at 1 and P() flips it between 1 and -1. This constructor gives D
			// one entry, the original edge.
			orientation = 1;
			D = null;
			D = new Dx();
			D.Add(original);
			this.source = source;
			this.target = target;
		}
		/// <summary>
		/// D stays null, which makes sT() true and sp() false for this edge.
		/// </summary>
		internal Dxw(DxM source, DxM target)
		{
			orientation = 1;
			D = null;
			this.source = source;
			this.target = target;
		}
		/// <summary>
		/// Returns a human readable string representation of this instance which includes
		/// the edge's two end points.
		/// </summary>
		public override string ToString()
		{
			string text = zK.X<string, string, string>(source.sk(), "->", target.sk(), 579, 638);
			if (orientation < 0)
			{
				text = PM.B<string, string>("-", text, '\u02BE', 726);
			}
			if (sT())
			{
				text = PM.B<string, string>(text, "*", '\u0277', 543);
			}
			if (!this.qD())
			{
				text += " (ne)";
			}
			return text;
		}
		internal virtual Dx j()
		{
			return D;
		}
		internal virtual bool sT()
		{
			return D == null;
		}
		/// <summary>
		/// True only for edges that have D and have not been marked by qM.
		/// </summary>
		internal virtual bool sp()
		{
			if (D != null)
			{
				return !visited;
			}
			return false;
		}
		/// <summary>
		/// Gives the end other than node, throwing when node is neither end. A source that reports
		/// so() is first replaced by its se().
		/// </summary>
		internal virtual DxM qo(DxM node)
		{
			if (source.so())
			{
				source = source.se();
			}
			if (source == node)
			{
				return target;
			}
			if (target == node)
			{
				return source;
			}
			throw new Exception("The edge " + Ui.L<object>(this, 882, '\u033A') + " is not connected to the node " + Ui.L<object>(node, 880, '\u0338') + "!");
		}
		internal virtual void X(DxM node)
		{
			source = node;
		}
		internal virtual DxM U()
		{
			if (source.so())
			{
				source = source.se();
			}
			return source;
		}
		internal virtual DxM E()
		{
			return target;
		}
		internal virtual void P()
		{
			orientation *= -1;
		}
		internal virtual int qy()
		{
			return orientation;
		}
		internal virtual void qo(Dz original)
		{
			D.Add(original);
		}
		/// <summary>
		/// Zero for edges without D, otherwise D.C.
		/// </summary>
		internal virtual int qq()
		{
			if (D == null)
			{
				return 0;
			}
			return D.C;
		}
		internal virtual Dz qw()
		{
			return (Dz)D.u;
		}
		internal virtual void qM()
		{
			visited = true;
		}
		internal virtual bool qD()
		{
			return visited;
		}
		/// <summary>
		/// Every edge shown here returns 1. DxV.Jz adds the values of the two merged edges, so
		/// merging two such edges yields 2.
		/// </summary>
		internal virtual int sR()
		{
			return 1;
		}
	}
	/// <summary>
	/// A link object, i.e. an element in the list of incident edges.
	/// </summary>
	internal sealed class DxU
	{
		/// <summary>
		/// N and cdv are the two neighbours with no set meaning of forward or back. Direction only
		/// comes from knowing which neighbour a walk arrived from.
		/// </summary>
		internal DxU N;
		internal DxU cdv;
		internal Dxw cdw;
		internal DxU(Dxw edge, DxU first, DxU second)
		{
			cdw = edge;
			N = first;
			cdv = second;
		}
		/// <returns>The element associated with this link.</returns>
		internal Dxw S()
		{
			return cdw;
		}
		/// <returns>The successor element associated with this link.</returns>
		internal DxU U(DxU from)
		{
			// Returns the neighbour other than from. For example, with N = a and cdv = b, U(a)
			// gives b and U(b) gives a. A link that is neither neighbour throws.
			if (from == N)
			{
				return cdv;
			}
			if (from == cdv)
			{
				return N;
			}
			throw new Exception("Link not known!");
		}
		/// <summary>
		/// Unlike U(from), this indexes the slots directly: 0 is N and anything else is cdv.
		/// </summary>
		internal DxU qe(int index)
		{
			if (index == 0)
			{
				return N;
			}
			return cdv;
		}
		internal void se(int index, DxU link)
		{
			if (index == 0)
			{
				N = link;
			}
			else
			{
				cdv = link;
			}
		}
		/// <summary>
		/// Replaces only this link's reference. Callers update the other side themselves.
		/// </summary>
		internal void sT(DxU oldLink, DxU newLink)
		{
			if (N == oldLink)
			{
				N = newLink;
			}
			else
			{
				if (cdv != oldLink)
				{
					throw new Exception("Link not known!");
				}
				cdv = newLink;
			}
		}
		/// <returns>Either 0 or 1 depending on the link (N or cdv respectively).</returns>
		internal int qe(DxU link)
		{
			if (N == link)
			{
				return 0;
			}
			if (cdv != link)
			{
				throw new Exception("Element not adjacent to this element!");
			}
			return 1;
		}
		/// <summary>
		/// Unlinks this element from its neighbours. Afterwards this element holds
		/// no links any more and cannot be used as a starting point for searching
		/// successor elements.
		/// </summary>
		internal DxU h()
		{
			if (N != null)
			{
				N.sT(this, cdv);
			}
			if (cdv != null)
			{
				cdv.sT(this, N);
			}
			N = null;
			cdv = null;
			return this;
		}
		/// <summary>
		/// Adds the given link in front of or after this element depending on
		/// the given predecessor element. This method can be regarded as the
		/// inverse method to remove (if there were any predecessors and successors).
		/// </summary>
		internal void se(DxU predecessor, DxU link)
		{
			// Puts link on the side away from predecessor, rewiring both neighbours. For example,
			// with N = p and cdv = q, se(p, x) gives p, this, x, q. A predecessor that is not a
			// neighbour throws.
			if (N == predecessor)
			{
				cdv.sT(this, link);
				link.se(1, cdv);
				cdv = link;
				link.se(0, this);
				return;
			}
			if (cdv != predecessor)
			{
				throw new Exception("Link not known!");
			}
			N.sT(this, link);
			link.se(0, N);
			N = link;
			link.se(1, this);
		}
		internal void sT(DxU predecessor, DxD list)
		{
			// An empty list changes nothing. Otherwise the list's first to last elements are
			// placed between this link and its neighbour away from predecessor, and list is then
			// reset to empty.
			if (!list.X())
			{
				if (N != predecessor)
				{
					if (cdv != predecessor)
					{
						throw new Exception("Link not known!");
					}
					N.sT(this, list.qX());
					list.qN(N);
					N = list.qq();
					list.qD(this);
				}
				else
				{
					cdv.sT(this, list.qX());
					list.qN(cdv);
					cdv = list.qq();
					list.qD(this);
				}
				list.P();
			}
		}
		/// <summary>
		/// Inserts a new element between this element and the successor with the given index.
		/// </summary>
		/// <param name="index">Index of the successor.</param>
		/// <param name="link">The new successor.</param>
		/// <returns>The new successor element.</returns>
		internal DxU sT(int index, DxU link)
		{
			// For index 0 the new link lands between this link and N; for any other index it lands
			// between this link and cdv.
			DxU successor = qe(index);
			link.se(index, successor);
			link.se(index ^ 1, this);
			successor.sT(this, link);
			se(index, link);
			return link;
		}
		internal DxU sT(int index, Dxw edge)
		{
			return sT(index, new DxU(edge, null, null));
		}
		/// <summary>
		/// Joins the four arguments in order. An argument that is not a string contributes nothing,
		/// since as yields null and Concat treats null as empty.
		/// </summary>
		internal static string I<T0, T1, T2, T3>(T1 first, T2 second, T0 third, T3 fourth, char key, short check) where T0 : class where T1 : class where T2 : class where T3 : class
		{
			return string.Concat(first as string, second as string, third as string, fourth as string);
		}
	}
	/// <summary>
	/// The actual node implementation as a specific implementation of the node search tree.
	/// </summary>
	internal sealed partial class DxV : DxM
	{
		/// <summary>
		/// The owner of this node.
		/// </summary>
		private wG owner;
		/// <summary>
		/// The index of this node.
		/// </summary>
		private int index;
		private int minLowIndex;
		private int lowIndex;
		/// <summary>
		/// The edge this node got created from, if any.
		/// </summary>
		private Dxw originEdge;
		private DxG links;
		/// <summary>
		/// Fields are first set to defaults and then overwritten, so a new node ends with index,
		/// lowIndex and minLowIndex all equal to the given index.
		/// </summary>
		internal DxV(wG owner, int index, Dxw originEdge)
		{
			this.index = -1;
			lowIndex = 2147483647;
			minLowIndex = 2147483647;
			this.owner = null;
			links = new DxG();
			T = new Dx();
			p = null;
			cdy = new Dx();
			this.owner = owner;
			this.index = index;
			minLowIndex = index;
			lowIndex = index;
			this.originEdge = originEdge;
		}
		public override string ToString()
		{
			if (t != null)
			{
				return yE.q(sD(), 598, 535) + ": " + Ui.L<object>(t, 578, '\u020A');
			}
			return Convert.ToString(sD());
		}
		internal override string sk()
		{
			return yE.q(sD(), 394, 459);
		}
		internal override DxV se()
		{
			return this;
		}
		internal DxL qT(Dxj link)
		{
			return links.qR(link);
		}
		internal DxL qu(Dxj link)
		{
			return links.qz(link);
		}
		internal DxG E()
		{
			return links;
		}
		internal Dx U()
		{
			return cdy;
		}
		/// <summary>
		/// Merges other into this node. The two opposite end nodes are joined by a new edge from
		/// Djy.r, weighted by the sum of both edges' sR(). Any edge that xs() detached from
		/// ownOpposite is put back at the matching end. Finally other's incident list is spliced
		/// in, in front for ownSide 0 and at the back otherwise, which leaves other's list empty.
		/// </summary>
		internal Dxw Jz(Dxj other, int otherSide, int ownSide)
		{
			Dxw otherEdge = ((DxM)other).X(otherSide);
			if (otherEdge == null)
			{
				UH.i<TextWriter, string>(DUP.G(1009, 1010), "Error!", 402, 400);
			}
			DxM otherOpposite = otherEdge.qo((DxM)other);
			int otherOppositeSide = otherOpposite.so(otherEdge, otherSide ^ 1);
			Dxw ownEdge = X(ownSide);
			DxM ownOpposite = ownEdge.qo(this);
			// xs() must run before Djy.r, because it removes the qualifying end edge from
			// ownOpposite. That edge is re-added after the new edge exists.
			Dxw shortcut = ownOpposite.xs();
			int ownOppositeSide = ownOpposite.so(ownEdge, ownSide ^ 1);
			Dxw result = Djy.r(otherOpposite, ownOpposite, otherOppositeSide, ownOppositeSide, otherEdge.sR() + ownEdge.sR());
			if (shortcut != null)
			{
				if (ownOppositeSide == 0)
				{
					ownOpposite.qa(shortcut);
				}
				else if (ownOppositeSide == 1)
				{
					ownOpposite.qx(shortcut);
				}
			}
			other.S();
			if (otherSide == ownSide)
			{
				other.l();
			}
			// Splicing moves the links out of other's incident list, so that list is empty
			// afterwards.
			if (ownSide == 0)
			{
				t.qN(((DxM)other).l());
			}
			else
			{
				t.qF(((DxM)other).l());
			}
			return result;
		}
		internal void qp(Dxj link)
		{
			if (cdx == null)
			{
				cdx = new Dx();
			}
			cdx.Add(link);
		}
		/// <summary>
		/// Every node queued through qp(Dxj) has its incident list appended to t, which empties
		/// that list, and is then passed to S().
		/// </summary>
		internal void X()
		{
			if (cdx != null)
			{
				wq iterator = cdx.B();
				while (iterator.M)
				{
					Dxj link = (Dxj)iterator.m();
					t.qF(((DxM)link).l());
					link.S();
				}
			}
		}
		internal Dx P()
		{
			return cdx;
		}
		internal override int sD()
		{
			return index;
		}
		/// <summary>
		/// Resets the low values together with index, so earlier qq/qa updates do not survive a
		/// renumbering.
		/// </summary>
		internal void so(int newIndex, Dxw edge)
		{
			index = newIndex;
			lowIndex = newIndex;
			minLowIndex = newIndex;
			originEdge = edge;
		}
		internal wG mk()
		{
			return owner;
		}
		internal Dxw mm()
		{
			return originEdge;
		}
		/// <summary>
		/// Index of the node at the other end of originEdge, or -1 when this node has no origin
		/// edge.
		/// </summary>
		internal int mE()
		{
			if (originEdge == null)
			{
				return -1;
			}
			return originEdge.qo(this).sD();
		}
		/// <summary>
		/// After this, minLowIndex is never greater than lowIndex.
		/// </summary>
		internal void qq(int value)
		{
			lowIndex = DK.dT.k(lowIndex, value, 446, 444);
			minLowIndex = Math.Min(lowIndex, minLowIndex);
		}
		internal void qa(int value)
		{
			minLowIndex = DK.dT.k(minLowIndex, value, 611, 609);
		}
		internal int mO()
		{
			return minLowIndex;
		}
		internal void qp(Dxw edge)
		{
			cdy.X(edge);
		}
		internal Dx mU()
		{
			return T;
		}
		internal Dxw mr()
		{
			return (Dxw)cdy.t;
		}
		internal void qT(Dxw edge)
		{
			T.X(edge);
		}
		/// <summary>
		/// Source index of the edge T.t, or -1 when T is empty. mg gives the same for T.u, using
		/// int.MaxValue as its empty value.
		/// </summary>
		internal int mf()
		{
			if (T.A)
			{
				return -1;
			}
			return ((Dxw)T.t).U().sD();
		}
		internal int mg()
		{
			if (T.A)
			{
				return 2147483647;
			}
			return ((Dxw)T.u).U().sD();
		}
		internal Dxw mi()
		{
			if (T.A)
			{
				return null;
			}
			Dxw edge = (Dxw)T.k();
			return edge;
		}
		internal Dxw mj()
		{
			if (T.A)
			{
				return null;
			}
			return (Dxw)T.t;
		}
		/// <summary>
		/// True at once when lowIndex is below value. Otherwise the decision goes to the first
		/// link's FB(value), and is false when there is no first link.
		/// </summary>
		internal bool qu(int value)
		{
			if (lowIndex >= value)
			{
				if (links.ht() != null)
				{
					return links.ht().FB(value);
				}
				return false;
			}
			return true;
		}
		internal bool qq(Dxj link)
		{
			return links.ht() == link;
		}
		internal bool qx(int value)
		{
			return links.hh() != null && links.hh().X(value);
		}
		/// <summary>
		/// Either the last link's X(value) holds or mf() equals value.
		/// </summary>
		internal bool qT(int value)
		{
			if (!this.qx(value))
			{
				return mf() == value;
			}
			return true;
		}
		/// <summary>
		/// True only when qT(value) and qu(value) are both false.
		/// </summary>
		internal bool qp(int value)
		{
			if (!qT(value))
			{
				return !qu(value);
			}
			return false;
		}
		internal void qp(Dz original)
		{
			if (p == null)
			{
				p = new Dx();
			}
			p.Add(original);
		}
		internal Dx ml()
		{
			return p;
		}
		internal void qp(Dx originals)
		{
			p = originals;
		}
	}
	/// <summary>
	/// The list of succeeding links.
	/// </summary>
	internal sealed class DxG
	{
		/// <summary>
		/// The start of this list
		/// </summary>
		internal DxL f;
		/// <summary>
		/// The sentinel f stays in the ring for the whole life of the list and is never returned as
		/// an element.
		/// </summary>
		internal DxG()
		{
			f = new DxL(null, null, null);
			f.FG(f);
			f.l(f);
		}
		internal bool X()
		{
			return f.X() == f;
		}
		/// <returns>An iterator over all succeeding links.</returns>
		public wq l()
		{
			return new DxG.VTU(this);
		}
		internal DxL qR(Dxj link)
		{
			return f.J.FG(link);
		}
		internal void qR(DxL link)
		{
			f.J.X(link);
		}
		internal DxL qz(Dxj link)
		{
			return f.FG(link);
		}
		internal void qz(DxL link)
		{
			f.X(link);
		}
		internal void U(DxG list)
		{
			U().FG(list);
		}
		internal void qR(DxG list)
		{
			f.FG(list);
		}
		internal void qz(DxG list)
		{
			list.hW();
			U(list);
		}
		internal void E(DxG list)
		{
			list.hW();
			this.qR(list);
		}
		internal DxL Y()
		{
			return f.n;
		}
		internal DxL U()
		{
			return f.J;
		}
		/// <summary>
		/// Throws when the link reached from f through n is f itself. E() does the same through J.
		/// </summary>
		internal Dxj S()
		{
			DxL first = f.n;
			if (first != f)
			{
				Dxj removed = first.E();
				first.Y();
				return removed;
			}
			throw new Exception("List is empty! Cannot remove any elements!");
		}
		internal Dxj E()
		{
			DxL last = f.J;
			if (last != f)
			{
				Dxj removed = last.E();
				last.Y();
				return removed;
			}
			throw new Exception("List is empty! Cannot remove any elements!");
		}
		internal Dxj ht()
		{
			return f.n.E();
		}
		internal Dxj hh()
		{
			return f.J.E();
		}
		/// <summary>
		/// Reverts this list of succeeding links.
		/// </summary>
		internal void hW()
		{
			// The loop stops once the walk comes back to the sentinel f, so every link of the
			// ring, f included, is processed exactly once.
			DxL saved = null;
			DxL link = f;
			while (true)
			{
				saved = link.X();
				link.FG(link.U());
				link.l(saved);
				link = link.U();
				if (link == f)
				{
					break;
				}
			}
		}
		public override string ToString()
		{
			string text = "[";
			wq iterator = this.l();
			while (iterator.M)
			{
				if (Nt.m<string, string>(text, "[", 740, 744))
				{
					text = PM.B<string, string>(text, ", ", '\u0174', 284);
				}
				text = DxU.I<string, string, string, string>(text, "(", Ui.L<object>(iterator.m(), 736, '\u02A8'), ")", '\u01F9', 419);
			}
			return text + "]";
		}
		/// <summary>
		/// cdz is the link last returned. M stays true until the link after it through n is the
		/// sentinel f.
		/// </summary>
		private sealed class VTU : wq
		{
			internal DxL cdz;
			private readonly DxG list;
			public VTU(DxG list)
			{
				this.list = list;
				cdz = this.list.f;
			}
			public bool M
			{
				get
				{
					return cdz.n != list.f;
				}
			}
			public object m()
			{
				cdz = cdz.n;
				return cdz.E();
			}
			/// <summary>
			/// Moves cdz back through J before stepping, so the next m() goes on from the link
			/// before the removed one.
			/// </summary>
			public void C()
			{
				DxL previous = cdz.J;
				cdz.Y();
				cdz = previous;
			}
		}
	}
}
