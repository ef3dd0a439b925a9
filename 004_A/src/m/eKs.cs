/*
 * Holds the shared steps for putting a graph's nodes in a line and ordering each node's incident
 * edges from two edge sets. createPlanarization gets a node order from an eKa, optionally retrying
 * up to maximumSkipValue times to keep the order for which the eKJ reports the fewest hidden
 * edges. It writes 1-based positions into graphIndices and records fromHair, toHair and hairNode.
 * assignNeighborEdges marks each node's edge to its predecessor and successor in that order.
 * orderIncidentEdges combines those edges, the positions and the two sets to sort every node's
 * edges, while the print methods and a debug layout report intermediate state.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace m
{
	using IComparer = System.Collections.IComparer;

	// Abstract base class for the planarization algorithms
	internal class eKs : eKC
	{
		protected RlG nextIndexComparer;
		protected Rlc graphIndexComparer;
		protected RlF generalizedComparer;
		/// <summary>
		/// Receives every graph edge through Mg in registerEdges. orderIncidentEdges later asks it,
		/// through MM, for the edge to use in place of one whose c end isn't the current node.
		/// </summary>
		protected eKe hairNodesRemover;

		protected Graph graph;
		/// <summary>
		/// Gates g(), d3() and d4(), which throw until this is true.
		/// </summary>
		protected bool preprocessed = false;
		protected eKa graphDp;
		protected WO unitWeights;
		/// <summary>
		/// Set in orderIncidentEdges to list.V the first time hairNode's list gains an edge after
		/// its predecessor edge. It is never reset there, so a later call keeps the earlier value.
		/// </summary>
		protected Wv outEdge;
		/// <summary>
		/// The first node of the final order whose o is nonzero; if no node qualifies, it keeps its
		/// earlier value, which is null after construction.
		/// </summary>
		protected WC hairNode;
		/// <summary>
		/// Assigned only in the postprocessing path of createPlanarization, from mis.c() of the
		/// latest round.
		/// </summary>
		protected Ws hiddenEdges;
		protected WC fromHair;
		protected WC toHair;

		public eKs()
		{
			outEdge = null;
			hairNode = null;
			fromHair = null;
			toHair = null;
			preprocessed = false;
			graphIndexComparer = new eKs.Rlc();
			generalizedComparer = new eKs.RlF();
			nextIndexComparer = new eKs.RlG();
			graphDp = new eKa();
			unitWeights = new eKs.UnitWeight();
		}

		private bool performPostprocessing;
		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool c()
		{
			return performPostprocessing;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void  c(bool value)
		{
			performPostprocessing = value;
		}
		/// <summary>
		/// Caps the retry rounds of createPlanarization when postprocessing is on.
		/// </summary>
		private int maximumSkipValue = 50;
		[System.Runtime.CompilerServices.SpecialName]
		public virtual int d()
		{
			return maximumSkipValue;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void  a(int value)
		{
			maximumSkipValue = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual Ws g()
		{
			if (preprocessed)
			{
				return hiddenEdges;
			}
            throw new Exception("Invalid Execution Order: call 'createPlanarization' first!");
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual WC d3()
        {
            if (preprocessed)
            {
                return fromHair;
            }
            throw new Exception("Invalid Execution Order: call 'assignUpward' first!");
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual WC d4()
        {
            if (preprocessed)
            {
                return toHair;
            }
            throw new Exception("Invalid Execution Order: call 'assignUpward' first!");
        }

		/// <summary>
		/// graphIndices needs a slot for every node.s, and mis receives them together with each
		/// order it is given.
		/// </summary>
		protected virtual Wp createPlanarization(int[] graphIndices, eKJ mis)
		{
			Wp mergedMIS = new Wp();
			Wp bestOrder = null;
			if (performPostprocessing)
			{
				// repeat the ordering and keep the one with the fewest hidden edges
				int fewestHidden = int.MaxValue;
				int round = 0;
				// Rounds stop early once an order hides no edge. For example, if round one hides 3
				// edges and round two hides 0, round two's order is kept and the loop ends.
				while (round < maximumSkipValue && fewestHidden > 0)
				{
					graphDp.tJ(mergedMIS);
					int index = 1;
					WB it = mergedMIS.r();
					while (it.Q)
					{
						// mis.s takes this round's positions, so they are written before the call.
						graphIndices[it.f.s] = index++;
						it.L();
					}
					mis.s(mergedMIS, graphIndices);
					hiddenEdges = mis.c();
					if (hiddenEdges.u < fewestHidden)
					{
						fewestHidden = hiddenEdges.u;
						// A fresh copy is kept because the next tJ call refills mergedMIS.
						bestOrder = new Wp();
						WB copyIt = mergedMIS.r();
						while (copyIt.Q)
						{
							bestOrder.Y(copyIt.f);
							copyIt.L();
						}
					}
					// Every hidden edge of the round is passed to graph.Py before the next round,
					// so later rounds start from the graph as Py leaves it.
					Wm edgeIt = hiddenEdges.m();
					while (edgeIt.Q)
					{
						graph.Py(edgeIt.M);
						edgeIt.L();
					}
					round++;
				}
				mergedMIS = bestOrder;
			}
			else
			{
				// Without postprocessing, hiddenEdges is not assigned here.
				graphDp.tJ(mergedMIS);
				bestOrder = mergedMIS;
			}
			// Positions are rewritten from the kept order, because the last round may have left
			// positions of a worse order.
			int position = 1;
			WB orderIt = bestOrder.r();
			while (orderIt.Q)
			{
				graphIndices[orderIt.f.s] = position++;
				orderIt.L();
			}
			WB cursor = mergedMIS.r();
			// fromHair is the node under the cursor after n(), and toHair is the node under it
			// after x().
			cursor.n();
			fromHair = cursor.f;
			cursor.x();
			toHair = cursor.f;
			cursor = mergedMIS.r();
			while (cursor.Q)
			{
				WC node = cursor.f;
				if (node.o != 0)
				{
					hairNode = node;
					break;
				}
				cursor.L();
			}
			return mergedMIS;
		}

		/// <summary>
		/// Every node in order first gets a null entry in both maps, so a node without a matching
		/// edge reads back null.
		/// </summary>
		protected virtual void  assignNeighborEdges(WR predecessorEdges, WR successorEdges, Wp order)
		{
			WB it = order.r();
			while (it.Q)
			{
				WC node = it.f;
				predecessorEdges.U(node, (object) null);
				successorEdges.U(node, (object) null);
				it.L();
			}
			WB nodeIt = order.r();
			while (nodeIt.Q)
			{
				WC current = nodeIt.f;
				eO cell = order.cf(current);
				Wm edgeIt = current.YV();
				while (edgeIt.Q)
				{
					Wv edge = edgeIt.M;
					// The order.S and order.V tests come first, so && skips the cw or m lookup for
					// a node at that end. An edge whose other end is the previous node becomes the
					// predecessor edge, or else one to the next node becomes the successor edge.
					// With parallel edges, the last one seen wins.
					if (current != (WC) order.S && edge.q(current) == (WC) order.cw(cell).E)
					{
						predecessorEdges.U(current, edge);
					}
					else if (current != (WC) ((eB) order).V && edge.q(current) == (WC) order.m(cell).E)
					{
						successorEdges.U(current, edge);
					}
					edgeIt.L();
				}
				nodeIt.L();
			}
		}

		protected virtual void  createSourcesAndTargetsList(Ws source, WR nodeSource)
		{
			Wm it = source.m();
			while (it.Q)
			{
				Wv current = it.M;
				WC s = current.c;
				WC t = current.M;
				// Each edge is listed under both its c node and its M node, and a list is created
				// on first use; a loop whose c equals M is listed twice under that node.
				Ws edgeList = (Ws) nodeSource.U(s);
				if (edgeList != null)
				{
					edgeList.Add(current);
				}
				else
				{
					Ws edgeSet = new Ws();
					edgeSet.Add(current);
					nodeSource.U(s, edgeSet);
				}
				if (nodeSource.U(t) != null)
				{
					((Ws) nodeSource.U(t)).Add(current);
				}
				else
				{
					Ws i = new Ws();
					i.Add(current);
					nodeSource.U(t, i);
				}
				it.L();
			}
		}

		protected virtual void  orderIncidentEdges(Ws firstSet, Ws secondSet, WR predecessorEdges, WR successorEdges, int[] graphIndices)
		{
			WR firstEdges = graph.VP();
			WR secondEdges = graph.VP();
			createSourcesAndTargetsList(firstSet, firstEdges);
			createSourcesAndTargetsList(secondSet, secondEdges);
			// registerEdges must run before MM is asked for any edge below.
			registerEdges();
			graphIndexComparer.a(graphIndices);
			generalizedComparer.a(graphIndices);
			WB it = graph.VD();
			while (it.Q)
			{
				WC node = it.f;
				Ws list = new Ws();
				Ws firstList = (Ws) firstEdges.U(node);
				if (firstList != null)
				{
					graphIndexComparer.a(node);
					firstList.cG(graphIndexComparer);
				}
				Ws secondList = (Ws) secondEdges.U(node);
				if (secondList != null)
				{
					generalizedComparer.a(node);
					secondList.cG(generalizedComparer);
				}
				// Each node's list is built as the predecessor edge, then first-set edges sorted
				// by Rlc, then the successor edge, then second-set edges sorted by RlF. Any edge
				// whose c end isn't this node is swapped for hairNodesRemover.MM(edge).
				Wv edge = (Wv) predecessorEdges.U(node);
				if (edge != null)
				{
					if (edge.c == node)
					{
						list.Add(edge);
					}
					else
					{
						list.Add(hairNodesRemover.MM(edge));
					}
				}
				if (firstList != null)
				{
					Wm edgeIt = firstList.m();
					while (edgeIt.Q)
					{
						edge = edgeIt.M;
						if (edge.c == node)
						{
							list.Add(edge);
						}
						else
						{
							list.Add(hairNodesRemover.MM(edge));
						}
						if (node == hairNode && outEdge == null)
						{
							outEdge = (Wv) list.V;
						}
						edgeIt.L();
					}
				}
				edge = (Wv) successorEdges.U(node);
				if (edge != null)
				{
					if (edge.c == node)
					{
						list.Add(edge);
					}
					else
					{
						list.Add(hairNodesRemover.MM(edge));
					}
					if (node == hairNode && outEdge == null)
					{
						outEdge = (Wv) list.V;
					}
				}
				if (secondList != null)
				{
					Wm edgeIt = secondList.m();
					while (edgeIt.Q)
					{
						edge = edgeIt.M;
						if (edge.c == node)
						{
							list.Add(edge);
						}
						else
						{
							list.Add(hairNodesRemover.MM(edge));
						}
						if (node == hairNode && outEdge == null)
						{
							outEdge = (Wv) list.V;
						}
						edgeIt.L();
					}
				}
				nextIndexComparer.a(list);
				// Vb reorders the node's edges with nextIndexComparer, which ranks them by their
				// IndexOf in list.
				node.Vb(nextIndexComparer);
				it.L();
			}
			// Both node maps are handed to graph.ra once every node is done.
			graph.ra(firstEdges);
			graph.ra(secondEdges);
		}

		protected virtual void  registerEdges()
		{
			// The edges are copied into a new Ws before they are walked.
			Ws edges = new Ws(graph.VA());
			Wm it = edges.m();
			while (it.Q)
			{
				hairNodesRemover.Mg(it.M);
				it.L();
			}
		}

		public virtual void  Fa()
		{
		}

		protected virtual void  printVertexOrder(int[] graphIndices)
		{
			// Logs one line per node, built by Jy.E from its four-part array.
			WJ.C(0, "VERTEX ORDER");
			WB it = graph.VD();
			while (it.Q)
			{
				WC node = it.f;
				object[] parts = new object[4];
				parts[0] = "Node: ";
				parts[1] = node;
				parts[2] = " index: ";
				parts[3] = graphIndices[node.s];
				WJ.C(0, Jy.E(parts, '\u0130', '\u015A'));
				it.L();
			}
		}

		protected virtual void  printEdgePartition(WU setOne, WU setTwo)
		{
			WJ.C(0, "EDGE PARTITION RESULT");
			WJ.C(0, "SET ONE");
			for (int i = 0; i < setOne.u; i++)
			{
				WJ.C(0, yJ.RRz.V<object, object>(" edge: ", setOne.I(i), 587, 580));
			}
			WJ.C(0, "SET TWO");
			for (int i = 0; i < setTwo.u; i++)
			{
				WJ.C(0, yJ.RRz.V<object, object>(" edge: ", setTwo.I(i), 170, 165));
			}
			WJ.C(0, "HIDDEN EDGES");
			// hiddenEdges must already be set, which only the postprocessing path of
			// createPlanarization does.
			Wm it = hiddenEdges.m();
			while (it.Q)
			{
				WJ.C(0, yJ.RRz.V<object, object>(" edge: ", it.M, 34, 45));
				it.L();
			}
		}

		protected virtual void  createDebugLayout(Ws firstSet, Ws secondSet, int[] graphIndices)
		{
			UN layout = new UN();
			WB nodeIt = graph.VD();
			while (nodeIt.Q)
			{
				WC node = nodeIt.f;
				Ka nodeLayout = new Ka();
				nodeLayout.x(20d, 20d);
				// Nodes are spread by position at 40 per step, so index 3 gives x 120 at y 0, with
				// x(20, 20) also set on the node's layout.
				double x = graphIndices[node.s] * 40;
				nodeLayout.c(x, 0d);
				layout.o(node, nodeLayout);
				nodeIt.L();
			}
			Wm edgeIt = firstSet.m();
			while (edgeIt.Q)
			{
				Up path = new Up();
				int span = graphIndices[edgeIt.M.M.s] - graphIndices[edgeIt.M.c.s];
				path.PO(graphIndices[edgeIt.M.t] * 40 + span * 20 + 10, -span * 20);
				layout.p(edgeIt.M, path);
				edgeIt.L();
			}
			edgeIt = secondSet.m();
			while (edgeIt.Q)
			{
				Up path = new Up();
				// Second-set edges get one point at x = c position*40 + span*20 + 10 and y =
				// span*20. For example, c at 2 and M at 4 give span 2 and the point (130, 40).
				// First-set edges use edge.t for x and the negated y.
				int span = graphIndices[edgeIt.M.M.s] - graphIndices[edgeIt.M.c.s];
				path.PO(graphIndices[edgeIt.M.c.s] * 40 + span * 20 + 10, span * 20);
				layout.p(edgeIt.M, path);
				edgeIt.L();
			}
		}

		protected virtual void  printIncidentEdges(WR firstEdges, WR secondEdges, WO predecessorEdges, WO successorEdges)
		{
			WJ.C(0, "INCIDENT EDGES");
			// For each node, logs its successor and predecessor edges, then its first-set (MIS1)
			// and second-set (MIS2) edges.
			WB nodeIt = graph.VD();
			while (nodeIt.Q)
			{
				WC node = nodeIt.f;
				object[] successorParts = new object[4];
				successorParts[0] = " Node: ";
				successorParts[1] = node;
				successorParts[2] = " ->: ";
				successorParts[3] = (Wv) successorEdges.U(node);
				WJ.C(0, Jy.E(successorParts, '\u03EA', '\u0380'));
				object[] predecessorParts = new object[4];
				predecessorParts[0] = " Node: ";
				predecessorParts[1] = node;
				predecessorParts[2] = " <-: ";
				predecessorParts[3] = (Wv) predecessorEdges.U(node);
				WJ.C(0, Jy.E(predecessorParts, '\u0379', '\u0343'));
				Ws list = (Ws) firstEdges.U(node);
				if (list != null)
				{
					Wm it = list.m();
					while (it.Q)
					{
						object[] parts = new object[4];
						parts[0] = "  MIS1: Node: ";
						parts[1] = node;
						parts[2] = " Edge: ";
						parts[3] = it.M;
						WJ.C(0, Jy.E(parts, '\u03E7', '\u038D'));
						it.L();
					}
				}
				list = (Ws) secondEdges.U(node);
				if (list != null)
				{
					Wm it = list.m();
					while (it.Q)
					{
						object[] parts = new object[4];
						parts[0] = "  MIS2: Node: ";
						parts[1] = node;
						parts[2] = " Edge: ";
						parts[3] = it.M;
						WJ.C(0, Jy.E(parts, '\u013B', '\u0151'));
						it.L();
					}
				}
				nodeIt.L();
			}
		}

		private sealed class UnitWeight : Re
		{
			/// <summary>
			/// Every object gets weight 1.
			/// </summary>
			public override int L(object a)
			{
				return 1;
			}
			public UnitWeight()
			{
			}
		}

		public sealed class Rlc : IComparer
		{
			internal WC currentNode;
			internal int[] graphIndices;

			[System.Runtime.CompilerServices.SpecialName]
			public void a(int[] indices)
			{
				graphIndices = indices;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public void a(WC node)
			{
				currentNode = node;
			}

			public int Compare(object obj1, object obj2)
			{
				Wv edge1;
				Wv edge2;
				edge1 = (Wv)obj1;
				edge2 = (Wv)obj2;
				// Positions are read for the current node and both far ends. When both far ends
				// lie on the same side, the higher position sorts first; otherwise the lower one
				// does. With the node at 5, ends 7 and 9 sort as 9, 7, and ends 3 and 8 sort as 3,
				// 8.
				int index = graphIndices[currentNode.s];
				int index1 = graphIndices[edge1.q(currentNode).s];
				int index2 = graphIndices[edge2.q(currentNode).s];
				bool sameSide = (index1 > index && index2 > index) || (index1 < index && index2 < index);
				if (sameSide)
				{
					if (index1 < index2)
					{
						return 1;
					}
					if (index1 == index2)
					{
						return 0;
					}
					return -1;
				}
				if (index1 < index2)
				{
					return -1;
				}
				if (index1 == index2)
				{
					return 0;
				}
				return 1;
			}
		}

		public sealed class RlF : IComparer
		{
			internal WC currentNode;
			internal int[] graphIndices;

			[System.Runtime.CompilerServices.SpecialName]
			public void a(WC node)
			{
				currentNode = node;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public void a(int[] indices)
			{
				graphIndices = indices;
			}

			public int Compare(object obj1, object obj2)
			{
				Wv edge1;
				Wv edge2;
				edge1 = (Wv)obj1;
				edge2 = (Wv)obj2;
				// This reverses Rlc: same-side ends sort by rising position and mixed ends by
				// falling position. With the node at 5, ends 7 and 9 sort as 7, 9, and ends 3 and
				// 8 sort as 8, 3. A far end at the node's own position doesn't count as same side.
				int index = graphIndices[currentNode.s];
				int index1 = graphIndices[edge1.q(currentNode).s];
				int index2 = graphIndices[edge2.q(currentNode).s];
				bool sameSide = (index1 > index && index2 > index) || (index1 < index && index2 < index);
				if (sameSide)
				{
					if (index1 < index2)
					{
						return -1;
					}
					if (index1 == index2)
					{
						return 0;
					}
					return 1;
				}
				if (index1 < index2)
				{
					return 1;
				}
				if (index1 == index2)
				{
					return 0;
				}
				return -1;
			}
		}

		// Orders edges by their position in the given list
		public sealed class RlG : IComparer
		{
			internal Ws nextNodeList;

			[System.Runtime.CompilerServices.SpecialName]
			public void a(Ws list)
			{
				nextNodeList = list;
			}

			public int Compare(object obj1, object obj2)
			{
				Wv edge1;
				Wv edge2;
				edge1 = (Wv)obj1;
				edge2 = (Wv)obj2;
				// WD.I gets the two IndexOf results from nextNodeList, which must be set through
				// a(Ws) before sorting.
				return WD.I(nextNodeList.IndexOf(edge1), nextNodeList.IndexOf(edge2));
			}
		}
	}
}
