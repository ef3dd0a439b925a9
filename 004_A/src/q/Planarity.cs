/*
 * Tests a graph for planarity and builds the linked structures that describe its embedding. bWD
 * runs the test through bWP, which wraps a single byO. If the graph is planar, the embedding comes
 * from that test; otherwise the result comes from the handler that was supplied, and byZ is one
 * such handler that collects edges as they are reported to it. bWb turns a Py cursor into pairs of
 * neighbouring elements. The remaining types form the embedding: bWy nodes and faces keep their
 * edges in a two-ended bWW list made of bWt links, bWr is an edge, and bWN adds a bWM ring of
 * faces built from bWf links. For bWD, WL must run before ai.
 */
using System;

namespace q
{
	/// <summary>
	/// Edge-handler that is used to make the planarisation undirected.
	/// Creates for each edge in the graph (which is supposed to be planar) also a reversed edge.
	/// </summary>
	internal sealed class byZ : Nk, bPq
	{
		/// <summary>
		/// Set from gs.k() when WL starts; stays null until then.
		/// </summary>
		private zaldaNia.jalsaTro.Algorithms.Graph graph;

		public byZ()
		{
			// G is the list that f appends to and ai hands out.
			G = new PM();
			graph = null;
		}

		/// <summary>
		/// Creates all reversed edges of the graph.
		/// </summary>
		public void WL(bPD gs)
		{
			graph = gs.k();
			DK(graph);
			Px.T(0, "  Create reversed edges ...");
			// Resets the edge cursor with v and walks it with W while x holds, passing each edge
			// to gs.J in cursor order.
			Py ec = graph.EN();
			ec.v();
			while (ec.x)
			{
				gs.J(ec.M);
				ec.W();
			}
			((Oa)gs).O();
			// Resets the cursor a second time so that gs.O receives the graph's first edge; its
			// result goes on to gs.d.
			ec.v();
			gs.d(gs.O(ec.M));
		}

		/// <summary>
		/// Retrieves the list containing the reversed edges.
		/// </summary>
		public PM ai()
		{
			return G;
		}

		protected override void f(PP e, PN naa, bool r)
		{
			// Only calls with r false are recorded, and each recorded edge goes both into G and to
			// naa.m.NU, so the two receive the same edges in the same order.
			if (!r)
			{
				G.Add(e);
				naa.m.NU(e);
			}
		}
	}

	/// <summary>
	/// Tests the graph for planarity. If the graph is not planar, an external handler is called.
	/// With "ai()" you can fetch the results afterwards.
	/// </summary>
	internal sealed class bWD : bPq
	{
		/// <summary>
		/// The handler that should be called, when the graph is not planar </summary>
		internal bPq nonPlanarHandler;

		/// <summary>
		/// 0 before the run, 1 if the graph was planar, 2 if the non-planar handler was used. </summary>
		private int executionStatus;
		/// <summary>
		/// The Planarisator to use </summary>
		private bWP planarisator;

		/// <summary>
		/// Creates an Object of this Class
		/// </summary>
		public bWD(bPq nonPlanarHandler_Renamed)
		{
			// The handler is required, so a null argument throws before the planarisator is
			// created.
			nonPlanarHandler = null;
			if (nonPlanarHandler_Renamed == null)
			{
				throw new System.ArgumentException("You must specify a handler for non-planar graphs!");
			}
			this.nonPlanarHandler = nonPlanarHandler_Renamed;
			planarisator = new bWP();
		}

		/// <summary>
		/// Tests the graph and calls the non-planar handler, if it is not planar
		/// </summary>
		public void WL(bPD gs)
		{
			// A planar graph sets status 1 and returns without calling the non-planar handler.
			// Otherwise the handler runs first and only then is the status set to 2, so an
			// exception in the handler leaves the status as it was.
			if (planarisator.isPlanar(gs))
			{
				executionStatus = 1;
				return;
			}
			nonPlanarHandler.WL(gs);
			executionStatus = 2;
		}

		/// <summary>
		/// Gets the results </summary>
		public PM ai()
		{
			// Status 0 means WL never ran, so neither source of results is ready yet.
			if (executionStatus == 0)
			{
				throw new System.Exception("Invalid Execution Order: call 'createPlanarization' first!");
			}
			if (executionStatus == 1)
			{
				return planarisator.embedding();
			}
			else
			{
				return nonPlanarHandler.ai();
			}
		}

		/// <summary>
		/// Both arguments are cast to string, so any other reference type throws
		/// InvalidCastException; string == compares by value, and the short and char parameters are
		/// ignored.
		/// </summary>
		internal static bool stringsEqual<T0, T1>(T1 a, T0 b, short c, char d) where T0 : class where T1 : class
		{
			return (string)(object)a == (string)(object)b;
		}
	}

	/// <summary>
	/// Adapts a Py cursor so that each step yields the current element together with the element
	/// reached by No. Validity is cached in mit rather than read from the cursor each time.
	/// </summary>
	internal sealed class bWb : bPE
	{
		Py iit;
		bool mit;

		public bWb(Py it)
		{
			iit = it;
			// The validity is captured at construction and refreshed after every move.
			iit.j();
			// mit copies x after j, and every move method below copies it again, so Ok reflects
			// only the last move made through this wrapper.
			mit = iit.x;
		}

		/// <summary>
		/// Fills pair[0] with the current element and pair[1] with the element after No, then calls
		/// NL. The checks run in a fixed order: a null array, then one shorter than two, then an
		/// invalid cursor.
		/// </summary>
		public void Wh(PP[] pair)
		{
			if (pair == null)
			{
				throw new System.ArgumentException("Parameter == null");
			}
			if (pair.Length < 2)
			{
				throw new System.ArgumentException("Parameter Array Size < 2");
			}
			if (mit == false)
			{
				throw new System.Exception("Cursor is not valid");
			}
			pair[0] = iit.M;
			iit.No();
			pair[1] = iit.M;
			iit.NL();
		}

		public bool Ok
		{
			get
			{
				return mit;
			}
		}

		public void X()
		{
			iit.X();
			mit = iit.x;
		}

		public void W()
		{
			iit.W();
			mit = iit.x;
		}

		public void j()
		{
			iit.j();
			mit = iit.x;
		}

		public void v()
		{
			iit.v();
			mit = iit.x;
		}

		public object Current
		{
			get
			{
				// Each read allocates a new two-element array, so callers may keep the returned
				// pair.
				PP[] pair = new PP[2];
				Wh(pair);
				return pair;
			}
		}

		public int Size
		{
			get
			{
				return iit.k;
			}
		}

		/// <summary>
		/// Both arguments are ignored; the result is always the standard error stream.
		/// </summary>
		internal static System.IO.TextWriter getErrorWriter(short a, short b)
		{
			return System.Console.Error;
		}
	}

	/// <summary>
	/// Planarisator uses the specific algorithm </summary>
	internal sealed class bWP
	{
		/// <summary>
		/// Algorithm used to test </summary>
		internal byO planarityTest;

		public bWP()
		{
			// One byO instance serves every call, so embedding and check see the state left by the
			// most recent isPlanar.
			planarityTest = new byO();
		}

		/// <summary>
		/// Determines whether a graph, represented as Graph object, is planar. </summary>
		public bool isPlanar(zaldaNia.jalsaTro.Algorithms.Graph gr)
		{
			return planarityTest.WR(gr);
		}

		public bool isPlanar(bPD gp)
		{
			return planarityTest.Wp(gp);
		}

		/// <summary>
		/// Returns the embedding of the tested graph.
		/// </summary>
		public PM embedding()
		{
			// Reads the embedding from the shared test object, so it is meaningful only after an
			// isPlanar call on this instance.
			return planarityTest.h();
		}

		public bool check(bPD gp)
		{
			return planarityTest.q(gp);
		}

		internal static bool stringEquals<T0, T1>(T0 a, T1 b, char c, char d) where T0 : class where T1 : class
		{
			// Casts both arguments to string and uses instance Equals, so a null first argument
			// throws; the char parameters are ignored.
			return ((string)(object)a).Equals((string)(object)b);
		}
	}

	/// <summary>
	/// Common base that keeps the graph it was initialised with.
	/// </summary>
	internal abstract class bWv
	{
		internal zaldaNia.jalsaTro.Algorithms.Graph graph;

		protected abstract void otherInit();
		internal abstract bN getBrotherBlocks(PN pVirt);
		internal abstract bN getBrotherBlocks();

		internal bWv()
		{
		}

		internal bWv(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			// init calls the abstract otherInit from inside this constructor. A subclass override
			// therefore runs before the subclass constructor body, so fields assigned in that body
			// are still unset at that point; field initialisers have already run.
			init(graph);
		}

		/// <summary>
		/// Stores the graph and runs the further initialisation </summary>
		/// <param name="graph"> the graph </param>
		internal virtual void init(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			this.graph = graph;
			this.otherInit();
		}
	}

	/// <summary>
	/// This is the common super class of the nodes and faces.
	/// Mainly the opposite function and the handling of the edges at both ends is here.
	/// </summary>
	internal abstract class bWy
	{
	  /// <summary>
	  /// Edges are kept in an orientation-free list whose two ends are what the node or face
	  /// exposes. Index 0 means the first end and any other index means the last end.
	  /// </summary>
	  internal bWW neighbours;

	  internal abstract string getUniquName();
	  internal abstract int getAlgorithmNumber();
	  internal abstract bWN model();

	  internal bWy()
	  {
	    neighbours = new bWW();
	  }

	  internal virtual string getCause()
	  {
		return byt.J<object>(this.neighbours, 957, 973);
	  }

	  internal virtual bWW getNeighbours()
	  {
		return neighbours;
	  }

	  internal virtual bWr opposite(bWr edg)
	  {
		return neighbours.opposite(edg);
	  }

	  /// <summary>
	  /// Retrieves the first edge
	  /// </summary>
	  internal virtual bWr first()
	  {
		return neighbours.getFirstElement();
	  }

	  /// <summary>
	  /// Retrieves the last edge
	  /// </summary>
	  internal virtual bWr last()
	  {
		return neighbours.getLastElement();
	  }

	  internal virtual bWr getE(int i)
	  {
		// Any non-zero index selects the last edge, so getE(2) behaves like getE(1).
		if (i != 0)
			return neighbours.getLastElement();
		return neighbours.getFirstElement();
	  }

	  /// <summary>
	  /// When both ends hold the same edge, or the list is empty, position cannot decide, so the
	  /// caller's end is returned unchanged. Example: a node with a single edge and end 1 yields 1.
	  /// </summary>
	  internal virtual int getEndIndex(bWr edg, int end)
	  {
		if (!neighbours.hasDistinctEnds())
			return end;
		if (neighbours.getFirstElement() == edg)
			return 0;
		else if (neighbours.getLastElement() == edg)
			return 1;
		else
			throw new System.Exception("Edge " + byt.J<object>(edg, 307, 323) + " not adjacent to the node" + byt.J<object>(this, 902, 1014) + "!");
	  }

	  /// <summary>
	  /// The first end is checked before the last. A born edge is one that has a face path and is
	  /// not marked circle. Returns null when neither end holds such an edge.
	  /// </summary>
	  internal virtual bWr popBornEnd()
	  {
		if (neighbours.getFirstElement().isBorn())
			return neighbours.getFirstElementRef().unlink().getElement();
		else if (neighbours.getLastElement().isBorn())
			return neighbours.getLastElementRef().unlink().getElement();
		return null;
	  }

	  internal virtual bool hasDistinctEnds()
	  {
		return neighbours.hasDistinctEnds();
	  }

	  internal virtual bWt addLast(bWr edg)
	  {
		return neighbours.pushBack(edg);
	  }

	  internal virtual bWt addFirst(bWr edg)
	  {
		return neighbours.pushFront(edg);
	  }

	  internal virtual void deleteShortcuts(int end)
	  {
		bWy otherNode = null;
		bWr sc = null;

		// Only an edge built without a face path (isNormal) counts as a shortcut. It is unlinked
		// at the requested end, and its other endpoint is found before the unlink while the edge
		// is still reachable.
		if (end == 0 && neighbours.getFirstElement().isNormal())
		{
			otherNode = neighbours.getFirstElement().opposite(this);
			sc = neighbours.getFirstElementRef().unlink().getElement();
		}
		else if (end == 1 && neighbours.getLastElement().isNormal())
		{
			otherNode = neighbours.getLastElement().opposite(this);
			sc = neighbours.getLastElementRef().unlink().getElement();
		}
		else
		  throw new System.Exception("Couldn't find any Shortcut-Edge!");

		// The shortcut is removed from the other node only if it sits at one of that node's ends;
		// otherwise that node keeps it.
		if (otherNode.first() == sc)
		{
		  otherNode.getNeighbours().getFirstElementRef().unlink();
		}
		else if (otherNode.last() == sc)
		{
		  otherNode.getNeighbours().getLastElementRef().unlink();
		}
	  }

	  /// <summary>
	  /// Adds the edge edg at the end where the edge old lies.
	  /// </summary>
	  internal virtual void replaceEdgeInWrap(bWr edg, bWr old, int other1)
	  {
		// The old edge stays in place; edg is added on the same side. If old is first but both
		// ends hold the same edge, side is ambiguous, so other1 decides: non-zero appends and zero
		// prepends.
		if (neighbours.getFirstElement() == old)
		{
			if (hasDistinctEnds())
				addFirst(edg);
			else if (other1 != 0)
				addLast(edg);
			else
				addFirst(edg);
		}
		else if (neighbours.getLastElement() == old)
			addLast(edg);
		else
			throw new System.Exception("Edge was not found!");
	  }

	  /// <summary>
	  /// Removes the given edge from the list of this node.
	  /// </summary>
	  internal virtual void removeEdgeFromWrap(bWr edg)
	  {
		// Both ends are checked directly first, and the linear search in remove runs only for an
		// inner edge.
		if (neighbours.getFirstElement() == edg)
			neighbours.getFirstElementRef().unlink();
		else if (neighbours.getLastElement() == edg)
			neighbours.getLastElementRef().unlink();
		else
		  neighbours.remove(edg);
	  }

	  /// <summary>
	  /// Tells whether this is only a virtual stand-in for its model </summary>
	  /// <returns> true, if it is a virtual node </returns>
	  internal virtual bool isVirtual()
	  {
		return false;
	  }
	}

	/// <summary>
	/// A doubly linked list of edges between two dummy elements.
	/// </summary>
	internal sealed class bWW
	{
		/// <summary>
		/// The dummies have one null outward link and one inward link. Traversal from either dummy
		/// uses otherLink(null), so the list has no fixed direction.
		/// </summary>
		private bWt firstDummy, lastDummy;

		internal bWW()
		{
			// After this setup firstDummy.prev is lastDummy and its next is null, so
			// firstDummy.otherLink(null) returns lastDummy. That is exactly the empty state that
			// list_empty tests.
			firstDummy = new bWt(null, null, null);
			lastDummy = new bWt(null, null, firstDummy);
			firstDummy.setLink(0, lastDummy);
		}

		internal bool list_empty()
		{
			return firstDummy.otherLink(null) == lastDummy;
		}

		/// <summary>
		/// Restores the dummies to the empty shape from the constructor. Splicing needs this
		/// afterwards because the dummies would otherwise still point at nodes that now belong to
		/// another list.
		/// </summary>
		internal void makelist()
		{
			firstDummy.setLink(0, lastDummy);
			firstDummy.setLink(1, null);
			lastDummy.setLink(1, firstDummy);
			lastDummy.setLink(0, null);
		}

		/// <summary>
		/// Since links carry no direction, swapping the two dummy references reverses the whole
		/// list in constant time.
		/// </summary>
		internal void reverse()
		{
			bWt help;

			help = firstDummy;
			firstDummy = lastDummy;
			lastDummy = help;
		}

		public bN elements()
		{
			return new ElementCursor(this);
		}

		internal bWt pushBack(bWr edg)
		{
			bWt help = new bWt(edg, null, null);
			pushBack(help);
			return help;
		}

		internal void pushBack(bWt newLast)
		{
			// The last real node L is lastDummy.otherLink(null), and before is L's neighbour away
			// from lastDummy. Inserting opposite before places newLast between L and lastDummy. On
			// an empty list L is firstDummy and before is null, which still inserts between the
			// dummies.
			bWt before = lastDummy.otherLink(null).otherLink(lastDummy);
			lastDummy.otherLink(null).insertOpposite(before, newLast);
		}

		internal bWt pushFront(bWr edg)
		{
			bWt help = new bWt(edg, null, null);
			pushFront(help);
			return help;
		}

		internal void pushFront(bWt newFirst)
		{
			// Inserting on the side of firstDummy opposite its null link places the new node
			// directly inside the front dummy.
			firstDummy.insertOpposite(null, newFirst);
		}

		internal void pushBack(bWW snd)
		{
			// Splices every node of snd after the last node, found the same way as in pushBack.
			// snd ends up empty.
			bWt before = lastDummy.otherLink(null).otherLink(lastDummy);
			lastDummy.otherLink(null).insertListOpposite(before, snd);
		}

		internal void pushFront(bWW snd)
		{
			firstDummy.insertListOpposite(null, snd);
		}

		internal void pushBackReversed(bWW snd)
		{
			// snd is reversed and then spliced in, so it is left empty as well.
			snd.reverse();
			pushBack(snd);
		}

		internal void pushFrontReversed(bWW snd)
		{
			snd.reverse();
			pushFront(snd);
		}

		internal void remove(bWr edg)
		{
			// The first node that holds edg is removed. If edg is absent, nothing is removed.
			bN it = elements();
			while (it.W)
			{
				if (it.D() == edg)
				{
					it.f();
					return;
				}
			}
		}

		internal bWt getFirstElementRef()
		{
			return firstDummy.otherLink(null);
		}

		internal bWt getLastElementRef()
		{
			return lastDummy.otherLink(null);
		}

		internal bWt getFirstElementRefDummy()
		{
			return firstDummy;
		}

		internal bWt getLastElementRefDummy()
		{
			return lastDummy;
		}

		internal bWr getFirstElement()
		{
			return firstDummy.otherLink(null).getElement();
		}

		internal bWr getLastElement()
		{
			return lastDummy.otherLink(null).getElement();
		}

		internal bWr getSecondElement()
		{
			bWt help = firstDummy.otherLink(null);
			if (help != null)
				help = help.otherLink(firstDummy);
			// With exactly one element, help becomes lastDummy, whose element is null, so null is
			// returned.
			return help.getElement();
		}

		internal bWt getSecondElementRef()
		{
			bWt help = firstDummy.otherLink(null);
			if (help != null)
				help = help.otherLink(firstDummy);
			return help;
		}

		internal bWr getSecondLastElement()
		{
			// The node next to the last, seen from lastDummy's side; with one element this is
			// firstDummy and its null element is returned.
			bWt help = lastDummy.otherLink(null).otherLink(lastDummy);
			if (help != null)
				return help.getElement();
			return null;
		}

		internal bWt getSecondLastElementRef()
		{
			bWt help = lastDummy.otherLink(null).otherLink(lastDummy);
			if (help != null)
				return help;
			return null;
		}

		internal void linkLastTo(bWt l)
		{
			// Redirects the last node's link to lastDummy towards l. This is used while splicing
			// this list into another one.
			lastDummy.otherLink(null).replaceLink(lastDummy, l);
		}

		internal void linkFirstTo(bWt l)
		{
			firstDummy.otherLink(null).replaceLink(firstDummy, l);
		}

		internal bWr opposite(bWr edg)
		{
			// Compares the element at each end. A one-element list returns the same edge for that
			// edge, and an edge found in neither end throws.
			if (list_empty())
				throw new System.Exception("Cannot search for the opposite element if list is empty!");
			if (firstDummy.otherLink(null).getElement() == edg)
				return lastDummy.otherLink(null).getElement();
			else if (lastDummy.otherLink(null).getElement() == edg)
				return firstDummy.otherLink(null).getElement();
			else
				throw new System.Exception("Element " + byt.J<object>(edg, 161, 209) + " is not at one of the ends of the list " + byt.J<object>(this, 555, 603) + "!");
		}

		internal bool hasDistinctEnds()
		{
			// False for an empty list and also when both ends hold the same edge object, as in a
			// one-element list.
			return list_empty() == false && (firstDummy.otherLink(null).getElement() != lastDummy.otherLink(null).getElement());
		}

		public override string ToString()
		{
			string list = "[";

			bN I = elements();
			while (I.W)
			{
			  list += "(" + byt.J<object>(I.D(), 727, 679) + ")";
			  if (I.W)
				list += ", ";
			}
			return list + "]";
		}

		/// <summary>
		/// Tracks a pair of adjacent links: cursor is the node last left and current is the node
		/// last reached. Stepping means moving to current's link that is not cursor.
		/// </summary>
		private sealed class ElementCursor : bN
		{
			internal bWt cursor;
			internal bWt current;
			private readonly bWW outer;

			public ElementCursor(bWW outer)
			{
				this.outer = outer;
				cursor = null;
				current = this.outer.firstDummy;
			}

			public bool HasNext
			{
				get
				{
					// Stops before lastDummy, so dummy nodes are never returned.
					return current.otherLink(cursor) != outer.lastDummy;
				}
			}

			public object D()
			{
				bWt help;
				help = current;
				// Advances one node. On the first call cursor is null and current is firstDummy,
				// so the move lands on the first real node.
				current = current.otherLink(cursor);
				cursor = help;
				return current.getElement();
			}

			public void f()
			{
				// Steps the pair back one node and then unlinks the node just returned, so the
				// next D continues after it. Example: after A and then B were returned, cursor=A
				// and current=B; afterwards cursor is A's other neighbour, current is A, and B is
				// unlinked. After removing the first element the pair is back in its start state.
				bWt dRef;
				dRef = cursor;
				cursor = cursor.otherLink(current);
				current = dRef;
				current.otherLink(cursor).unlink();
			}
		}
	}

	/// <summary>
	/// the class Edge
	/// </summary>
	internal class bWr
	{
	  /// <summary>
	  /// A face path is present only when the edge is built with a face. isNormal, isBorn,
	  /// facePathLength and ToString all depend on whether it is null.
	  /// </summary>
	  private Ok facePath;
	  private bWy end, start;
	  private bool circle;

	  /// <summary>
	  /// Starts at 1; changeDirection flips the sign, and a negative value adds a leading "-" in
	  /// ToString.
	  /// </summary>
	  private int direction = 1;

	  /// <summary>
	  /// Starts the face path with fac, so the edge is born until flipCircle is called.
	  /// </summary>
	  internal bWr(bWy ent, bWy exi, PP fac)
	  {
		facePath = null;
		facePath = new Ok();
		facePath.Add(fac);
		end = ent;
		start = exi;
	  }

	  /// <summary>
	  /// Without a face path the edge is normal, and addFace or poolFacePath would find no list.
	  /// </summary>
	  internal bWr(bWy ent, bWy exi)
	  {
		facePath = null;
		end = ent;
		start = exi;
	  }

	  public override string ToString()
	  {
		// The form is end->start, with a "*" suffix for a normal edge and " (ne)" unless circle is
		// set.
		string s = end.getUniquName() + "->" + start.getUniquName();
		if (direction < 0)
			s = "-" + s;
		if (isNormal())
			s = s + "*";
		if (!isDeath())
			s += " (ne)";
		return s;
	  }

	  internal virtual Ok getFacePath()
	  {
		return facePath;
	  }

	  internal virtual bool isNormal()
	  {
		return facePath == null;
	  }

	  internal virtual bool isBorn()
	  {
		return facePath != null && !circle;
	  }

	  internal virtual bWy opposite(bWy other)
	  {
		// A virtual end is replaced by its model and that replacement is kept in the field, so
		// later calls skip the check. Only the end node is resolved this way, not start.
		if (end.isVirtual())
			end = end.model();
		if (end == other)
			return start;
		else if (start == other)
			return end;
		else
			throw new System.Exception("The edge " + byt.J<object>(this, 197, 181) + " is not connected to the node " + byt.J<object>(other, 440, 456) + "!");
	  }

	  internal virtual void setTarget(bWy targ)
	  {
		end = targ;
	  }

	  internal virtual bWy getTarget()
	  {
		if (end.isVirtual())
			end = end.model();
		return end;
	  }

	  internal virtual bWy getSource()
	  {
		return start;
	  }

	  internal virtual void changeDirection()
	  {
		direction *= -1;
	  }

	  internal virtual int getDirection()
	  {
		return direction;
	  }

	  internal virtual void addFace(PP fac)
	  {
		facePath.Add(fac);
	  }

	  internal virtual int facePathLength()
	  {
		// A normal edge reports 0 rather than touching a missing list.
		if (facePath == null)
			return 0;
		return facePath.Count;
	  }

	  internal virtual PP poolFacePath()
	  {
		return (PP) facePath.f();
	  }

	  /// <summary>
	  /// The flag is one-way: nothing here clears it. Once set, isBorn is false and isDeath is
	  /// true.
	  /// </summary>
	  internal virtual void flipCircle()
	  {
		circle = true;
	  }

	  internal virtual bool isDeath()
	  {
		return circle;
	  }

	  internal virtual int numberOfEdges()
	  {
		// Counts as one edge. merge adds the counts of the two edges it joins, so an edge type
		// that overrides this can represent several edges.
		return 1;
	  }
	}

	internal sealed class bWt
	{
		/// <summary>
		/// Links are used without orientation, so prev and next mean only the two sides. Each
		/// method below looks at which side a known neighbour is on.
		/// </summary>
		internal bWt prev, next;
		internal bWr data;

		internal bWt(bWr d, bWt pr, bWt n)
		{
			data = d;
			prev = pr;
			next = n;
		}

		internal bWr getElement()
		{
			return data;
		}

		internal bWt otherLink(bWt ref_renamed)
		{
			// Returns the side that is not ref. Passing null finds the inward side of a dummy, and
			// a ref that is neither side throws.
			if (ref_renamed == prev)
				return next;
			else if (ref_renamed == next)
				return prev;
			else
				throw new System.Exception("Link not known!");
		}

		internal bWt getLink(int i)
		{
			if (i != 0)
				return next;
			return prev;
		}

		internal void setLink(int i, bWt l)
		{
			if (i == 0)
				prev = l;
			else
				next = l;
		}

		internal void replaceLink(bWt ref_renamed, bWt l)
		{
			if (ref_renamed == prev)
				prev = l;
			else if (ref_renamed == next)
				next = l;
			else
				throw new System.Exception("Link not known!");
		}

		internal int linkNumber(bWt earlier)
		{
			if (earlier == prev)
				return 0;
			else if (earlier == next)
				return 1;
			else
				throw new System.Exception("Element not adjacent to this element!");
		}

		internal bWt unlink()
		{
			// Joins the two neighbours directly, clears both own links, and returns this so the
			// caller can chain getElement.
			if (prev != null)
				prev.replaceLink(this, next);
			if (next != null)
				next.replaceLink(this, prev);
			prev = null;
			next = null;

			return this;
		}

		/// <summary>
		/// Inserts l on the side of this that is away from ref, fixing all four affected links.
		/// </summary>
		internal void insertOpposite(bWt ref_renamed, bWt l)
		{
			if (ref_renamed == prev)
			{
				next.replaceLink(this, l);
				l.setLink(1, next);
				next = l;
				l.setLink(0, this);
			}
			else if (ref_renamed == next)
			{
				prev.replaceLink(this, l);
				l.setLink(0, prev);
				prev = l;
				l.setLink(1, this);
			}
			else
				throw new System.Exception("Link not known!");
		}

		/// <summary>
		/// Splices all of ent_exi between this and its neighbour away from ref. The last node faces
		/// that neighbour and the first node faces this. An empty source list is left untouched.
		/// </summary>
		internal void insertListOpposite(bWt ref_renamed, bWW ent_exi)
		{
			if (ent_exi.list_empty())
				return;
			if (ref_renamed == prev)
			{
				next.replaceLink(this, ent_exi.getLastElementRef());
				ent_exi.linkLastTo(next);
				next = ent_exi.getFirstElementRef();
				ent_exi.linkFirstTo(this);
			}
			else if (ref_renamed == next)
			{
				prev.replaceLink(this, ent_exi.getLastElementRef());
				ent_exi.linkLastTo(prev);
				prev = ent_exi.getFirstElementRef();
				ent_exi.linkFirstTo(this);
			}
			else
				throw new System.Exception("Link not known!");
			// Resets the source's dummies, because its nodes now belong to this list.
			ent_exi.makelist();
		}

		/// <summary>
		/// Inserts l on side i (0 is prev, anything else is next), with i^1 as l's side facing
		/// this. Example for i=1: l.next is the old next, l.prev is this, and the old next now
		/// points back to l. Because i^1 is used, i must be 0 or 1.
		/// </summary>
		internal bWt insertAt(int i, bWt l)
		{
			bWt save;
			save = getLink(i);

			l.setLink(i, save);
			l.setLink(i ^ 1, this);

			save.replaceLink(this, l);
			setLink(i, l);

			return l;
		}

		internal bWt insertAt(int i, bWr e)
		{
			return insertAt(i, new bWt(e, null, null));
		}
	}

	/// <summary>
	/// A node of the embedding with its wrap of faces, its visited edges, its referenced faces and its payload.
	/// </summary>
	internal sealed class bWN : bWy
	{
	  /// <summary>
	  /// The graph node this embedding node stands for, returned by getNode.
	  /// </summary>
	  private PN node;
	  private bWM wrapEntry;
	  private Ok brother;
	  private bWr wrapStart;
	  private Ok visitedEdges;
	  private Ok referencedFaces;
	  private Ok payloadEdges;

	  /// <summary>
	  /// id, dist and dist_d all start at the number given to the constructor, and
	  /// setAlgorithmNumber resets all three together.
	  /// </summary>
	  private int id = -1;
	  private int dist_d = int.MaxValue;
	  private int dist = int.MaxValue;

	  internal bWN(PN m, int no, bWr w)
	  {
		node = null;
		wrapEntry = new bWM();
		visitedEdges = new Ok();
		referencedFaces = new Ok();
		payloadEdges = null;
		node = m;
		this.id = no;
		this.dist = no;
		this.dist_d = no;
		this.wrapStart = w;
	  }

	  public override string ToString()
	  {
		return ((neighbours != null) ? OP.CWE.j(getAlgorithmNumber(), 553, 563) + ": " + byt.J<object>(neighbours, 30, 110) : Convert.ToString(getAlgorithmNumber()));
	  }

	  internal override string getUniquName()
	  {
		return OP.CWE.j(getAlgorithmNumber(), 258, 280);
	  }

	  internal override bWN model()
	  {
		return this;
	  }

	  internal bWf appendToWrap(bWx face)
	  {
		return wrapEntry.addLast(face);
	  }

	  internal bWf prependToWrap(bWx face)
	  {
		return wrapEntry.addFirst(face);
	  }

	  internal bWM getWrap()
	  {
		return wrapEntry;
	  }

	  internal Ok getVisitedEdgesList()
	  {
		return visitedEdges;
	  }

	  /// <summary>
	  /// Joins the edges of the given face into this node and connects the neighbours at the chosen ends.
	  /// </summary>
	  internal bWr merge(bWx face, int faceEnd, int nodeEnd)
	  {
		bWr faceEdge = face.getE(faceEnd);
		if (faceEdge == null)
			byD.CGu.O<string, System.IO.TextWriter>(aN.K(348, 302), "Error!", 470, 402);
		bWy faceNeighbour = faceEdge.opposite(face);
		// faceEnd^1 is the fallback end used when the neighbour cannot tell its ends apart.
		int faceNeighbourEnd = faceNeighbour.getEndIndex(faceEdge, faceEnd ^ 1);
		bWr nodeEdge = getE(nodeEnd);
		bWy nodeNeighbour = nodeEdge.opposite(this);
		// The born edge is taken off nodeNeighbour before its end index is computed, so the index
		// reflects the list without it. It is put back afterwards at the end the index names, and
		// only when that index is 0 or 1.
		bWr bornEdge = nodeNeighbour.popBornEnd();
		int nodeNeighbourEnd = nodeNeighbour.getEndIndex(nodeEdge, nodeEnd ^ 1);
		// Connects the two outer neighbours with an edge whose count is the sum of the two edges
		// it replaces.
		bWr joined_helper = byO.Q(faceNeighbour, nodeNeighbour, faceNeighbourEnd, nodeNeighbourEnd, faceEdge.numberOfEdges() + nodeEdge.numberOfEdges());
		if (bornEdge != null)
		{
			if (nodeNeighbourEnd == 0)
				nodeNeighbour.addFirst(bornEdge);
			else if (nodeNeighbourEnd == 1)
				nodeNeighbour.addLast(bornEdge);
		}
		face.w();
		if (faceEnd == nodeEnd)
			face.Y();
		// The face's edge list is spliced into this node at nodeEnd, which leaves the face's own
		// list empty.
		if (nodeEnd == 0)
			neighbours.pushFront(face.getNeighbours());
		else
			neighbours.pushBack(face.getNeighbours());
		return joined_helper;
	  }

	  internal void addBrother(bWx brotherNode)
	  {
		if (brother == null)
			brother = new Ok();
		brother.Add(brotherNode);
	  }

	  internal void split()
	  {
		// Brothers are created on first addBrother, so a node without any skips this step. Each
		// brother's edges are appended in list order and then w is called on it.
		if (brother != null)
		{
			bN it = brother.U();
			while (it.W)
			{
				bWx otherNode = (bWx) it.D();
				neighbours.pushBack(otherNode.getNeighbours());
				otherNode.w();
			}
		}
	  }

	  internal Ok getBrotherList()
	  {
		return brother;
	  }

	  internal override int getAlgorithmNumber()
	  {
		return id;
	  }

	  internal void setAlgorithmNumber(int no, bWr wrapStart)
	  {
		this.id = no;
		this.dist_d = no;
		this.dist = no;
		this.wrapStart = wrapStart;
	  }

	  internal PN getNode()
	  {
		return node;
	  }

	  internal bWr getWrapstart()
	  {
		return wrapStart;
	  }

	  internal int parentNum()
	  {
		// A node without a wrap start reports -1. Otherwise the result is the id of the node at
		// the other end of that edge.
		if (wrapStart == null)
			return -1;
		return wrapStart.opposite(this).getAlgorithmNumber();
	  }

	  internal void makeAccessible(int num)
	  {
		dist_d = OP.CWn.Y(dist_d, num, 676, 656);
		// dist never rises above dist_d after this call, whatever Y returns.
		dist = Math.Min(dist_d, dist);
	  }

	  internal void backArc(int num)
	  {
		dist = OP.CWn.Y(dist, num, 929, 917);
	  }

	  internal int getMinDist()
	  {
		return dist;
	  }

	  internal void addVisitedEdge(bWr edg)
	  {
		visitedEdges.M(edg);
	  }

	  internal Ok getReferencedFaces()
	  {
		return referencedFaces;
	  }

	  internal bWr getVisitedEdge()
	  {
		return (bWr)visitedEdges.h();
	  }

	  internal void pushReferencedFace(bWr edg)
	  {
		referencedFaces.M(edg);
	  }

	  internal int pushFaceDist()
	  {
		// Returns -1 for an empty list. popFaceDist returns int.MaxValue instead, so a missing
		// face compares high there.
		if (referencedFaces.Empty)
			return -1;
		return ((bWr) referencedFaces.h()).getTarget().getAlgorithmNumber();
	  }

	  internal int popFaceDist()
	  {
		if (referencedFaces.Empty)
			return int.MaxValue;
		return ((bWr) referencedFaces.f()).getTarget().getAlgorithmNumber();
	  }

	  internal bWr popFace()
	  {
		if (referencedFaces.Empty)
			return null;
		bWr help = (bWr)referencedFaces.P();
		return help;
	  }

	  internal bWr getFace()
	  {
		if (referencedFaces.Empty)
			return null;

		return (bWr)referencedFaces.h();
	  }

	  internal bool hasFaceDistance(int num)
	  {
		// When dist_d is below num the answer is true without looking at faces. Example: dist_d 3
		// and num 5 give true. Otherwise the head face decides, and an empty wrap (head null)
		// gives false.
		if (dist_d >= num)
		{
			if (wrapEntry.head() == null)
				return false;
			return wrapEntry.head().jm(num);
		}
		return true;
	  }

	  internal bool hasFace(bWx num)
	  {
		return wrapEntry.head() == num;
	  }

	  internal bool existsDownEdge(int num)
	  {
		// An empty wrap has a null tail, which means no down edge.
		return wrapEntry.tail() != null && wrapEntry.tail().H(num);
	  }

	  internal bool downEdgeOrSameNumber(int num)
	  {
		return existsDownEdge(num) || pushFaceDist() == num;
	  }

	  internal bool belongsToTreeOrVirtual(int num)
	  {
		// True only when this node has no down edge for num, no referenced face at num, and no
		// face distance for num.
		return !downEdgeOrSameNumber(num) && !hasFaceDistance(num);
	  }

	  internal void addPayload(PP edg)
	  {
		// The payload list is created on first use, so getPayload returns null until then unless
		// setPayload was called.
		if (payloadEdges == null)
			payloadEdges = new Ok();
		payloadEdges.Add(edg);
	  }

	  internal Ok getPayload()
	  {
		return payloadEdges;
	  }

	  internal void setPayload(Ok pay)
	  {
		payloadEdges = pay;
	  }
	}

	/// <summary>
	/// A doubly linked ring list of faces with a sentinel element.
	/// </summary>
	internal sealed class bWM
	{
		/// <summary>
		/// The sentinel holds a null element and links to itself when empty, so head and tail
		/// return null on an empty ring rather than throwing.
		/// </summary>
		internal bWf sentinel;

		internal bWM()
		{
			sentinel = new bWf(null, null, null);
			sentinel.setNext(sentinel);
			sentinel.setPrev(sentinel);
		}

		internal bool list_empty()
		{
			return sentinel.getNext() == sentinel;
		}

		public bN elements()
		{
			return new WrapCursor(this);
		}

		internal bWf addLast(bWx f)
		{
			// Inserting after the current last link places f between that link and the sentinel.
			return sentinel.prev.insertElementAfter(f);
		}

		internal void addLast(bWf ref_renamed)
		{
			sentinel.prev.insertAfter(ref_renamed);
		}

		internal bWf addFirst(bWx f)
		{
			return sentinel.insertElementAfter(f);
		}

		internal void addFirst(bWf ref_renamed)
		{
			sentinel.insertAfter(ref_renamed);
		}

		internal void appendList(bWM snd)
		{
			// Splices snd's links after the last link; bWf.insertListAfter does nothing when snd
			// is empty.
			lastLink().insertListAfter(snd);
		}

		internal void prependList(bWM snd)
		{
			sentinel.insertListAfter(snd);
		}

		internal void appendReversed(bWM snd)
		{
			snd.reverse();
			appendList(snd);
		}

		internal void prependReversed(bWM snd)
		{
			snd.reverse();
			prependList(snd);
		}

		internal bWf firstLink()
		{
			return sentinel.next;
		}

		internal bWf lastLink()
		{
			return sentinel.prev;
		}

		internal bWx removeFirst()
		{
			bWf help = sentinel.next;
			if (help != sentinel)
			{
				bWx o = help.getElement();
				help.unlink();
				return o;
			}
			// Both remove methods throw on an empty ring, whereas head and tail return null in
			// that case.
			throw new System.Exception("List is empty! Cannot remove any elements!");
		}

		internal bWx removeLast()
		{
			bWf help = sentinel.prev;
			if (help != sentinel)
			{
				bWx o = help.getElement();
				help.unlink();
				return o;
			}
			throw new System.Exception("List is empty! Cannot remove any elements!");
		}

		internal bWx head()
		{
			return sentinel.next.getElement();
		}

		internal bWx tail()
		{
			return sentinel.prev.getElement();
		}

		internal void reverse()
		{
			bWf currentLink = null;
			bWf currentElem = sentinel;
			// Swaps next and prev on every link, starting at the sentinel. After a swap, getPrev
			// holds the old next, so the walk follows the original forward order and stops back at
			// the sentinel. An empty ring only swaps the sentinel's self-links.
			do
			{
				currentLink = currentElem.getNext();
				currentElem.setNext(currentElem.getPrev());
				currentElem.setPrev(currentLink);
				currentElem = currentElem.getPrev();
			}
			while (currentElem != sentinel);
		}

		public override string ToString()
		{
			string list = "[";
			bN I = elements();
			while (I.W)
			{
			  list += "(" + byt.J<object>(I.D(), 171, 219) + ")";
			  if (I.W)
				list += ", ";
			}
			return list + "]";
		}

		private sealed class WrapCursor : bN
		{
			internal bWf current;
			private readonly bWM outer;

			public WrapCursor(bWM outer)
			{
				this.outer = outer;
				current = this.outer.sentinel;
			}

			public bool HasNext
			{
				get
				{
					return current.next != outer.sentinel;
				}
			}

			/// <summary>
			/// Moves to the next link and then returns its element.
			/// </summary>
			public object D()
			{
				current = current.next;
				return current.getElement();
			}

			public void f()
			{
				bWf help;
				// Saves the previous link before unlinking, so the next D continues with the
				// element after the removed one.
				help = current.prev;
				current.unlink();
				current = help;
			}
		}
	}

	internal sealed class bWf
	{
		internal bWx element;
		internal bWf next, prev;

		internal bWf(bWx el, bWf en, bWf ex)
		{
			element = el;
			next = en;
			prev = ex;
		}

		internal bWx getElement()
		{
			return element;
		}

		internal void setNext(bWf ref_renamed)
		{
			next = ref_renamed;
		}

		internal void setPrev(bWf ref_renamed)
		{
			prev = ref_renamed;
		}

		internal bWf getNext()
		{
			return next;
		}

		internal bWf getPrev()
		{
			return prev;
		}

		internal void unlink()
		{
			// Only the neighbours are changed; this link keeps its old pointers afterwards.
			next.setPrev(prev);
			prev.setNext(next);
		}

		internal void insertAfter(bWf ref_renamed)
		{
			ref_renamed.setNext(next);
			ref_renamed.setPrev(this);
			next.setPrev(ref_renamed);
			setNext(ref_renamed);
		}

		internal void insertListAfter(bWM snd)
		{
			if (!snd.list_empty())
			{
				// The two splice ends are read from snd's sentinel.
				next.setPrev(snd.lastLink());
				snd.lastLink().setNext(next);
				setNext(snd.firstLink());
				snd.firstLink().setPrev(this);
			}
		}

		internal bWf insertElementAfter(bWx f)
		{
			bWf help;
			// Constructor order is element, next, prev, so the new link sits between this and its
			// old next.
			help = new bWf(f, next, this);
			next.setPrev(help);
			setNext(help);
			return help;
		}
	}
}
