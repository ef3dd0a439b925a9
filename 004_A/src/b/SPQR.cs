using System;
using zaldaNia.jalsaTro.Algorithms;

namespace b {
	/// <summary>
	/// This class provides an abstract unified skeleton node.
	/// </summary>
	internal abstract class Yjj {
		/// <summary>
		/// The associated graph.
		/// </summary>
		internal Graph A = null;

		internal Yjj() {}

		internal Yjj(Graph graph) {
			H(graph);
		}

		/// <summary>
		/// Sets the associated graph.
		/// </summary>
		internal virtual void H(Graph graph) {
			A = graph;
			PE();
		}

		/// <summary>
		/// Initializes all fields.
		/// </summary>
		protected abstract void PE();

		/// <summary>
		/// Returns a cursor over all edges of this node.
		/// </summary>
		internal abstract Rk Eb(RL list);

		/// <summary>
		/// Returns a cursor over all paths and loops of this node.
		/// </summary>
		internal abstract Rk PO();
	}

	/// <summary>
	/// The abstract node class.
	/// </summary>
	internal abstract class YjG {
		internal Yjk T = null;

		internal YjG() {
			T = new Yjk();
		}

		/// <summary>
		/// The basic debugging representation.
		/// </summary>
		internal virtual string Y() {
			return Convert.ToString(T);
		}

		/// <summary>
		/// Returns the node's text.
		/// </summary>
		internal abstract string PG();

		/// <summary>
		/// Returns the node's associated number.
		/// </summary>
		internal abstract int Ph();

		/// <summary>
		/// Cast Operator.
		/// </summary>
		internal abstract Yjd Pa();

		/// <summary>
		/// Returns the list representing the node's neighbours.
		/// </summary>
		internal virtual Yjk A() {
			return T;
		}

		/// <summary>
		/// Returns the edge at the opposite end of the neighbour list.
		/// </summary>
		internal virtual YjE EL(YjE edge) {
			return T.Eq(edge);
		}
		internal virtual YjE H() {
			return T.nT();
		}
		internal virtual YjE l() {
			return T.nH();
		}
		internal virtual YjE l(int side) {
			if (side == 0) {
				return T.nT();
			}
			return T.nH();
		}

		/// <summary>
		/// With two distinct ends the side is derived from which end the edge sits at; with zero or
		/// one distinct element the caller's side is returned unchanged.
		/// </summary>
		internal virtual int Ph(YjE edge, int side) {
			if (T.nX()) {
				if (T.nT() == edge) {
					return 0;
				}
				if (T.nH() == edge) {
					return 1;
				}
				throw new Exception("Edge " + Convert.ToString(edge) + " not adjacent to the node" + Convert.ToString(this) + "!");
			}
			return side;
		}

		/// <summary>
		/// Removes and returns an adjacent real edge.
		/// </summary>
		internal virtual YjE xf() {
			// Only a real edge at either end is removed, left end first; null means neither end
			// holds one.
			if (T.nT().PC()) {
				return T.nn().A().Q();
			}
			if (T.nH().PC()) {
				return T.nd().A().Q();
			}
			return null;
		}

		/// <summary>
		/// Returns <code>true</code> if left and right edge exist and are different.
		/// </summary>
		internal virtual bool xx() {
			return T.nX();
		}

		/// <summary>
		/// Adds the element to the end of the list for real edges.
		/// </summary>
		internal virtual Yjt Es(YjE edge) {
			return T.ED(edge);
		}
		/// <summary>
		/// Adds the element to the beginning of the list for real edges.
		/// </summary>
		internal virtual Yjt ER(YjE edge) {
			return T.EM(edge);
		}

		/// <summary>
		/// Removes the shortcut edge at the given end.
		/// </summary>
		internal virtual void H(int side) {
			YjG node = null;
			YjE virtualEdge = null;

			// side 0 means the left end and 1 the right end; the end must hold a virtual edge or
			// this throws.
			if (side == 0 && T.nT().Pn()) {
				node = T.nT().Ef(this);
				virtualEdge = T.nn().A().Q();
			}
			else if (side == 1 && T.nH().Pn()) {
				node = T.nH().Ef(this);
				virtualEdge = T.nd().A().Q();
			}
			else {
				throw new Exception("Couldn't find any Shortcut-Edge!");
			}

			// The same virtual edge is also unlinked from the neighbour node, but only when it
			// sits at one of that node's ends.
			if (node.H() == virtualEdge) {
				node.A().nn().A();
			}
			else if (node.l() == virtualEdge) {
				node.A().nd().A();
			}
		}

		/// <summary>
		/// Connects the edge to the node at the end where reference is connected.
		/// </summary>
		internal virtual void bZ(YjE edge, YjE reference, int side) {
			// At the left end the edge goes to the front whenever the ends differ or side is 0;
			// with a single element and side 1 it is appended instead.
			if (T.nT() == reference) {
				if (xx()) {
					ER(edge);
				} else if (side == 0) {
					ER(edge);
				} else {
					Es(edge);
				}
				return;
			}
			if (T.nH() == reference) {
				Es(edge);
				return;
			}
			throw new Exception("Edge was not found!");
		}

		/// <summary>
		/// Deletes the edge from the nodes's neighbour list.
		/// </summary>
		internal virtual void EP(YjE edge) {
			// Ends are unlinked directly; anything else needs a linear search through Ek.
			if (T.nT() == edge) {
				T.nn().A();
			} else if (T.nH() == edge) {
				T.nd().A();
			} else {
				T.Ek(edge);
			}
		}

		/// <summary>
		/// Returns <code>true</code> if this is a node with expanded edges.
		/// </summary>
		internal virtual bool PU() {
			return false;
		}
	}

	/// <summary>
	/// This class handles linear lists.
	/// </summary>
	internal sealed class Yjk {
		private Yjt head = null;
		private Yjt tail = null;

		/// <summary>
		/// Creates an empty list.
		/// </summary>
		internal Yjk() {
			// Two sentinel links with null data bound the list, so an empty list is head linked
			// straight to tail.
			head = new Yjt(null, null, null);
			tail = new Yjt(null, null, head);
			head.PU(0, tail);
		}

		/// <summary>
		/// <code>true</code> if the list is empty.
		/// </summary>
		internal bool H() {
			// Links carry no fixed direction; p(null) from a sentinel gives its only neighbour,
			// which is the tail when the list is empty.
			return head.p(null) == tail;
		}

		/// <summary>
		/// Cuts the list. The list will be empty aftwards (but not garbage collected, if
		/// it was referenced before).
		/// </summary>
		internal void A() {
			head.PU(0, tail);
			head.PU(1, null);
			tail.PU(1, head);
			tail.PU(0, null);
		}

		/// <summary>
		/// Reverses the list, so head will be tail and vice versa.
		/// </summary>
		internal void Y() {
			// Swapping the sentinels reverses the list in constant time because links are
			// traversed relative to the link they are entered from.
			Yjt swap = head;
			head = tail;
			tail = swap;
		}

		/// <summary>
		/// Returns a cursor over the list.
		/// </summary>
		public Rk nr() {
			return new FbS(this);
		}

		/// <summary>
		/// Adds an element to the end of the edge list.
		/// </summary>
		internal Yjt ED(YjE edge) {
			Yjt link = new Yjt(edge, null, null);
			ED(link);
			return link;
		}

		/// <summary>
		/// Adds an element to the end of the edge list.
		/// </summary>
		internal void ED(Yjt link) {
			// previous is the neighbour of the last element other than the tail, so the new link
			// is spliced between the last element and the tail.
			Yjt previous = tail.p(null).p(tail);

			tail.p(null).PU(previous, link);
		}

		/// <summary>
		/// Adds an element at the top of the edge list.
		/// </summary>
		internal Yjt EM(YjE edge) {
			Yjt link = new Yjt(edge, null, null);
			Eq(link);
			return link;
		}

		/// <summary>
		/// Adds an element at the top of the edge list.
		/// </summary>
		internal void Eq(Yjt link) {
			head.PU(null, link);
		}

		/// <summary>
		/// Adds all elements to the end of the edge list.
		/// </summary>
		internal void ED(Yjk list) {
			Yjt previous = tail.p(null).p(tail);

			tail.p(null).Pa(previous, list);
		}
		/// <summary>
		/// Adds all elements at the top of the edge list.
		/// </summary>
		internal void EM(Yjk list) {
			head.Pa(null, list);
		}

		/// <summary>
		/// Adds all elements of the list and removes all elements from the old list.
		/// </summary>
		internal void Eq(Yjk list) {
			// Reversing first makes the source's head sentinel the one that is spliced from; the
			// source is emptied by the splice.
			list.Y();
			ED(list);
		}
		/// <summary>
		/// Adds all elements of the list and removes all elements from the old list.
		/// </summary>
		internal void Ek(Yjk list) {
			list.Y();
			this.EM(list);
		}

		/// <summary>
		/// Removes the element with the specified data.
		/// </summary>
		internal void Ek(YjE edge) {
			Rk cursor = this.nr();
			// M advances the cursor inside the condition, so the empty body is intended; if the
			// edge is absent, R removes whatever the cursor last stopped on.
			while (cursor.H && cursor.M() != edge) {
			}
			cursor.R();
		}

		/// <summary>
		/// Returns the reference to the first element.
		/// </summary>
		internal Yjt nn() {
			return head.p(null);
		}

		/// <summary>
		/// Returns the reference to the last element.
		/// </summary>
		internal Yjt nd() {
			return tail.p(null);
		}

		/// <summary>
		/// Returns the head.
		/// </summary>
		internal Yjt nu() {
			return head;
		}

		/// <summary>
		/// Returns the tail.
		/// </summary>
		internal Yjt nO() {
			return tail;
		}

		/// <summary>
		/// Returns the left element.
		/// </summary>
		internal YjE nT() {
			return head.p(null).Q();
		}

		/// <summary>
		/// Returns the right element.
		/// </summary>
		internal YjE nH() {
			return tail.p(null).Q();
		}

		/// <summary>
		/// Returns the second left element.
		/// </summary>
		internal YjE nP() {
			// On an empty list head.p(null) is the tail sentinel, whose other link is null, so Q
			// is called on null and fails.
			Yjt link = head.p(null);

			if (link != null) {
				link = link.p(head);
			}

			return link.Q();
		}
		/// <summary>
		/// Returns the second left link.
		/// </summary>
		internal Yjt nl() {
			Yjt link = head.p(null);

			if (link != null) {
				link = link.p(head);
			}

			return link;
		}

		/// <summary>
		/// Returns the second right element.
		/// </summary>
		internal YjE nV() {
			// For a one-element list this returns the head sentinel's data, which is null.
			Yjt link = tail.p(null).p(tail);

			if (link != null) {
				return link.Q();
			}

			return null;
		}
		/// <summary>
		/// Returns the second right link.
		/// </summary>
		internal Yjt ng() {
			Yjt link = tail.p(null).p(tail);

			if (link != null) {
				return link;
			}

			return null;
		}

		/// <summary>
		/// Moves an element to the tail.
		/// </summary>
		internal void EM(Yjt link) {
			tail.p(null).Pa(tail, link);
		}
		/// <summary>
		/// Moves an element to the head.
		/// </summary>
		internal void Ek(Yjt link) {
			head.p(null).Pa(head, link);
		}

		/// <summary>
		/// Returns the element on the opposite end of the given one.
		/// </summary>
		internal YjE Eq(YjE edge) {
			// For a single-element list both ends are the same, so the element is its own
			// opposite.
			if (!H()) {
				if (head.p(null).Q() == edge) {
					return tail.p(null).Q();
				}
				if (tail.p(null).Q() == edge) {
					return head.p(null).Q();
				}
				throw new Exception("Element " + Convert.ToString(edge) + " is not at one of the ends of the list " + Convert.ToString(this) + "!");
			}
			throw new Exception("Cannot search for the opposite element if list is empty!");
		}

		/// <summary>
		/// Returns <code>true</code> if left and right element exist and are different.
		/// </summary>
		internal bool nX() {
			// Compares data, not links, so two links holding the same edge count as one end.
			return !H() && !(head.p(null).Q() == tail.p(null).Q());
		}

		/// <summary>
		/// Basic debugging representation.
		/// </summary>
		public override string ToString() {
			string text = "[";
			Rk cursor = this.nr();

			while (cursor.H) {
				if (text != "[") {
					text += ", ";
				}

				text += "(" + Convert.ToString(cursor.M()) + ")";
			}

			return text + "]";
		}

		/// <summary>
		/// Iterator Implementation.
		/// </summary>
		private sealed class FbS : Rk {
			// link before the current one
			internal Yjt previous;
			// last returned element
			internal Yjt current;

			private readonly Yjk list;

			public FbS(Yjk owner) {
				list = owner;
				previous = null;
				// Starting on the head sentinel with a null predecessor makes the first p step
				// enter the list.
				current = list.head;
			}

			public bool HasNext {
				get {
					return current.p(previous) != list.tail;
				}
			}

			public object M() {
				Yjt last = current;

				current = current.p(previous);
				previous = last;

				return current.Q();
			}

			public void R() {
				Yjt last = previous;

				// Steps back one link, then unlinks the element that M returned last; calling R
				// twice without M would unlink the wrong link.
				previous = previous.p(current);
				current = last;

				current.p(previous).A();
			}
		}
	}

	/// <summary>
	/// Edges of the decomposition tree.
	/// </summary>
	internal partial class YjE {
		private YjG start;
		private YjG end;
		private bool real;
		private int direction;

		internal YjE(YjG startNode, YjG endNode, Yh handle) {
			direction = 1;
			K = null;
			K = new Yf();
			K.Add(handle);
			start = startNode;
			end = endNode;
		}

		internal YjE(YjG startNode, YjG endNode) {
			direction = 1;
			K = null;
			start = startNode;
			end = endNode;
		}

		/// <summary>
		/// Returns the text of the nodes on both ends plus '*' if this edge is
		/// virtual. If it isn't real " (ne)" will be added.
		/// </summary>
		public override string ToString() {
			string text = start.PG() + "->" + end.PG();

			if (direction < 0) {
				text = "-" + text;
			}
			if (Pn()) {
				text += "*";
			}
			if (!lM()) {
				text += " (ne)";
			}

			return text;
		}

		/// <summary>
		/// Returns the assiciated graph list.
		/// </summary>
		internal virtual Yf l() {
			return K;
		}

		/// <summary>
		/// Returns true if this is a virtual edge.
		/// </summary>
		internal virtual bool Pn() {
			// An edge built without a handle has no handle list and counts as virtual; that list
			// is never created later, so Ef would then fail.
			return K == null;
		}

		/// <summary>
		/// Returns true if this is a real edge.
		/// </summary>
		internal virtual bool PC() {
			// Real here means carrying handles and not yet marked by ls; ls turns PC false and lM
			// true.
			return K != null && !real;
		}

		/// <summary>
		/// Returns node on the other end of the edge node is connected to.
		/// </summary>
		internal virtual YjG Ef(YjG node) {
			// A start node with expanded edges is replaced by its Pa result and cached, so later
			// calls see the replacement.
			if (start.PU()) {
				start = start.Pa();
			}

			if (start == node) {
				return end;
			}
			if (end == node) {
				return start;
			}

			throw new Exception("The edge " + Convert.ToString(this) + " is not connected to the node " + Convert.ToString(node) + "!");
		}

		/// <summary>
		/// Sets start node.
		/// </summary>
		internal virtual void l(YjG node) {
			start = node;
		}

		/// <summary>
		/// Returns start node.
		/// </summary>
		internal virtual YjG t() {
			if (start.PU()) {
				start = start.Pa();
			}
			return start;
		}

		/// <summary>
		/// Returns end node.
		/// </summary>
		internal virtual YjG Y() {
			return end;
		}

		/// <summary>
		/// Swaps direction associated with edge. Do never call this on virtual edges!
		/// </summary>
		internal virtual void p() {
			direction *= -1;
		}

		/// <summary>
		/// Returns direction.
		/// </summary>
		internal virtual int lf() {
			return direction;
		}

		/// <summary>
		/// Adds a Yh to the internal list.
		/// </summary>
		internal virtual void Ef(Yh handle) {
			K.Add(handle);
		}

		/// <summary>
		/// Returns the size of the han list.
		/// </summary>
		internal virtual int ll() {
			if (K == null) {
				return 0;
			}

			return K.C;
		}

		/// <summary>
		/// Returns biconnected component handle.
		/// </summary>
		internal virtual Yh lV() {
			// Assumes at least one handle; a virtual edge has no list and fails here.
			return (Yh) K.H;
		}

		/// <summary>
		/// Makes the edge real.
		/// </summary>
		internal virtual void ls() {
			real = true;
		}

		/// <summary>
		/// Returns <code>true</code> if the edge is real and not belonging to the tree.
		/// </summary>
		internal virtual bool lM() {
			return real;
		}

		/// <summary>
		/// Returns the weight of the edge in the spqr-tree, which is 1 by default.
		/// </summary>
		internal virtual int Pv() {
			return 1;
		}
	}

	internal sealed class Yjt {
		internal Yjt P;
		internal Yjt y;
		internal YjE E;

		internal Yjt(YjE edge, Yjt first, Yjt second) {
			E = edge;
			P = first;
			y = second;
		}

		internal YjE Q() {
			return E;
		}

		/// <summary>
		/// A link has two untyped sides; given the neighbour you came from, the other one is
		/// returned, and any other argument throws.
		/// </summary>
		internal Yjt p(Yjt from) {
			if (from == P) {
				return y;
			} else if (from == y) {
				return P;
			}

			throw new Exception("Link not known!");
		}

		internal Yjt ET(int side) {
			if (side == 0) {
				return P;
			}

			return y;
		}

		internal void PU(int side, Yjt link) {
			if (side == 0) {
				P = link;
			} else {
				y = link;
			}
		}

		internal void Pa(Yjt from, Yjt link) {
			if (from == P) {
				P = link;
			} else if (from == y) {
				y = link;
			} else {
				throw new Exception("Link not known!");
			}
		}

		internal int ET(Yjt link) {
			if (link == P) {
				return 0;
			} else if (link == y) {
				return 1;
			}

			throw new Exception("Element not adjacent to this element!");
		}

		/// <summary>
		/// Bridges both neighbours to each other and clears this link, so it can be inserted again
		/// elsewhere.
		/// </summary>
		internal Yjt A() {
			if (P != null) {
				P.Pa(this, y);
			}
			if (y != null) {
				y.Pa(this, P);
			}

			P = null;
			y = null;
			return this;
		}

		/// <summary>
		/// Inserts link on the side away from from; for example, entering B from A in A-B-C and
		/// inserting X gives A-B-X-C.
		/// </summary>
		internal void PU(Yjt from, Yjt link) {
			if (from == P) {
				y.Pa(this, link);
				link.PU(1, y);
				y = link;
				link.PU(0, this);
			} else if (from == y) {
				P.Pa(this, link);
				link.PU(0, P);
				P = link;
				link.PU(1, this);
			} else {
				throw new Exception("Link not known!");
			}
		}

		/// <summary>
		/// Splices the whole list next to this link on the side away from from; the source list is
		/// emptied afterwards, and an empty list changes nothing.
		/// </summary>
		internal void Pa(Yjt from, Yjk list) {
			if (!list.H()) {
				if (from == P) {
					y.Pa(this, list.nd());
					list.EM(y);
					y = list.nn();
					list.Ek(this);
				} else if (from == y) {
					P.Pa(this, list.nd());
					list.EM(P);
					P = list.nn();
					list.Ek(this);
				} else {
					throw new Exception("Link not known!");
				}

				list.A();
			}
		}

		/// <summary>
		/// side picks the neighbour slot directly instead of navigating by predecessor; the
		/// neighbour must exist, so this cannot append at a null slot.
		/// </summary>
		internal Yjt Pa(int side, Yjt link) {
			Yjt neighbour = ET(side);

			link.PU(side, neighbour);
			link.PU(side ^ 1, this);
			neighbour.Pa(this, link);
			PU(side, link);

			return link;
		}

		internal Yjt Pa(int side, YjE edge) {
			return Pa(side, new Yjt(edge, null, null));
		}
	}

	/// <summary>
	/// Real Node implementation.
	/// </summary>
	internal sealed partial class Yjd : YjG {
		private RL element = null;

		// number of this node
		private int number;
		// minimum
		private int low;
		// minimum reachable by un-used real tree edges
		private int realLow;

		// path representation
		private Yjs path = null;
		// ancestor edge
		private YjE ancestorEdge;

		internal Yjd(RL node, int index, YjE edge) {
			// The defaults are overwritten just below; low and realLow start at the node's own
			// number.
			number = -1;
			low = int.MaxValue;
			realLow = int.MaxValue;
			element = null;

			path = new Yjs();
			y = new Yf();
			cdl = new Yf();
			s = null;
			element = node;

			number = index;
			realLow = index;
			low = index;
			ancestorEdge = edge;
		}

		public override string ToString() {
			if (T != null) {
				return Convert.ToString(Ph()) + ": " +
				       Convert.ToString(T);
			}
			return Convert.ToString(Ph());
		}

		internal override string PG() {
			return Convert.ToString(Ph());
		}

		internal override Yjd Pa() {
			return this;
		}

		internal YjV EW(Yjp entry) {
			return path.EE(entry);
		}
		internal YjV EL(Yjp entry) {
			return path.EO(entry);
		}

		internal Yjs Y() {
			return path;
		}

		internal Yf Yq() {
			return y;
		}

		internal YjE bZ(Yjp pathNode, int pathSide, int side) {
			YjE pathEdge = pathNode.l(pathSide);

			if (pathEdge == null) {
				// A missing path edge is only reported; the next line still dereferences it and
				// fails.
				YRp.FSI.T<string, System.IO.TextWriter>(Ef.kU.l('ɻ', 551), "Error!", 'o', 127);
			}

			YjG pathEnd = pathEdge.Ef(pathNode);

			int pathEndSide = pathEnd.Ph(pathEdge, pathSide ^ 1);

			YjE edge = l(side);

			YjG other = edge.Ef(this);
			YjE realEdge = other.xf();

			// The far side is asked with the flipped side, so for side 0 the edge is looked up at
			// the other node's end 1 unless that node's two ends differ.
			int otherSide = other.Ph(edge, side ^ 1);

			// The new edge weighs the sum of the two merged edges, for example 1 plus 1 giving 2.
			YjE result = YjU.l(pathEnd, other, pathEndSide, otherSide,
			             pathEdge.Pv() + edge.Pv());

			// The real edge taken off the other node is put back at the end facing this node.
			if (realEdge != null) {
				if (otherSide == 0) {
					other.ER(realEdge);
				} else if (otherSide == 1) {
					other.Es(realEdge);
				}
			}
			pathNode.Q();
			// The path is reversed when both sides match, so its orientation fits the end it is
			// appended at.
			if (pathSide == side) {
				pathNode.Y();
			}
			if (side == 0) {
				T.EM(pathNode.A());
			} else {
				T.ED(pathNode.A());
			}

			return result;
		}

		internal void Ej(Yjp entry) {
			if (x == null) {
				x = new Yf();
			}

			x.Add(entry);
		}
		internal void YY() {
			if (x != null) {
				for (Rk it = x.y(); it.H;) {
					Yjp entry = (Yjp) it.M();

					T.ED(entry.A());
					entry.Q();
				}
			}
		}
		internal Yf YR() {
			return x;
		}

		internal override int Ph() {
			return number;
		}

		internal void Ph(int index, YjE edge) {
			number = index;
			low = index;
			realLow = index;
			ancestorEdge = edge;
		}

		internal RL Yb() {
			return element;
		}
		internal YjE YL() {
			return ancestorEdge;
		}

		internal int YU() {
			if (ancestorEdge == null) {
				return -1;
			}

			return ancestorEdge.Ef(this).Ph();
		}

		internal void EP(int value) {
			low = t(low, value, 281, 'ĕ');
			// realLow is kept no larger than low after every low update.
			realLow = Math.Min(low, realLow);
		}
		internal void ER(int value) {
			realLow = t(realLow, value, 509, 'Ǳ');
		}

		internal int Yi() {
			return realLow;
		}

		internal void Ej(YjE edge) {
			y.Y(edge);
		}
		internal Yf Yf() {
			return cdl;
		}
		internal YjE YO() {
			return (YjE) y.t;
		}

		internal void EW(YjE edge) {
			cdl.Y(edge);
		}

		internal int YC() {
			// Sentinel results for an empty list: -1 for the last start number, int.MaxValue for
			// the first, null for the edges.
			if (cdl.l) {
				return -1;
			}

			return ((YjE) cdl.t).t().Ph();
		}
		internal int Yn() {
			if (cdl.l) {
				return int.MaxValue;
			}

			return ((YjE) cdl.H).t().Ph();
		}
		internal YjE Yj() {
			if (cdl.l) {
				return null;
			}

			YjE edge = (YjE) cdl.G();

			return edge;
		}
		internal YjE YG() {
			if (cdl.l) {
				return null;
			}

			return (YjE) cdl.t;
		}

		internal bool EL(int value) {
			// A low value below value answers true at once; otherwise the first path decides, and
			// no path means false.
			if (low >= value) {
				if (path.SS() != null) {
					return path.SS().Eh(value);
				}
				return false;
			}

			return true;
		}
		internal bool EP(Yjp entry) {
			return path.SS() == entry;
		}
		internal bool Es(int value) {
			if (path.SR() != null && path.SR().H(value)) {
				return true;
			}

			return false;
		}
		internal bool EW(int value) {
			return (Es(value) || YC() == value);
		}
		internal bool Ej(int value) {
			return (!EW(value) && !EL(value));
		}

		internal void Ej(Yh handle) {
			if (s == null) {
				s = new Yf();
			}

			s.Add(handle);
		}
		internal Yf Yk() {
			return s;
		}
		internal void Ej(Yf list) {
			s = list;
		}
	}

	/// <summary>
	/// This class provides tokens for the decomposition tree construction.
	/// </summary>
	internal sealed class Yjs {

		internal YjV R;

		internal Yjs() {
			R = new YjV(null, null, null);

			// The sentinel token points to itself both ways, so an empty path is a one-token ring.
			R.EG(R);
			R.Y(R);
		}

		/// <summary>
		/// Returns true if the path is empty.
		/// </summary>
		internal bool p() {
			return R.Q() == R;
		}

		/// <summary>
		/// Returns a cursor over the path.
		/// </summary>
		public Rk H() {
			return new Fbx(this);
		}

		/// <summary>
		/// Adds a path to the head.
		/// </summary>
		internal YjV EE(Yjp path) {
			return R.cdp.EG(path);
		}
		/// <summary>
		/// Adds a path to the head.
		/// </summary>
		internal void EE(YjV token) {
			R.cdp.Q(token);
		}

		/// <summary>
		/// Adds a path to the tail.
		/// </summary>
		internal YjV EO(Yjp path) {
			return R.EG(path);
		}
		internal void EO(YjV token) {
			R.Q(token);
		}

		/// <summary>
		/// Adds a node link.
		/// </summary>
		internal void Y(Yjs other) {
			Q().EG(other);
		}
		internal void EE(Yjs other) {
			R.EG(other);
		}

		/// <summary>
		/// Moves other to the tail.
		/// </summary>
		internal void EO(Yjs other) {
			// other is reversed in place before being linked in, so it is not left in its earlier
			// order.
			other.SU();
			Y(other);
		}
		/// <summary>
		/// Moves other to the bottom.
		/// </summary>
		internal void u(Yjs other) {
			other.SU();
			EE(other);
		}

		internal YjV l() {
			return R.cdo;
		}
		internal YjV Q() {
			return R.cdp;
		}

		/// <summary>
		/// Removes the first element.
		/// </summary>
		internal Yjp A() {
			YjV token = R.cdo;

			if (token != R) {
				Yjp entry = token.H();

				token.e();
				return entry;
			}

			throw new Exception("List is empty! Cannot remove any elements!");
		}
		/// <summary>
		/// Removes the last element.
		/// </summary>
		internal Yjp SF() {
			YjV token = R.cdp;

			if (token != R) {
				Yjp entry = token.H();

				token.e();
				return entry;
			}

			throw new Exception("List is empty! Cannot remove any elements!");
		}

		/// <summary>
		/// Returns the first path.
		/// </summary>
		internal Yjp SS() {
			return R.cdo.H();
		}

		/// <summary>
		/// Returns the last path.
		/// </summary>
		internal Yjp SR() {
			return R.cdp.H();
		}

		/// <summary>
		/// Swaps all paths.
		/// </summary>
		internal void SU() {
			YjV token = null;
			YjV token2 = R;

			// Swaps both links of every token including the sentinel, which reverses the ring in
			// place; the do loop guarantees the sentinel itself is swapped even when the ring is
			// empty.
			do {
				token = token2.Q();
				token2.EG(token2.Y());
				token2.Y(token);
				token2 = token2.Y();
			} while (token2 != R);
		}

		/// <summary>
		/// Basic debug representation.
		/// </summary>
		public override string ToString() {
			string text = "[";
			Rk cursor = H();

			while (cursor.H) {
				if (text != "[") {
					text += ", ";
				}
				text += "(" + Convert.ToString(cursor.M()) + ")";
			}
			return text + "]";
		}

		/// <summary>
		/// Iterator implementation.
		/// </summary>
		private sealed class Fbx : Rk {
			// current position
			internal YjV current;

			private readonly Yjs path;

			public Fbx(Yjs owner) {
				path = owner;
				current = path.R;
			}

			public bool HasNext {
				get {
					return !(current.cdo == path.R);
				}
			}

			public object M() {
				current = current.cdo;
				return current.H();
			}

			public void R() {
				// Steps back before unlinking so the next M continues after the removed token.
				YjV previous = current.cdp;

				current.e();
				current = previous;
			}
		}
	}
}
