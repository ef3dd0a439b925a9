/*
 * Builds planar-embedding data structures and two planarization handlers. BMG runs the planarity
 * test held by BMK and, only when that test returns false, hands the same BSy to a fallback BFe
 * such as BMr, which records edges its q override receives with treeEdge false. In both handlers,
 * g must follow Ar. BMM nodes keep their BMC edges in a BMe, a list whose elements have unordered
 * links: swapping its two sentinels reverses it, and splicing moves a whole BMe into another in
 * constant time while emptying the source. BMq extends BMM with indices, a BMI ring of BMW entries
 * and a merge step. Three static helpers run a state loop whose transitions are read from shared
 * lookup arrays.
 */
using M;
using zaldaNia.jalsaTro.Algorithms;
using System;
using System.Collections.Generic; 
namespace M {
	/// <summary>
	/// Fallback handler: Ar runs Fk on the graph taken from planarInfo and passes each edge the
	/// cursor yields to planarInfo.Q, then finishes through zv.x and d.
	/// </summary>
	internal sealed class BMr : dS , BFe {
		/// <summary>
		/// Null until Ar runs.
		/// </summary>
		private Graph graph;
		public  BMr () {
			r = new rK ();
			graph = null;
		}
		public void  Ar (BSy planarInfo) {
			graph = planarInfo.k ();
			Fk (graph);
			rM.R (0, "  Create reversed edges ...");
			rB edges = graph.Me ();
			// The loop ends only once edges.I is false, so A is called again afterwards before
			// edges.x is read for d.
			edges.A ();
			while (true) {
				if ( !(edges.I))   break;
				planarInfo.Q (edges.x);
				edges.E ();
			}
			((zv)planarInfo).x ();
			edges.A ();
			planarInfo.d (planarInfo.C (edges.x));
		}
		public rK g () {
			return r;
		}
		/// <summary>
		/// Tree edges are ignored; any other edge is both added to r, which g returns, and passed
		/// to node.I.c.
		/// </summary>
		protected override void q (Bz edge, rF node, bool treeEdge) {
			if ( !(treeEdge)  )  {
				r.Add (edge);
				node.I.c (edge);
			}
		}
	} //class BMr

	//class BMG
	// Derived from BFe)
	internal sealed class BMG : BFe {

		/// <summary>
		/// Non-null after construction, because the constructor rejects a null handler.
		/// </summary>
		internal BFe u;
		/// <summary>
		/// 0 before Ar, 1 when the planarity test succeeded, 2 when the fallback handled the graph;
		/// g picks its source from this.
		/// </summary>
		private int phase;
		private BMK planarityTest;
		public  BMG (BFe handler) {
			u = null;
			if (handler == null) {
				throw new System.ArgumentException ("You must specify a handler for non-planar graphs!");
			}
			u = handler;
			planarityTest = new BMK ();
		}
		public void  Ar (BSy planarInfo) {
			// The planarity test always runs first, and u.Ar is called only when DI returns false.
			if (planarityTest.DI (planarInfo)) {
				phase = 1;
				return;
			}
			u.Ar (planarInfo);
			phase = 2;
		}
		public rK g () {
			// Throws while phase is still 0, that is, before Ar. A later Ar call overwrites phase,
			// so g follows the most recent run.
			if (phase == 0) {
				throw new System.Exception ("Invalid Execution Order: call 'createPlanarization' first!");
			}
			if (phase == 1) {
				return planarityTest.a ();
			}
			return u.g ();
		}
		/// <summary>
		/// Returns value, Math.Exp(value) or Math.Acos(value), depending on which states are
		/// visited. Apart from the fixed transitions, each next state is an entry of a lookup array
		/// minus a constant.
		/// </summary>
		internal static double R (double value, char first, char second) {
			double result = 0;
			int parity = 0;
			int counter = 0;
			int state = 11;
			char[] keysA = LB.qY;
			int[] keysB = BB.Wu.qs;
			char[] keysC = BBL.Hr;
			char[] keysD = vp.Ly.I;
			char[] keysE = global::M.Lq.WBK.E;
			char[] keysF = global::M.BSU.D;
			for (;;) {
				switch (state) {
					case 1:
						state = keysF [266] - 42617;
						break;
					case 3:
					case 8:
					case 10:
						return result;
					case 4:
						result = System.Math.Exp (value);
						state = 9;
						break;
					case 5:
						if (parity % 2 == 0) {
							state = 8;
						} else {
							state = keysE [58] - 12805;
						}
						break;
					case 6:
						result = value;
						state = 9;
						break;
					case 7:
						result = System.Math.Acos (value);
						state = keysD [26] - 61788;
						break;
					case 9:
						counter++;
						// parity is second*second + second = second*(second+1), a product of
						// consecutive integers, so it is even. For example, second = 3 gives 9 + 3
						// = 12, and state 5 then moves to 8 and returns. Int wraparound for large
						// chars keeps the low bit, so the value stays even.
						parity = second * second;
						parity = (second + parity);
						state = 5;
						break;
					case 11:
						counter = 0;
						state = keysA [212] - 28552;
						break;
					case 12:
						int selector = (first ^ second) - 39;
						// Side effect: each pass through state 12 rewrites entry 381 of the shared
						// static array vv.qt.
						vv.qt [381] = (byte) ((vv.qt [381] | global::M.Lq.WBK.E [213]) & 73);
						// selector ^ counter chooses the branch: 0 or 1 take table-derived states,
						// and any other value goes to state 6, which returns value unchanged.
						switch (selector ^ counter) {
							case 0:
								state = keysB [183] - 55408;
								break;
							case 1:
								state = keysC [177] - 61338;
								break;
							default:
								state = 6;
								break;
						}
						break;
					default:
						state = 11;
						break;
				}
			}
		}
	} //class BMG
	

	
	//class BMS
	// Derived from BFO)
	internal sealed class BMS : BFO {
		/// <summary>
		/// valid caches cursor.I. It is refreshed only by the constructor and the four navigation
		/// methods, not by Az.
		/// </summary>
		private rB cursor;
		private bool valid;
			public BMS(rB edges)
			{
				cursor = edges;
				cursor.k ();
				valid = cursor.I;
			}

			/// <summary>
			/// Requires a non-null array with at least two slots and a valid cursor. Slot 0
			/// receives cursor.x; slot 1 receives cursor.x read again after gP; gX is called last.
			/// </summary>
			public void Az (Bz [] pair)
			{
				if (pair == null) {
					throw new System.ArgumentException ("Parameter == null");
				}
				if (pair.Length < 2) {
					throw new System.ArgumentException ("Parameter Array Size < 2");
				}
				if (!valid) {
					throw new System.Exception ("Cursor is not valid");
				}
				pair [0] = cursor.x;
				cursor.gP ();
				pair [1] = cursor.x;
				cursor.gX ();
			}

			public bool Ok {
				get {
					return valid;
				}
			}

			public void X ()
			{
				cursor.X ();
				valid = cursor.I;
			}

			public void E ()
			{
				cursor.E ();
				valid = cursor.I;
			}

			public void k ()
			{
				cursor.k ();
				valid = cursor.I;
			}

			public void A ()
			{
				cursor.A ();
				valid = cursor.I;
			}

			/// <summary>
			/// Allocates a new two-element array on every read and fills it through Az, so it
			/// throws in the same cases Az does.
			/// </summary>
			public object Current {
				get {
					Bz [] pair = new Bz [2];
					Az (pair);
					return pair;
				}
			}

			public int Size {
				get {
					return cursor.g;
				}
			}
	}
	

	/// <summary>
	/// Thin front for one BMB created in the constructor; every method forwards to that same N.
	/// </summary>
	internal sealed class BMK {
		internal BMB N;
		public  BMK () {
			N = new BMB ();
		}
		public bool  DI (Graph graph) {
			return N.Dl (graph);
		}
		public bool  DI (BSy planarInfo) {
			return N.DH (planarInfo);
		}
		public rK a () {
			return N.h ();
		}
		public bool  x (BSy planarInfo) {
			return N.p (planarInfo);
		}
		/// <summary>
		/// Returns 14 or span.Days, depending on which states are visited. span is passed by ref
		/// but only read. Transitions other than the fixed ones come from lookup-array entries
		/// minus constants.
		/// </summary>
		internal static int  I (ref System.TimeSpan span, char first, char second) {
			int result = 0;
			int counter = 0;
			int dividend, subtrahend;
			int state = 0;
			int[] keysA = FF.sz.qA;
			char[] keysB = vp.Ly.I;
			char[] keysC = global::M.BSU.D;
			char[] keysD = global::M.Lq.WBK.E;
			for (;;) {
				switch (state) {
					case 0:
						counter = 0;
						state = keysB [84] - 40518;
						break;
					case 1:
						counter++;
						dividend = 3264;
						subtrahend = 587;
						if (816 < dividend / 4 - subtrahend) {
							state = keysC [61] - 13598;
						} else {
							state = keysD [322] - 14294;
						}
						break;
					case 2:
						result = 14;
						state = 1;
						break;
					case 3:
					case 9:
						// The test passes only when counter equals (first ^ second) - 3. For
						// example, first ^ second = 5 passes when counter is 2, since (5 - 3) ^ 2
						// = 0.
						if (((first ^ second) - 3 ^ counter) == 0) {
							state = keysC [284] - 52781;
						} else {
							state = 2;
						}
						break;
					case 5:
					case 6:
						state = keysC [141] - 59401;
						break;
					case 8:
						return result;
					case 10:
						result = span.Days;
						state = 1;
						break;
					default:
						state = keysA [56] - 24287;
						break;
				}
			}
		}
	} //class BMK

	//class BMn
	// Derived from objekt)
	internal abstract class BMn {
		internal Graph G;
		internal BMn () {
		}
		/// <summary>
		/// Calls the virtual f during construction, so an override of f or Jo runs before the
		/// derived constructor's body.
		/// </summary>
		internal BMn (Graph graph) {
			f (graph);
		}

		/// <summary>
		/// G is stored before Jo is called, so an implementation of Jo can read it.
		/// </summary>
		internal virtual void f (Graph graph) {
			G = graph;
			Jo ();
		}
		protected abstract void Jo ();
		internal abstract rt Dc (rF node);
		internal abstract rt JJ ();
	} //class BMn

	//class BMM
	// Derived from objekt)
	internal abstract class BMM {
		/// <summary>
		/// The node's incident BMC edges. Most methods below read or change the first or last
		/// entry.
		/// </summary>
		internal BMe q;
		internal BMM () {
			q = new BMe ();
		}
		internal abstract string JB ();
		internal abstract int Jq ();
		internal abstract BMq JX ();
		internal virtual string b () {
			return Bay.f<object>(q, 293, 359);
		}
		internal virtual BMe W () {
			return q;
		}
		internal virtual BMC Dr (BMC edge) {
			return q.ty (edge);
		}
		internal virtual BMC m () {
			return q.tO ();
		}
		internal virtual BMC U () {
			return q.tu ();
		}
		/// <summary>
		/// end 0 selects the first edge; any other value selects the last.
		/// </summary>
		internal virtual BMC C (int end) {
			if (end == 0)   return q.tO ();
			return q.tu ();
		}
		/// <summary>
		/// Returns fallback when the list is empty or one edge sits at both ends. Otherwise it
		/// returns 0 or 1 for the end holding edge, and throws when edge is at neither end, even if
		/// it is stored in the middle.
		/// </summary>
		internal virtual int Ju (BMC edge, int fallback) {
			if (!q.tA ()) {
				return fallback;
			}
			if (q.tO () == edge) {
				return 0;
			}
			if (q.tu () == edge) {
				return 1;
			}
			string[] parts = new string [5];
			parts [0] = "Edge ";
			parts [1] = Bay.f<object>(edge, 422, 484);
			parts [2] = " not adjacent to the node";
			parts [3] = Bay.f<object>(this, 414, 476);
			parts [4] = "!";
			throw new System.Exception (string.Concat (parts));
		}
		/// <summary>
		/// Removes and returns the end edge whose Jk is true, checking the first end before the
		/// last; p unlinks that end element. When neither end qualifies, it returns null and leaves
		/// the list unchanged.
		/// </summary>
		internal virtual BMC j () {
			if (q.tO ().Jk ()) {
				return q.x ().p ().V ();
			}
			if (q.tu ().Jk ()) {
				return q.tI ().p ().V ();
			}
			return null;
		}
		internal virtual bool G () {
			return q.tA ();
		}
		internal virtual BMd Dv (BMC edge) {
			return q.tg (edge);
		}
		internal virtual BMd Dz (BMC edge) {
			return q.tM (edge);
		}
		/// <summary>
		/// end must name an end whose edge has no ciw (JE). That element is unlinked, and the same
		/// edge is then unlinked from the far neighbour, but only if it sits at one of that
		/// neighbour's ends.
		/// </summary>
		internal virtual void V (int end) {
			BMM neighbor = null;
			BMC shortcut = null;
			if (end == 0 && q.tO ().JE ()) {
				neighbor = q.tO ().to (this);
				shortcut = q.x ().p ().V ();
			} else if (end == 1 && q.tu ().JE ()) {
				neighbor = q.tu ().to (this);
				shortcut = q.tI ().p ().V ();
			} else {
				throw new System.Exception ("Couldn't find any Shortcut-Edge!");
			}
			if (neighbor.m () == shortcut) {
				neighbor.W ().x ().p ();
				return;
			}
			if (neighbor.U () == shortcut) {
				neighbor.W ().tI ().p ();
			}
		}
		/// <summary>
		/// Inserts edge beside reference: it prepends when reference is the first edge and appends
		/// when it is the last. With fewer than two distinct ends, side decides instead: nonzero
		/// appends, zero prepends.
		/// </summary>
		internal virtual void Mz (BMC edge, BMC reference, int side) {
			if (q.tO () == reference) {
				if (G ()) {
					Dz (edge);
					return;
				}
				if (side != 0) {
					Dv (edge);
					return;
				}
				Dz (edge);
				return;
			}
			if (q.tu () == reference) {
				Dv (edge);
				return;
			}
			throw new System.Exception ("Edge was not found!");
		}
		/// <summary>
		/// Either end is removed directly. An edge in the middle goes through BMe.tF, which scans
		/// with the iterator.
		/// </summary>
		internal virtual void ts (BMC edge) {
			if (q.tO () == edge) {
				q.x ().p ();
				return;
			}
			if (q.tu () == edge) {
				q.tI ().p ();
				return;
			}
			q.tF (edge);
		}
		internal virtual bool JP () {
			return false;
		}
	} //class BMM

	//class BMe
	// Derived from objekt)
	internal sealed class BMe {
		/// <summary>
		/// Sentinels that carry no edge. Elements have no fixed direction, so which sentinel is
		/// treated as first decides the order.
		/// </summary>
		private BMd first;
		private BMd last;
		internal BMe () {
			// Links first.r to last and last.U to first, forming an empty list whose two outer
			// sentinel links are null.
			first = new BMd (null, null, null);
			last = new BMd (null, null, first);
			first.Jl (0, last);
		}
		/// <summary>
		/// first.tB(null) is the element next to first, which is the last sentinel only when the
		/// list is empty.
		/// </summary>
		internal bool O () {
			return first.tB (null) == last;
		}
		/// <summary>
		/// Resets to the empty state. BMd.JI calls this on the list it drained, because that list's
		/// sentinels still point at elements that were moved away.
		/// </summary>
		internal void G () {
			first.Jl (0, last);
			first.Jl (1, null);
			last.Jl (1, first);
			last.Jl (0, null);
		}
		/// <summary>
		/// Reverses the whole list in constant time: each element's two links are unordered, so
		/// swapping the sentinels flips every traversal.
		/// </summary>
		internal void p () {
			BMd swap = first;
			first = last;
			last = swap;
		}
		public rt K () {
			return new WDo (this);
		}
		/// <summary>
		/// Appends: last.tB(null) is the last element, and tB(last) on it is the element before, so
		/// Jl inserts on the side facing the last sentinel. On an empty list neighbor is null,
		/// which matches first's null outer link.
		/// </summary>
		internal BMd tg (BMC edge) {
			BMd element = new BMd (edge, null, null);
			tg (element);
			return element;
		}
		internal void tg (BMd element) {
			BMd neighbor = last.tB (null).tB (last);
			last.tB (null).Jl (neighbor, element);
		}
		internal BMd tM (BMC edge) {
			BMd element = new BMd (edge, null, null);
			ty (element);
			return element;
		}
		/// <summary>
		/// A sentinel's outer link is null, so passing null makes Jl insert the element on the side
		/// facing the contents, whichever way the sentinels are swapped.
		/// </summary>
		internal void ty (BMd element) {
			first.Jl (null, element);
		}
		/// <summary>
		/// Moves every element of list after this list's last element in constant time and leaves
		/// list empty.
		/// </summary>
		internal void tg (BMe list) {
			BMd neighbor = last.tB (null).tB (last);
			last.tB (null).JI (neighbor, list);
		}
		/// <summary>
		/// Same as above, but at the front, keeping list's order.
		/// </summary>
		internal void tM (BMe list) {
			first.JI (null, list);
		}
		/// <summary>
		/// Reverses list and then appends it, so list is emptied and its elements end up here in
		/// reverse order.
		/// </summary>
		internal void ty (BMe list) {
			list.p ();
			tg (list);
		}
		internal void tF (BMe list) {
			list.p ();
			tM (list);
		}
		/// <summary>
		/// The loop breaks right after o returns the match, which leaves that element current for F
		/// to remove.
		/// </summary>
		internal void tF (BMC edge) {
			rt iterator = K ();
			while (iterator.R) {
				if (iterator.o () == edge) {
					break;
				}
			}
			iterator.F ();
		}
		/// <summary>
		/// x and tI return the end elements, or the opposite sentinel on an empty list. That is why
		/// tO and tu give null for an empty list.
		/// </summary>
		internal BMd x () {
			return first.tB (null);
		}
		internal BMd tI () {
			return last.tB (null);
		}
		internal BMd tt () {
			return first;
		}
		internal BMd tr () {
			return last;
		}
		internal BMC tO () {
			return first.tB (null).V ();
		}
		internal BMC tu () {
			return last.tB (null).V ();
		}
		/// <summary>
		/// Returns the second element's edge, or null when there is none.
		/// </summary>
		internal BMC tv () {
			BMd element = te ();
			return element != null ? element.V () : null;
		}
		/// <summary>
		/// Second element from the first end: null on an empty list, and the edge-less last
		/// sentinel on a one-element list.
		/// </summary>
		internal BMd te () {
			BMd element = first.tB (null);
			if (element != null)  element = element.tB (first);
			return element;
		}
		/// <summary>
		/// Edge of the element before the last one. With one element this is the first sentinel, so
		/// null is returned; on an empty list tB yields null.
		/// </summary>
		internal BMC tb () {
			BMd element = last.tB (null).tB (last);
			if (element != null) {
				return element.V ();
			}
			return null;
		}
		internal BMd tG () {
			BMd element = last.tB (null).tB (last);
			if (element != null) {
				return element;
			}
			return null;
		}
		/// <summary>
		/// Relinks only the last element's sentinel link, leaving the last sentinel pointing at it.
		/// The list is inconsistent until G resets it, as BMd.JI does.
		/// </summary>
		internal void tM (BMd element) {
			last.tB (null).JI (last, element);
		}
		internal void tF (BMd element) {
			first.tB (null).JI (first, element);
		}
		/// <summary>
		/// Throws on an empty list or when element is at neither end. With one element both ends
		/// match, so that same edge is returned.
		/// </summary>
		internal BMC ty (BMC element) {
			if (O ()) {
				throw new System.Exception ("Cannot search for the opposite element if list is empty!");
			}
			if (first.tB (null).V () == element) {
				return last.tB (null).V ();
			}
			if (last.tB (null).V () == element) {
				return first.tB (null).V ();
			}
			string[] parts = new string [5];
			parts [0] = "Element ";
			parts [1] = Bay.f<object>(element, 26, 88);
			parts [2] = " is not at one of the ends of the list ";
			parts [3] = Bay.f<object>(this, 516, 582);
			parts [4] = "!";
			throw new System.Exception (ne.S (parts, 449, '\u01E5'));
		}
		/// <summary>
		/// False for an empty list, a single edge, or the same edge at both ends.
		/// </summary>
		internal bool tA () {
			return O () == false && first.tB (null).V () != last.tB (null).V ();
		}
		public override string ToString () {
			string text = "[";
			rt iterator = K ();
			while (iterator.R) {
				if (BGq.WfL.G<string, string>(text, "[", 196, 153)) {
					text = BrH.Wsc.w<string, string>(text, ", ", 905, 987);
				}
				text = BBr.a<string, string, string, string>(text, "(", Bay.f<object>(iterator.o(), 117, 55), ")", '\u0325', '\u035C');
			}
			return text + "]";
		}
		private sealed class WDo : rt {
			/// <summary>
			/// n is the element just left and A the current one. Starting at the first sentinel
			/// with n null makes the first o step onto the first element.
			/// </summary>
			internal BMd n;
			internal BMd A;
			private readonly BMe owner;
			public  WDo (BMe list) {
				owner = list;
				n = null;
				A = owner.first;
			}
			public bool HasNext {
				get {
					// Done when the next step away from n would land on the last sentinel.
					return !(A.tB (n) == owner.last);
				}
			}
			public object o () {
				BMd current = A;
				A = A.tB (n);
				n = current;
				return A.V ();
			}
			/// <summary>
			/// Unlinks the element o last returned and steps back to the one before it, so the next
			/// o returns the element that followed the removed one.
			/// </summary>
			public void F () {
				BMd current = n;
				n = n.tB (A);
				A = current;
				A.tB (n).p ();
			}
		} //class WDo
	} //class BMe

	//class BMC
	// Derived from objekt)
	internal partial class BMC {
		/// <summary>
		/// D is the source end. to and K replace it with D.JX() whenever D.JP() is true, so a
		/// redirected source is resolved when accessed.
		/// </summary>
		private BMM D;
		private BMM B;
		private bool Y;
		/// <summary>
		/// Starts at 1. R negates it, and ToString prefixes "-" while it is negative.
		/// </summary>
		private int M;
		internal BMC (BMM source, BMM target, Bz edge) {
			M = 1;
			ciw = null;
			ciw = new BM ();
			ciw.Add (edge);
			D = source;
			B = target;
		}
		/// <summary>
		/// Builds an edge with ciw null: JE reports it and V returns 0. to(Bz) and p dereference
		/// ciw, so they throw NullReferenceException on such an edge.
		/// </summary>
		internal  BMC (BMM source, BMM target) {
			M = 1;
			ciw = null;
			D = source;
			B = target;
		}
		public override string ToString () {
			string text = Brd.r<string, string, string>(D.JB(), "->", B.JB(), 'ȱ', 'ɋ');
			if (M < 0) {
				text = BrH.Wsc.w<string, string>("-", text, 855, 773);
			}
			if (JE()) {
				text = BrH.Wsc.w<string, string>(text, "*", 639, 557);
			}
			if (!Z()) {
				text += " (ne)";
			}
			return text;
		}
		internal virtual BM G () {
			return ciw;
		}
		internal virtual bool JE () {
			return null == ciw;
		}
		/// <summary>
		/// True for an edge that carries a ciw list and has not yet been marked by Q.
		/// </summary>
		internal virtual bool Jk () {
			return null != ciw && false == Y;
		}
		/// <summary>
		/// Returns the endpoint opposite node, after resolving D as above; throws when node is
		/// neither endpoint.
		/// </summary>
		internal virtual BMM to (BMM node) {
			if (D.JP ()) {
				D = D.JX ();
			}
			if (D == node) {
				return B;
			}
			if (B == node) {
				return D;
			}
			string[] parts = new string [5];
			parts [0] = "The edge ";
			parts [1] = Bay.f<object>(this, 974, 908);
			parts [2] = " is not connected to the node ";
			parts [3] = Bay.f<object>(node, 1013, 951);
			parts [4] = "!";
			throw new System.Exception (string.Concat (parts));
		}
		internal virtual void j (BMM source) {
			D = source;
		}
		internal virtual BMM K () {
			if (D.JP ())  D = D.JX ();
			return D;
		}
		internal virtual BMM U () {
			return B;
		}
		internal virtual void R () {
			M *= -1;
		}
		internal virtual int O () {
			return M;
		}
		internal virtual void to (Bz edge) {
			ciw.Add (edge);
		}
		internal virtual int V () {
			if (null == ciw)   return 0;
			return ciw.l;
		}
		internal virtual Bz p () {
			return (Bz) ciw.Y;
		}
		internal virtual void Q () {
			Y = true;
		}
		internal virtual bool Z () {
			return Y;
		}
		/// <summary>
		/// Each edge counts 1; BMq.Mz passes the sum of two such values to BMB.m.
		/// </summary>
		internal virtual int JA () {
			return 1;
		}
	} //class BMC

	//class BMd
	// Derived from objekt)
	internal sealed class BMd {
		/// <summary>
		/// Two neighbour links with no fixed direction. Callers move along by naming the neighbour
		/// they came from.
		/// </summary>
		internal BMd r;
		internal BMd U;
		internal BMC D;
		internal BMd (BMC edge, BMd previous, BMd next) {
			D = edge;
			r = previous;
			U = next;
		}
		internal BMC V () {
			return D;
		}
		/// <summary>
		/// Returns whichever link is not neighbor, which lets a list be walked in either direction;
		/// throws when neighbor is neither link.
		/// </summary>
		internal BMd tB (BMd neighbor) {
			if (neighbor == r) {
				return U;
			}
			if (neighbor == U) {
				return r;
			}
			throw new System.Exception ("Link not known!");
		}
		internal BMd tJ (int side) {
			if (side == 0)   return r;
			return U;
		}
		internal void Jl (int side, BMd link) {
			if (side == 0) {
				r = link;
				return;
			}
			U = link;
		}
		internal void JI (BMd neighbor, BMd replacement) {
			if (neighbor == r) {
				r = replacement;
				return;
			}
			if (neighbor == U) {
				U = replacement;
				return;
			}
			throw new System.Exception ("Link not known!");
		}
		internal int tJ (BMd neighbor) {
			if (neighbor == r) {
				return 0;
			}
			if (neighbor == U) {
				return 1;
			}
			throw new System.Exception ("Element not adjacent to this element!");
		}
		/// <summary>
		/// Points each neighbour past this element, then clears both links. A null side is skipped,
		/// so this works at a list end.
		/// </summary>
		internal BMd p () {
			if (r != null) {
				r.JI (this, U);
			}
			if (U != null) {
				U.JI (this, r);
			}
			r = null;
			U = null;
			return this;
		}
		/// <summary>
		/// Inserts element on the side away from neighbor, between this and its other link, which
		/// must be non-null.
		/// </summary>
		internal void Jl (BMd neighbor, BMd element) {
			if (neighbor == r) {
				U.JI (this, element);
				element.Jl (1, U);
				U = element;
				element.Jl (0, this);
				return;
			}
			if (neighbor == U) {
				r.JI (this, element);
				element.Jl (0, r);
				r = element;
				element.Jl (1, this);
				return;
			}
			throw new System.Exception ("Link not known!");
		}
		/// <summary>
		/// Splices list in on the side away from neighbor, in order: the node on that side is
		/// linked to list's last element, list's first element is linked to this, and list is reset
		/// to empty. An empty list changes nothing.
		/// </summary>
		internal void JI (BMd neighbor, BMe list) {
			if (false == list.O ()) {
				if (neighbor == r) {
					U.JI (this, list.tI ());
					list.tM (U);
					U = list.x ();
					list.tF (this);
				} else if (neighbor == U) {
					r.JI (this, list.tI ());
					list.tM (r);
					r = list.x ();
					list.tF (this);
				} else {
					throw new System.Exception ("Link not known!");
				}
				list.G ();
			}
		}
		/// <summary>
		/// Inserts element between this and its neighbour on side (0 = r, otherwise U); that
		/// neighbour must exist.
		/// </summary>
		internal BMd JI (int side, BMd element) {
			BMd next = tJ (side);
			element.Jl (side, next);
			element.Jl (side ^ 1, this);
			next.JI (this, element);
			Jl (side, element);
			return element;
		}
		internal BMd JI (int side, BMC edge) {
			return JI (side, new BMd (edge, null, null));
		}
	} //class BMd

	//class BMq
	// Derived from BMM)
	internal sealed partial class BMq : BMM {
		private rF D;
		/// <summary>
		/// M is the index, and F and y start equal to it. ts and Dz fold further values into F and
		/// y, and ts keeps y no greater than F.
		/// </summary>
		private int M;
		private int F;
		private int y;
		private BMI B;
		private BMC cix;
		internal BMq (rF node, int index, BMC edge) {
			M = -1;
			F = int.MaxValue;
			y = int.MaxValue;
			D = null;
			B = new BMI ();
			m = new BM ();
			ciy = new BM ();
			r = null;
			D = node;
			M = index;
			y = index;
			F = index;
			cix = edge;
		}
		public override string ToString () {
			if (q != null) {
				return Brq.u(Jq(), 34, 104) + ": " + Bay.f<object>(q, 151, 213);
			}
			return System.Convert.ToString (Jq ());
		}
		internal override string JB () {
			return Brq.u(Jq(), 710, 652);
		}
		internal override BMq JX () {
			return this;
		}
		internal BMt tB (BMW element) {
			return B.tP (element);
		}
		internal BMt Dr (BMW element) {
			return B.tX (element);
		}
		internal BMI S () {
			return B;
		}
		internal BM U () {
			return m;
		}
		/// <summary>
		/// Merges other into this node: the edges at otherEnd and ownEnd lead to their far
		/// neighbours, BMB.m joins those neighbours, a shortcut taken off ownNeighbor by j is
		/// re-added, and other's edge list is spliced onto q.
		/// </summary>
		internal BMC Mz (BMW other, int otherEnd, int ownEnd) {
			BMC otherEdge = other.C (otherEnd);
			if (otherEdge == null) {
				GM.gT.H<System.IO.TextWriter, string>(BaM.e('œ',262), "Error!", 36, 0);
			}
			BMM otherNeighbor = otherEdge.to ((BMM) other);
			// When the neighbour has no two distinct ends, Ju falls back to the opposite end; for
			// example, otherEnd 0 gives 1.
			int otherIndex = otherNeighbor.Ju (otherEdge, otherEnd ^ 1);
			BMC ownEdge = C (ownEnd);
			BMM ownNeighbor = ownEdge.to (this);
			// j removes a qualifying end edge from ownNeighbor before BMB.m runs; it is put back
			// afterwards at the front for ownIndex 0 or at the back for ownIndex 1.
			BMC shortcut = ownNeighbor.j ();
			int ownIndex = ownNeighbor.Ju (ownEdge, ownEnd ^ 1);
			BMC result = BMB.m (otherNeighbor, ownNeighbor, otherIndex, ownIndex, otherEdge.JA () + ownEdge.JA ());
			if (shortcut != null) {
				if (ownIndex == 0) {
					ownNeighbor.Dz (shortcut);
				} else if (ownIndex == 1) {
					ownNeighbor.Dv (shortcut);
				}
			}
			other.V ();
			if (otherEnd == ownEnd) {
				other.U ();
			}
			// Other's list goes to the front for ownEnd 0 and to the back otherwise; the splice
			// leaves other's list empty.
			if (ownEnd == 0) {
				q.tM (((BMM) other).W ());
			} else {
				q.tg (((BMM) other).W ());
			}
			return result;
		}
		internal void tq (BMW element) {
			// l is created on first use, so Q returns null until an element has been added.
			if (l == null)   l = new BM ();
			l.Add (element);
		}
		/// <summary>
		/// Appends each stored element's edge list to q, emptying those lists, and calls V on each.
		/// Does nothing while l is null.
		/// </summary>
		internal void  V () {
			if (l != null) {
				rt iterator = l.g ();
				while (iterator.R) {
					BMW element = (BMW) iterator.o ();
					q.tg (((BMM) element).W ());
					element.V ();
				}
			}
		}

		internal BM Q () {
			return l;
		}
		internal override int Jq () {
			return M;
		}
		internal void Ju (int index, BMC edge) {
			M = index;
			F = index;
			y = index;
			cix = edge;
		}
		internal rF L () {
			return D;
		}
		internal BMC O () {
			return cix;
		}
		internal int Y () {
			// -1 when no edge is set; otherwise the index of cix's endpoint opposite this node.
			if (null == cix)  return -1;
			return cix.to (this).Jq ();
		}
		internal void ts (int value) {
			F = Hy.I(F, value, 843, 797);
			y = System.Math.Min (F,  y);
		}
		internal void Dz (int value) {
			y = Hy.I(y, value, 210, 132);
		}
		internal int x () {
			return y;
		}
		internal void tq (BMC edge) {
			m.x (edge);
		}
		internal BM G () {
			return ciy;
		}
		internal BMC N () {
			return (BMC) m.J;
		}
		internal void tB (BMC edge) {
			ciy.x (edge);
		}
		internal int Z () {
			// -1 while ciy.m is true; otherwise the index of the source endpoint of the edge ciy.J
			// returns.
			if (ciy.m)  return -1;
			return ((BMC) ciy.J).K ().Jq ();
		}
		internal int tS () {
			// Like Z, but it reads ciy.Y and gives int.MaxValue instead of -1.
			if (ciy.m)  return 2147483647;
			return ((BMC) ciy.Y).K ().Jq ();
		}
		internal BMC tt () {
			if (ciy.m)  return null;
			BMC edge = (BMC) ciy.o ();
			return edge;
		}
		internal BMC tc () {
			return ciy.m ? null : (BMC) ciy.J;
		}
		/// <summary>
		/// True when F is below value. Otherwise the answer comes from tk on B's first entry, or is
		/// false when B has none.
		/// </summary>
		internal bool Dr (int value) {
			if (F >= value) {
				if (B.qy () != null)   return B.qy ().tk (value);
				return false;
			}
			return true;
		}
		internal bool ts (BMW element) {
			return B.qy () == element;
		}
		internal bool Dv (int value) {
			return B.qq () != null && B.qq ().x (value);
		}
		internal bool tB (int value) {
			return Dv (value) || Z () == value;
		}
		/// <summary>
		/// True only when both tB and Dr are false for value.
		/// </summary>
		internal bool tq (int value) {
			return !this.tB (value) && !Dr (value);
		}
		internal void tq (Bz edge) {
			if (r == null)   r =  new BM ();
			r.Add (edge);
		}
		internal BM tr () {
			return r;
		}
		internal void tq (BM edges) {
			r = edges;
		}
		/// <summary>
		/// Returns value or Math.Abs(value), depending on which states are visited; Math.Abs throws
		/// OverflowException for sbyte.MinValue (-128).
		/// </summary>
		internal static sbyte I (sbyte value, char first, short second) {
			sbyte result = 0;
			int counter = 0;
			int dividend, subtrahend;
			int state = 9;
			char[] keysA = vp.Ly.I;
			byte[] keysB = vv.qt;
			byte[] keysC = IO.Hx;
			int[] keysD = global::M.Mz.G;
			char[] keysE = BBL.Hr;
			for (;;) {
				switch (state) {
					case 0:
						state = keysE [130] - 63672;
						break;
					case 1:
						// The test passes only when counter equals (second ^ first) - 127; state 3
						// is the one that increments counter.
						if (((second ^ first) - 127 ^ counter) == 0) {
							state = keysB [29] / 6;
						} else {
							state = 10;
						}
						break;
					case 2:
					case 4:
						return result;
					case 3:
					case 7:
						if (state == 3) {
							counter++;
						}
						dividend = 819;
						subtrahend = 230;
						if (273 < dividend / 3 - subtrahend) {
							state = keysC [68] - 191;
						} else {
							state = keysD [190] - 29616;
						}
						break;
					case 5:
						result = System.Math.Abs (value);
						state = 3;
						break;
					case 6:
					case 9:
						counter = 0;
						state = keysA [126] - 17846;
						break;
					case 10:
						result = value;
						state = keysC [496] - 13;
						break;
					default:
						state = 9;
						break;
				}
			}
		}
	} //class BMq

	//class BMI
	// Derived from objekt)
	internal sealed class BMI {
		/// <summary>
		/// Sentinel of a circular list; it links to itself in both directions while the list is
		/// empty.
		/// </summary>
		internal BMt c;
		internal BMI () {
			c = new BMt (null, null, null);
			c.tE (c);
			c.x (c);
		}
		/// <summary>
		/// Empty exactly when the sentinel's S link leads back to it.
		/// </summary>
		internal bool G () {
			return c.S () == c;
		}
		public rt j () {
			return new WDp (this);
		}
		internal BMt tP (BMW element) {
			return c.e.tE (element);
		}
		internal void tP (BMt entry) {
			c.e.Q (entry);
		}
		internal BMt tX (BMW element) {
			return c.tE (element);
		}
		internal void tX (BMt entry) {
			c.Q (entry);
		}
		internal void G (BMI other) {
			T ().tE (other);
		}
		internal void tP (BMI other) {
			c.tE (other);
		}
		internal void tX (BMI other) {
			// Runs ql on other before attaching it through G, so the caller's list object is
			// changed in place.
			other.ql ();
			G (other);
		}
		internal void K (BMI other) {
			other.ql ();
			tP (other);
		}
		internal BMt K () {
			return c.ciz;
		}
		internal BMt T () {
			return c.e;
		}
		/// <summary>
		/// Removes and returns the entry after the sentinel through ciz, the one WDp visits first;
		/// throws on an empty list.
		/// </summary>
		internal BMW m () {
			BMt entry = c.ciz;
			if (entry != c) {
				BMW element = entry.m ();
				entry.T ();
				return element;
			}
			throw new System.Exception ("List is empty! Cannot remove any elements!");
		}
		/// <summary>
		/// Same, but takes c.e, the entry that comes last in iteration order.
		/// </summary>
		internal BMW R () {
			BMt entry = c.e;
			if (entry != c) {
				BMW element = entry.m ();
				entry.T ();
				return element;
			}
			throw new System.Exception ("List is empty! Cannot remove any elements!");
		}
		internal BMW qy () {
			return c.ciz.m ();
		}
		internal BMW qq () {
			return c.e.m ();
		}
		/// <summary>
		/// Visits every entry once, starting and ending at c. Each entry's links are rewritten from
		/// its own earlier values before i() is read to move on.
		/// </summary>
		internal void ql () {
			BMt saved = null;
			BMt current = c;
			while (true) {
				saved = current.S ();
				current.tE (current.i ());
				current.x (saved);
				current = current.i ();
				if (current == c)  {
					break;
				}
			}
		}
		public override string ToString () {
			string text = "[";
			rt iterator = j ();
			while (iterator.R) {
				if (BGq.WfL.G<string, string>(text, "[", 980, 905)) {
					text = BrH.Wsc.w<string, string>(text, ", ", 861, 783);
				}
				text = BBr.a<string, string, string, string>(text,
				"(",
				Bay.f<object>(iterator.o(), 843, 777),
				")",
				'¹',
				'À');
			}
			return text + "]";
		}
		private sealed class WDp : rt {
			internal BMt M;
			private readonly BMI owner;
			public  WDp (BMI list) {
				owner = list;
				M = owner.c;
			}
			public bool HasNext {
				get {
					// Done when the next entry reached through ciz is the sentinel again.
					return M.ciz != owner.c;
				}
			}
			public object o () {
				M = M.ciz;
				return M.m ();
			}
			/// <summary>
			/// Removes the entry o last returned and steps back to the one before it, so iteration
			/// continues with the entry that followed.
			/// </summary>
			public void F () {
				BMt previous = M.e;
				M.T ();
				M = previous;
			}
		} //class WDp
	} //class BMI
} //namespace M
