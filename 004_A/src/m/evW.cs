/*
 * Tracks edge directions and each node's first-in and first-out edges on a planar graph taken from
 * lectureGrid, and holds settings for rerouting, randomization, pre-triangulation rounds and edge
 * priorities. D recomputes each node's first-in and first-out edges from the directions in its
 * order argument, moves them past edges flagged in a WO map, and then clears the flagged edges'
 * directions. ResetDirections clears the directions on a set of edges and their related edges,
 * then reselects each node's first edges. The methods that read lectureGrid or edgeOrder need e4
 * and hb to be called first, because neither field is checked for null.
 */
using System;

namespace m
{
	internal sealed class evW : evv
	{
		/// <summary>
		/// Source of the graph (via k()), the faces and the outer face; set through e4 and used by
		/// almost every method below.
		/// </summary>
		private eKe lectureGrid;
		/// <summary>
		/// Holds a direction per edge (0 means none, as Y reports) and a first-in and first-out
		/// edge per node, as the labels in A show; set through hb.
		/// </summary>
		private eve edgeOrder;
		private WO prioExtremeVerticalEdges;
		private WO prioExtremeEdges;

		private WO prioOuterEdges;
		private WO prioSemiOuterEdges;
		private WR compStructure;
		private WO prioLeftEdges;
		private bool randomize;
		private bool reroutingEnabled;
		private We st;
		private int prioExtremeOutEdgeValue;
		private int prioOuterValue;
		private int prioSemiOuterValue;
		private int compStructuresValue;
		private int prioLeftValue;
		private bool checkConsistency;

		private int maxReroutingIterations = -1;
		private int maxPreTriationgulateCounter = 50;

		public evW() : base()
		{
			edgeOrder = null;
			prioExtremeVerticalEdges = null;

			prioExtremeEdges = null;
			prioOuterEdges = null;
			prioSemiOuterEdges = null;
			compStructure = null;
			prioLeftEdges = null;
		  	st = new We();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void e4(eKe h)
		{
			this.lectureGrid = h;
		}

		/// <summary>
		/// Flags whether edge rerouting is enabled.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void a(bool h)
		{
			this.reroutingEnabled = h;
		}

		/// <summary>
		/// Maximum number of reroute iterations. <c>>0</c> indicates the maximum number of reroution
		/// iterations. <c>0</c> indicates that no automatic rerouting should take place and
		/// <c>-1</c> indicates that no bound on the number of iterations of automatic rerouting is
		/// desired.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int m()
		{
			return maxReroutingIterations;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void b(int h)
		{
			this.maxReroutingIterations = h;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool i()
		{
			return randomize;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void b(bool h)
		{
			this.randomize = h;
		}

		/// <summary>
		/// Parameter for setting the number of rounds for pre triangulating the graph.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int k()
		{
			return maxPreTriationgulateCounter;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(int h)
		{
			this.maxPreTriationgulateCounter = h;
		}

		///<summary>Paramater for details on edge ordering.</summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void hb(eve h)
		{
			this.edgeOrder = h;
		}

		/// <summary>
		/// Parameter for setting priorities for edges.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void b(WO h)
		{
			this.prioExtremeEdges = h;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(WR h)
		{
			this.compStructure = h;
		}

		///<summary>Paramater for setting priorities for edges.</summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void e(WO h)
		{
			this.prioExtremeVerticalEdges = h;
		}

		///<summary>Paramater for setting priorities for edges.</summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void c(WO h)
		{
			this.prioSemiOuterEdges = h;
		}

		///<summary>Paramater for setting priorities for edges.</summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void d(WO h)
		{
			this.prioOuterEdges = h;
		}

		///<summary>Paramater for setting priorities for edges.</summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void a(WO h)
		{
			this.prioLeftEdges = h;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int e()
		{
			return prioExtremeOutEdgeValue;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int f()
		{
			return prioOuterValue;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int l()
		{
			return prioSemiOuterValue;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int d()
		{
			return compStructuresValue;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int g()
		{
			return prioLeftValue;
		}

		/// <summary>
		/// For each node, picks one edge of each direction in h as its first in or first out. It
		/// then moves edgeOrder's first edges past edges flagged in j and finally sets the flagged
		/// edges' direction to 0.
		/// </summary>
		public void D(eve h, WO j, WC n, WC q)
		{
			zaldaNia.jalsaTro.Algorithms.Graph graph = this.lectureGrid.k();
			int first;
			int target;
			WB nodeIt = graph.VD();
			while (nodeIt.Q)
			{
				WC currNode = nodeIt.f;
				// The end nodes n and q are compared through vH.l, and the first/last selection
				// runs only for nodes that pass both checks.
				if (!vH.l<object, object>(n, currNode, 903, 'Ͻ') && !vH.l<object, object>(q, currNode, 651, '˱'))
				{
					Wm it = currNode.Yg();
					// Skips undirected edges, so first is the direction of the first directed edge
					// in Yg order.
					while (it.Q && h.a(it.M) == 0)
					{
						it.Pn();
					}
					first = h.a(it.M);
					// The target is the opposite code: if first is 1, target is 2; if first is 2,
					// target is 1.
					if (first != 2)
					{
						target = 2;
					}
					else
					{
						target = 1;
					}
					while (it.Q && h.a(it.M) != target)
					{
						it.Pn();
					}
					// Direction 2 is stored through FL as the node's first in, and any other
					// direction through l as its first out.
					if (h.a(it.M) != 2)
					{
						h.l(nodeIt.f, it.M);
					}
					else
					{
						h.FL(nodeIt.f, it.M);
					}
					// The second search resumes where the first stopped, looking for the next edge
					// with the original direction, so both kinds end up recorded.
					while (it.Q && h.a(it.M) != first)
					{
						it.Pn();
					}
					if (h.a(it.M) != 2)
					{
						h.l(nodeIt.f, it.M);
					}
					else
					{
						h.FL(nodeIt.f, it.M);
					}
				}

				// Walks the run of direction-1 edges cyclically from the current first out and
				// keeps the first one not flagged in j.
				Wv firstOut = edgeOrder.p(currNode);
				if (firstOut != null)
				{
					// The value is cleared first, so it stays null when the run ends or wraps
					// without finding an unflagged edge.
					edgeOrder.l(currNode, null);
					Wm outIt = currNode.A(firstOut);
					do
					{
						Wv outEdge = outIt.M;
						if (edgeOrder.a(outEdge) != 1)
						{
							break;
						}
						if (!j.O((object)outEdge))
						{
							edgeOrder.l(currNode, outEdge);
							break;
						}
						outIt.Pn();
					}
					while ((object)outIt.M != (object)firstOut);
				}

				// Same rotation for first in, using direction 2 and FL.
				Wv firstIn = edgeOrder.a(currNode);
				if (firstIn != null)
				{
					edgeOrder.FL(currNode, (Wv)null);
					Wm inIt = currNode.A(firstIn);
					do
					{
						Wv inEdge = inIt.M;
						if (edgeOrder.a(inEdge) != 2)
						{
							break;
						}
						if (!j.O((object)inEdge))
						{
							edgeOrder.FL(currNode, inEdge);
							break;
						}
						inIt.Pn();
					}
					while ((object)inIt.M != (object)firstIn);
				}
				nodeIt.L();
			}

			// This runs after the node pass, because the rotations above still need the flagged
			// edges' old directions to walk their runs.
			Wm edgeIt = graph.VA();
			while (edgeIt.Q)
			{
				Wv currEdge = edgeIt.M;
				if (j.O((object)currEdge))
				{
					edgeOrder.FL(currEdge, 0);
				}
				edgeIt.L();
			}
		}

		/// <summary>
		/// When h.k is false, passes h to lectureGrid, clears j for every edge of the resulting
		/// graph, and then calls lectureGrid.Y().
		/// </summary>
		private void InitializeEdgeFlags(Ws h, WO j)
		{
			if (!h.k)
			{
				this.lectureGrid.a(h);
				Wm edgeIt = this.lectureGrid.k().VA();
				while(edgeIt.Q) { j.O((object)edgeIt.M, false); edgeIt.L(); }
				this.lectureGrid.Y(); 
			}
		}

		/// <summary>
		/// Sets direction 0 on every edge in h, on each edge that lectureGrid.tP gives for it, and
		/// on that edge's MM counterpart. Afterwards it reselects each node's first edges so they
		/// point only at edges that still have a direction.
		/// </summary>
		private void ResetDirections(Wm h)
		{
			while (h.Q)
			{
				Wv currEdge = h.M;
				edgeOrder.FL(currEdge, 0);
				Wm it = lectureGrid.tP(currEdge);
				while (it.Q)
				{
					edgeOrder.FL(it.M, 0);
					edgeOrder.FL(lectureGrid.MM(it.M), 0);
					it.L();
				}
				h.L();
			}

			// The walk starts at the current first in, so that edge is kept if it still has
			// direction 2. Otherwise the next direction-2 edge in A order is taken, and null is
			// stored if none is found before wrapping.
			WB nodeIt = lectureGrid.k().VD();
			while (nodeIt.Q)
			{
				WC currNode = nodeIt.f;
				Wv firstIn = edgeOrder.a(currNode);
				Wv newFirstIn = null;
				if (firstIn != null)
				{
					Wm inIt = currNode.A(firstIn);
					do
					{
						Wv inEdge = inIt.M;
						if (edgeOrder.a(inEdge) == 2)
						{
							newFirstIn = inEdge;
						}
						inIt.Pn();
					}
					while ((object)inIt.M != (object)firstIn && newFirstIn == null);
				}
				edgeOrder.FL(currNode, newFirstIn);

				// Same reselection for first out, with direction 1 and l.
				Wv firstOut = edgeOrder.p(currNode);
				Wv newFirstOut = null;
				if (firstOut != null)
				{
					Wm outIt = currNode.A(firstOut);
					do
					{
						Wv outEdge = outIt.M;
						if (edgeOrder.a(outEdge) == 1)
						{
							newFirstOut = outEdge;
						}
						outIt.Pn();
					}
					while ((object)outIt.M != (object)firstOut && newFirstOut == null);
				}
				edgeOrder.l(currNode, newFirstOut);
				nodeIt.L();
			}
		}

		public void dS()
		{
			lectureGrid.w();
			lectureGrid.Re();
		}

		/// <summary>
		/// Checks run only when checkConsistency is true. The order is planarity, then the outer
		/// face, then the optional direction check (h), then the edgeOrder.w check (j), and the
		/// first failure throws.
		/// </summary>
		protected void o(bool h, bool j)
		{
			if(checkConsistency)
			{
				if (!lectureGrid.p())
				{
					throw new System.Exception("Not Planar!");
				}
				if (!lectureGrid.j())
				{
					throw new System.Exception("Outer Face not set !");
				}
				if (h) { Y(); }
				if (j && !edgeOrder.w())
				{
					throw new System.Exception("Not an st graph !");
				}
			}
		}

		/// <summary>Debug method</summary>
		protected void Y() {
			// Throws on the first edge found with direction 0; if every edge has a direction, it
			// returns normally.
			Wm it = lectureGrid.k().VA();
			while (it.Q) {
				Wv tmp = it.M;
				if (edgeOrder.a(tmp) == 0) {
					throw new System.Exception(eLf.RcF.D<object, object, object>("Edge has no direction (", tmp, ") !", 905, 929));
				}
				it.L();
			}
		}

		/// <summary>
		/// Outputs a description of this algorithm and current settings.
		/// </summary>
		private void PrintSettings()
		{
			WJ.Q(this, 0, "***************************************");
			WJ.Q(this, 0, "********   PLANAR EMBEDDING    ********");
			WJ.Q(this, 0, "***************************************");
			WJ.Q(this, 3, "\nSETTINGS:");
			WJ.Q(this, 3, yJ.RRz.V<object,object>("  edge rerouting enabled    : ", (object)this.reroutingEnabled, 876, 867));
			// A value of -1 prints the unbounded message in place of a count; 0 and positive
			// values are printed as numbers.
			if(maxReroutingIterations != -1)
				WJ.Q(this, 3, yJ.RRz.V<object,object>("  reroute iterations        : ", (object)this.maxReroutingIterations, 613, 618));
			else
				WJ.Q(this, 3, "  no reroute iterations bound");

			WJ.Q(this, 3, "  allow randomization       : " + this.randomize + "\n");
		}

		/// <summary>
		/// Method for debug purpose.
		/// </summary>
		private void ShowEdgeDirections()
		{
			WJ.C(0, "*** SHOWING EDGE DIRECTIONS ***");
			Wm it = lectureGrid.k().VA();
			while(it.Q)
			{
				WJ.C(0, Jy.E(new object[] { " Edge: ", it.M, " direction: ", edgeOrder.a(it.M) }, 'ʙ', '˳'));
				it.L();
			}
		}

		/// <summary>
		/// Method for debug purpose.
		/// </summary>
		protected void A()
		{
			// Dumps every face, the outer face, each node's edges in Yg order with its first in
			// and first out, and then every edge direction.
			WJ.C(0, "\n******************* DEBUG INFORMATION *******************");

			WJ.C(0, "SHOWING FACES");
			exW faceIt = ((eLy)this.lectureGrid).U();

			while(faceIt.Q)
			{
				WJ.C(0, yJ.RRz.V<object,object>("  Face: ", faceIt.hd(), 770, 781));
				faceIt.L();
			}

			WJ.C(0, yJ.RRz.V<object, object>("  outer face: ", this.lectureGrid.s(), 370, 381));
			WB nodeIt = this.lectureGrid.k().VD();
			WJ.C(0, "\nSHOWING CIRCULAR EDGE ORDER / FIRST IN AND FIRST OUT");
			while (nodeIt.Q)
			{
				WC currNode = nodeIt.f;
				WJ.C(0, yJ.RRz.V<object,object>("  currentNode: ", currNode, 365, 354));
				Wm tmp = currNode.Yg();
				while(tmp.Q)
				{
					WJ.C(0, yJ.RRz.V<object,object>("    outedge: ", tmp.M, 806, 809));
					tmp.L();
				}
				WJ.C(0, yJ.RRz.V<object, object>("  first in : ", edgeOrder.a(currNode), 899, 908));
				WJ.C(0, yJ.RRz.V<object, object>("  first out: ", edgeOrder.p(currNode), 995, 1004));
				nodeIt.L();
			}
			WJ.C(0, "EDGE DIRECTIONS");
			ShowEdgeDirections();
			WJ.C(0, "**********************************************************");
		}

		internal sealed class RhR : Re
		{
			private WO y;

			public RhR(WO h) : base()
			{
				this.y = h;

			}
			/// <summary>
			/// Cost lookup: returns 1 for objects flagged in y and 10 for all others. For example,
			/// a path of three flagged edges totals 3, while a single unflagged edge already scores
			/// 10.
			/// </summary>
			public override int L(object h)
			{
				if (y.O(h))
				{
					return 1;
				}
				else
				{
					return 10;
				}

			}
		}
	}

}
