/*
 * Orders the edges at each node and exposes that order as a comparer over GX. The constructor
 * walks every node of nodeData, skipping those whose U() is true. For each pair of edges at a node
 * it derives a signed preference: some preferences become fixed rules in a map, and others become
 * weighted arcs in a doubled order graph. Fixed rules that produce moves also re-sort the node's
 * edge list in place. Once all nodes are done, the order graph is made acyclic and ranked into
 * firstOrders and secondOrders, and Compare reads them whenever no fixed rule covers a pair.
 */
namespace A
{
	using System;
	using System.Collections;
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

	internal class ERR :  IComparer
	{
		/// <summary>
		/// Read once, while BuildOrder runs in the constructor.
		/// </summary>
		private readonly NK nodeData;
		private readonly RX edgeOrders;
		/// <summary>
		/// Fixed pair rules: an EdgePair of group representatives maps to a signed weight. Compare
		/// looks these up before it falls back to the rank arrays.
		/// </summary>
		private readonly NNR rules;
		private readonly AX layoutData;
		/// <summary>
		/// Ranks from the first half of the order graph, indexed by ZA.W. Filled by ApplyOrder and
		/// read by Compare.
		/// </summary>
		private int[] firstOrders;
		/// <summary>
		/// Ranks from the second half of the order graph, indexed the same way as firstOrders.
		/// </summary>
		private int[] secondOrders;
		public ERR(NK nodeData, RX edgeOrders, AX layoutData)
		{
			this.nodeData = nodeData;
			this.edgeOrders = edgeOrders;
			this.layoutData = layoutData;
			rules = new RVR();
			// Must run last, because it reads every field assigned above.
			this.BuildOrder();
		}

           public virtual int Compare(object o1, object o2)
           {
               GX e1 = (GX) o1;
               GX e2 = (GX) o2;
               // An edge with an EA is replaced by EA.Q, so all members of a group share the rules
               // stored by AddRule under that representative.
               GX e11 = e1.EA != null ? e1.EA.Q : e1;
               GX e21 = e2.EA != null ? e2.EA.Q : e2;
               ERR.EdgePair key1 = new ERR.EdgePair(this, e11, e21);
               // EdgePair equality depends on order, so the reversed key is checked separately and
               // its result negated.
               if (rules.F(key1))
               {
                   int? v = (int?) rules.L(key1);
                   return BVR.D(v);
               }
               ERR.EdgePair key2 = new ERR.EdgePair(this, e21, e11);
               if (rules.F(key2))
               {
                   int? v = (int?) rules.L(key2);
                   return -BVR.D(v);
               }
               // Picks which half of the order graph ranks the edge. When DA is true the edge
               // counts as ordered if its RA is P, otherwise if its RA is D.
               bool orderedE1 = e1.DA ? DOA.P == e1.RA : DOA.D == e1.RA;
               bool orderedE2 = e2.DA ? DOA.P == e2.RA : DOA.D == e2.RA;
               int i1 = orderedE1 ? firstOrders[e1.ZA.W] : secondOrders[e1.ZA.W];
               int i2 = orderedE2 ? firstOrders[e2.ZA.W] : secondOrders[e2.ZA.W];
               // Rank difference. For example, ranks -1 and -5 give 4, so the first edge sorts
               // after the second.
               return i1 - i2;
           }

		private void BuildOrder()
		{
			ERR.OrderGraph orderGraph = new ERR.OrderGraph(this, layoutData.O);
			// Nodes come from the linked list at nodeData.VA, advanced through Z() until it
			// returns null.
			for (NH nodes = nodeData.VA; nodes != null; nodes = nodes.Z())
			{
				UF np = (UF) nodes.O;
				if (!np.U())
				{
					this.AddNodeRules(np, orderGraph);
				}
			}

			this.ApplyOrder(orderGraph);
		}

		private void AddNodeRules(UF node, ERR.OrderGraph orderGraph)
		{
			int i;
			ZHA edges = node.T();
			// Precomputes one Orientation and one representative per edge, so both arrays line up
			// with the indices of edges.
			ERR.Orientation[] ogs = new ERR.Orientation[edges.get_Count()];
			ERR.VRR[] rs = this.GetRepresentatives(node);
			for (i = 0; i < edges.get_Count(); i++)
			{
				ogs[i] = CreateOrientation((GX) edges.ZD(i));
			}

			ZHA moves = new ZHA();
			// Visits each unordered pair (i, j) with i < j once. The result pos is read as
			// "positive means eTm1 goes after eT", and strict marks a preference strong enough to
			// become a fixed rule.
			for (i = 0; i < edges.get_Count(); i++)
			{
				GX eTm1 = (GX) edges.ZD(i);
				ERR.Orientation ogTm1 = ogs[i];
				AK e1 = eTm1.ZA;
				ML i1 = eTm1.H;

				ERR.VRR d1 = rs[i];
				for (int j = i + 1; j < edges.get_Count(); j++)
				{
					GX eT = (GX) edges.ZD(j);
					// Two edges in the same EA group share one representative, so they are never
					// ordered against each other.
					if (eTm1.EA != null && eTm1.EA == eT.EA)
					{
						continue;
					}

					ERR.Orientation ogT = ogs[j];
					AK e2 = eT.ZA;
					ML i2 = eT.H;
					ERR.VRR d2 = rs[j];
					int pos = 0;
					bool strict = false;
					// This branch is taken when i1 lies wholly on one side of i2 by their R/Z
					// bounds, and it gives a strict ±5. If the bounds only touch, neither inner
					// test holds and pos stays 0.
					if (i1.Z <= i2.R || i1.R >= i2.Z)
					{
						if (i1.R < i2.Z)
						{
							pos = -5;
							strict = true;
						}
						else if (i2.R < i1.Z)
						{
							pos = 5;
							strict = true;
						}
					}
					else
					{
						// When the values overlap, each end segment of one edge is tested against
						// the other edge. Hits inside the other edge's L extent add to x, and hits
						// outside it add to x2. Orientation signs are added for eTm1's segments
						// and subtracted for eT's.
						ML l1 = this.GetFirstSegment(eTm1);
						ML r1 = this.GetSecondSegment(eTm1);
						ML l2 = this.GetFirstSegment(eT);
						ML r2 = this.GetSecondSegment(eT);
						int x = 0, x2 = 0;
						if (this.IsClose(l1, eT))
						{
							if (this.IsWithinExtent(l1, eT))
							{
								x += ogTm1.Backward();
							}
							else
							{
								x2 += ogTm1.Backward();
							}
						}

						if (this.IsClose(r1, eT))
						{
							if (this.IsWithinExtent(r1, eT))
							{
								x += ogTm1.Forward();
							}
							else
							{
								x2 += ogTm1.Forward();
							}
						}

						if (this.IsClose(l2, eTm1))
						{
							if (this.IsWithinExtent(l2, eTm1))
							{
								x -= ogT.Backward();
							}
							else
							{
								x2 -= ogT.Backward();
							}
						}

						if (this.IsClose(r2, eTm1))
						{
							if (this.IsWithinExtent(r2, eTm1))
							{
								x -= ogT.Forward();
							}
							else
							{
								x2 -= ogT.Forward();
							}
						}

						// A contained hit decides strictly. Otherwise a loose hit decides without
						// strictness, and otherwise the V centres are compared, with the S
						// difference as the final tiebreak.
						if (x != 0)
						{
							pos = x;
							strict = true;
						}
						else if (x2 != 0)
						{
							pos = x2;
						}
						else
						{
							int centerOrder = this.CompareCenters(i1, i2);
							pos = centerOrder != 0 ? centerOrder : eTm1.S - eT.S;
						}
					}

					if (pos == 0)
					{
						continue;
					}

					// Edges with a Single representative at both ends get both a fixed rule (only
					// when strict) and a weighted arc, so the weighted order still sees the
					// preference.
					if (d1.Kind == ERR.VRR.Single && d2.Kind == ERR.VRR.Single)
					{
						if (strict)
						{
							this.AddRule(eTm1, eT, pos, moves);
						}

						orderGraph.AddRule(eTm1, eT, pos);
					}
					else if (d1.Equals(d2))
					{
						if (d1.Kind != ERR.VRR.Parallel && !strict)
						{
							pos = -pos;
						}

						this.AddRule(eTm1, eT, pos, moves);
					}
					else if (d1.Kind == ERR.VRR.Mixed && d2.Kind == ERR.VRR.Mixed)
					{
						// Mixed groups whose boundary RA values differ are fixed directly. Those
						// with matching RA are left to the order graph.
						if (d1.Boundary.RA != d2.Boundary.RA)
						{
							this.AddRule(eTm1, eT, pos, moves);
						}
						else
						{
							orderGraph.AddRule(eTm1, eT, pos);
						}
					}
					else if (d1.Kind == ERR.VRR.Mixed || d2.Kind == ERR.VRR.Mixed)
					{
						// A Mixed group paired with a Parallel one is fixed. The edges next to
						// each boundary in edgeOrders then get an arc whose sign comes from the
						// Mixed side's direction: negative for D or R, positive otherwise.
						if (d1.Kind == ERR.VRR.Parallel || d2.Kind == ERR.VRR.Parallel)
						{
							this.AddRule(eTm1, eT, pos, moves);
							GX n1 = edgeOrders.G(e1).RA(d1.Boundary);
							GX n2 = edgeOrders.G(e2).RA(d2.Boundary);
							if (d1.Kind == ERR.VRR.Mixed)
							{
								DOA direction = d1.Boundary.RA;
								int weight = direction == DOA.D || direction == DOA.R ? -Math.Abs(pos) : Math.Abs(pos);
								orderGraph.AddRule(n1, n2, weight);
							}
							else
							{
								DOA direction = d2.Boundary.RA;
								int weight = direction == DOA.D || direction == DOA.R ? -Math.Abs(pos) : Math.Abs(pos);
								orderGraph.AddRule(n2, n1, weight);
							}
						}
						else
						{
							this.AddRule(eTm1, eT, pos, moves);
						}
					}
					else
					{
						if (strict)
						{
							this.AddRule(eTm1, eT, pos, moves);
						}

						orderGraph.AddRule(eTm1, eT, pos);
					}
				}
			}

			// The edge list is rebuilt only when at least one fixed rule was added.
			if (moves.get_Count() > 0)
			{
				this.ReorderEdges(edges, moves);
			}
		}

		private bool IsWithinExtent(ML span, GX edge)
		{
		   if (edge.L != null)
		   {
			   // Widens L by 1 plus 1E-06 on each side. The span must then lie strictly inside
			   // this widened range. An edge without L never matches.
			   double min = edge.L.R - 1.0d - 1E-06;
			   double max = edge.L.Z + 1.0d + 1E-06;
			   return min < span.R && span.Z < max;
		   }
		   else
		   {
			   return false;
		   }
		}

		private bool IsClose(ML span, GX edge)
		{
			return span.J(edge.K) <= 1.0d;
		}

		private void AddRule(GX preferred, GX other, int weight, ZHA moves)
		{
			// Rules are keyed by representatives. If both edges share one, nothing is recorded.
			GX _prefer = preferred.EA == null ? preferred : preferred.EA.Q;
			GX _other = other.EA == null ? other : other.EA.Q;
			if (_prefer == _other)
			{
				return;
			}

			rules.T(new ERR.EdgePair(this, _prefer, _other), weight);
			// Each move is stored as (earlier, later). A negative weight puts the preferred edge
			// first, and any other weight puts it second.
			if (weight < 0)
			{
				moves.L(new ERR.EdgePair(this, _prefer, _other));
			}
			else
			{
				moves.L(new ERR.EdgePair(this, _other, _prefer));
			}
		}

		private void ReorderEdges(ZHA edges, ZHA moves)
		{
			Graph subGraph = new Graph();
			FK sgedges = subGraph.AR();
			ZHA newn = new ZHA();
			ZHA replacedn = new ZHA();
			ENR cbn = new NVR(edges.get_Count());
			RH sgnodepos = subGraph.PR();
			NNR srcs = new RVR();
			// Each distinct edge named in a move gets one subgraph node, created the first time
			// cbn.L accepts it. Each move then adds a weight-1 arc from its first edge to its
			// second.
			int j = 0;
			while (j < moves.get_Count())
			{
				ERR.EdgePair movedata = (ERR.EdgePair) moves.ZD(j);
				GX src = movedata.First;
				if (cbn.L(src))
				{
					IH newsrcgn = subGraph.JA();
					newn.L(newsrcgn);
					srcs.T(src, newsrcgn);
					sgnodepos.H(newsrcgn, src);
					replacedn.L(src);
				}

				GX tgt = movedata.Second;
				if (cbn.L(tgt))
				{
					IH newt = subGraph.JA();
					newn.L(newt);
					srcs.T(tgt, newt);
					sgnodepos.H(newt, tgt);
					replacedn.L(tgt);
				}

				IH srcNode = (IH) srcs.L(src);
				IH tgtNode = (IH) srcs.L(tgt);
				AK newe = subGraph.MA(srcNode, tgtNode);
				sgedges.U(newe, 1);
				j++;
			}

			// Ranks the subgraph nodes with the same cycle-breaking ranking used for the order
			// graph, then maps each rank back to its edge.
			int[] nr = this.ComputeOrder(subGraph, newn, sgedges);
			NNR ranks = new RVR();
			for (j = 0; j < newn.get_Count(); j++)
			{
				ranks.T(sgnodepos.F((IH) newn.ZD(j)), nr[j]);
			}

			// Sorts the moved edges by descending rank. Grouped edges are replaced by their whole
			// EA.G group, which is also marked in cbn.
			SNR.P(replacedn, new ERR.RankComparer(ranks));
			ZHA reordered = new ZHA(replacedn.get_Count());
			for (j = 0; j < replacedn.get_Count(); j++)
			{
				GX moved = (GX) replacedn.ZD(j);
				if (moved.EA == null)
				{
					reordered.L(moved);
				}
				else
				{
					VK group = moved.EA.G;
					cbn.T(group);
					reordered.T(group);
				}
			}

			// Edges not yet marked in cbn are put back at their original index j. The moved edges
			// fill the remaining positions in their new order.
			for (j = 0; j < edges.get_Count(); j++)
			{
				GX edge = (GX) edges.ZD(j);
				if (cbn.L(edge))
				{
					reordered.L(j, edge);
				}
			}

			edges.Clear();
			edges.T(reordered);
		}

		/// <summary>
		/// Groups the node's edges by their ZA value. Edges sharing a value get the same VRR
		/// object, which is why d1.Equals(d2) in AddNodeRules tests for a shared group.
		/// </summary>
		private ERR.VRR[] GetRepresentatives(UF node)
		{
			VK edges = node.T();
			ERR.VRR[] r = new ERR.VRR[edges.Count];
			NNR vedger = new RVR();
			int i = 0;
			for (BL em = edges.TA(); em.J; )
			{
				GX e = (GX) em.M();
				AK v = e.ZA;
				ERR.VRR er;
				if (!vedger.F(v))
				{
					er = new ERR.VRR(e);
					vedger.T(v, er);
				}
				else
				{
					er = (ERR.VRR) vedger.L(v);
					er.P(e);
				}

				r[i] = er;
				i++;
			}

			return r;
		}

		private ERR.Orientation CreateOrientation(GX edge)
		{
			TC cj = edgeOrders.G(edge.ZA);
			GX cm = cj.DA(edge);
			GX co = cj.RA(edge);
			return new ERR.Orientation(cm, edge, co);
		}

		private ML GetFirstSegment(GX edge)
		{
		   if (edge.L != null)
		   {
			   // If L is present, the first and second segments swap roles according to DA.
			   // Without L, both return the whole K.
			   return edge.DA ? new ML(edge.L.Z, edge.K.Z) : new ML(edge.K.R, edge.L.R);
		   }
		   else
		   {
			   return edge.K;
		   }
		}

		private ML GetSecondSegment(GX edge)
		{
		   if (edge.L != null)
		   {
			   return edge.DA ? new ML(edge.K.R, edge.L.R) : new ML(edge.L.Z, edge.K.Z);
		   }
		   else
		   {
			   return edge.K;
		   }
		}

		private int CompareCenters(ML first, ML second)
		{
			// Maps the sign of the V difference through BVR.P, so only the side matters and not
			// the distance.
			return BVR.P(ERR.Signum(first.V - second.V));
		}

		private static double Signum(double value)
		{
			// NaN stays NaN and zero is returned unchanged, which keeps the sign of -0.0.
			if (double.IsNaN(value))
			{
				return double.NaN;
			}
			else if (value > 0)
			{
				return 1.0d;
			}
			else if (value < 0)
			{
				return -1.0d;
			}
			else
			{
				return value;
			}
		}

		private void ApplyOrder(ERR.OrderGraph orderGraph)
		{
			// The order graph holds twice as many nodes as source.DD. The first AD ranks go to
			// firstOrders and the next AD ranks to secondOrders.
			int[] orders = orderGraph.ComputeOrders();
			firstOrders = new int[layoutData.O.AD];
			secondOrders = new int[layoutData.O.AD];
			System.Array.Copy((System.Array) orders, 0, (System.Array) firstOrders, 0, firstOrders.Length);
			System.Array.Copy((System.Array) orders, firstOrders.Length, (System.Array) secondOrders, 0, secondOrders.Length);
		}

	   /// <summary>
	   /// Ranks the nodes by processing them in queue order, reached as their in-degree drains to
	   /// zero. Each node is paired with a mirror at index ±halfOrder, so with 8 nodes, node 2
	   /// pairs with 6. A node whose mirror already has an order is queued with that order negated,
	   /// which pushes paired nodes to opposite ends.
	   /// </summary>
	   internal int[] ComputeOrder(Graph graph, ZHA nodes, FK weights)
		{
			this.BreakCycles(graph, (YK) weights);
			AGR queue = new VGR(graph);
			// next hands out queue priorities. rank records the order in which nodes leave the
			// queue, starting at 1.
			int next = 1;
			int[] inDegrees = new int[graph.IA];
			int[] orders = new int[graph.IA];
			int halfOrder = graph.IA / 2;
			for (int tmp = 0; tmp < nodes.get_Count(); tmp++)
			{
				IH srcN = (IH) nodes.ZD(tmp);
				if (srcN.GA != 0)
				{
					inDegrees[tmp] = srcN.GA;
				}
				else
				{
					int oppTmp = tmp < halfOrder ? tmp + halfOrder : tmp - halfOrder;
					if (orders[oppTmp] == 0)
					{
						orders[tmp] = next;
						queue.F(srcN, next++);
					}
					else
					{
						orders[tmp] = -orders[oppTmp];
						queue.F(srcN, orders[tmp]);
					}
				}
			}

			int rank = 1;
			while (!queue.J)
			{
				IH n = queue.T();
				orders[n.W] = rank++;
				for (AK e = n.YA; e != null; e = e.DA)
				{
					IH target = e.U;
					if (inDegrees[target.W]-- == 1)
					{
						int oppositeRank = target.W < halfOrder ? target.W + halfOrder : target.W - halfOrder;
						IH tmpNode = (IH) nodes.ZD(oppositeRank);
						if (orders[tmpNode.W] == 0)
						{
							orders[target.W] = next;
							queue.F(target, next++);
						}
						else
						{
							queue.F(target, -orders[tmpNode.W]);
						}
					}
				}
			}

			// Negating the ranks turns the first node out of the queue into -1, the next into -2,
			// and so on.
			for (int b = 0; b < orders.Length; b++)
			{
				orders[b] = -orders[b];
			}

			return orders;
		}

		/// <summary>
		/// Does nothing when TK.P(graph) holds. Otherwise it finds cycles one at a time through
		/// PK.R. For each cycle it subtracts the smallest working weight from every arc in the
		/// cycle and from that arc's mirror arc between the opposite-half nodes. Arcs that reach
		/// zero are hidden together with their mirrors.
		/// </summary>
		internal virtual void BreakCycles(Graph graph, YK weights)
		{
			if (TK.P(graph))
			{
				return;
			}

			// Works on a copy of the weights (og), so the original weights stay available for the
			// restore order below.
			FK og = WQR.V();
			QK ia = graph.MD();
			while (ia.S)
			{
				AK iar = ia.NA;
				og.U(iar, weights.K(iar));
				ia.U();
			}

			int i;
			IH[] eid = graph.QD();
			int halfOrder = graph.IA / 2;
			ZHA sorted = new ZHA();
			GK cycle;
			while (!(cycle = PK.R(graph, true)).U)
			{
				// A cycle of one arc cannot be broken by this scheme, so it is rejected.
				if (cycle.Count == 1)
				{
					throw new InvalidOperationException("Selfloop in Order Graph!");
				}

				int minDeg = int.MaxValue;
				QK next = cycle.LD();
				while (next.S)
				{
					int deg = og.K(next.NA);
					if (deg < minDeg)
					{
						minDeg = deg;
					}

					next.U();
				}

				next = cycle.LD();
				while (next.S)
				{
					AK current = next.NA;
					int currentID = current.S.W;
					int currentSID = current.U.W;
					int from = currentID >= halfOrder ? currentID - halfOrder : currentID + halfOrder;
					int to = currentSID >= halfOrder ? currentSID - halfOrder : currentSID + halfOrder;
					AK edge = eid[from].SA(eid[to]);
					int newDeg = og.K(current) - minDeg;
					og.U(current, newDeg);
					og.U(edge, newDeg);
					if (newDeg == 0)
					{
						ERR.HiddenEdges nb = new ERR.HiddenEdges(graph, current, edge);
						nb.Hide();
						sorted.L(nb);
					}

					next.U();
				}
			}

			// Hidden pairs are restored from highest original weight down. A pair is hidden again
			// if TK.P fails once it is back in the graph.
			SNR.P(sorted, new ERR.DegreeComparer(weights));
			for (i = 0; i < sorted.get_Count(); i++)
			{
				ERR.HiddenEdges nb = (ERR.HiddenEdges) sorted.ZD(i);
				nb.Restore();
				if (!TK.P(graph))
				{
					nb.Hide();
				}
			}
		}

		private sealed class RankComparer : IComparer
		{
			private readonly NNR ranks;
			public RankComparer(NNR ranks)
			{
				this.ranks = ranks;
			}

			/// <summary>
			/// Sorts by descending rank. Missing entries go through BVR.D like the others.
			/// </summary>
			public int Compare(object o1, object o2)
			{
				GX g1 = (GX) o1;
				GX g2 = (GX) o2;
				int? i1 = (int?) this.ranks.L(g1);
				int? i2 = (int?) this.ranks.L(g2);
				return BVR.D(i2) - BVR.D(i1);
			}
		}

		internal sealed class DegreeComparer : IComparer
		{
			private YK weights;
			internal DegreeComparer(YK weights)
			{
				this.weights = weights;
			}

			/// <summary>
			/// Sorts by descending weight of the primary hidden edge.
			/// </summary>
			public int Compare(object o1, object o2)
			{
				ERR.HiddenEdges nb1 = (ERR.HiddenEdges) o1;
				ERR.HiddenEdges nb2 = (ERR.HiddenEdges) o2;
				int d1 = this.weights.K(nb1.edge);
				int d2 = this.weights.K(nb2.edge);
				return d2 - d1;
			}
		}

		/// <summary>
		/// Holds an arc and its mirror arc, so they are hidden and restored as a unit. The mirror
		/// is touched only when its ND state matches the step being taken.
		/// </summary>
		private class HiddenEdges
		{
			internal readonly AK edge;
			private readonly AK oppositeEdge;
			private readonly Graph graph;
			internal HiddenEdges(Graph graph, AK edge, AK oppositeEdge)
			{
				this.edge = edge;
				this.oppositeEdge = oppositeEdge;
				this.graph = graph;
			}

			internal virtual void Restore()
			{
				graph.XA(edge);
				if (oppositeEdge != null && !graph.ND(oppositeEdge))
				{
					graph.XA(oppositeEdge);
				}
			}

			internal virtual void Hide()
			{
				graph.CA(edge);
				if (oppositeEdge != null && graph.ND(oppositeEdge))
				{
					graph.CA(oppositeEdge);
				}
			}
		}

		/// <summary>
		/// Holds two nodes per ZA index: index W for ordered ends and W plus size/2 for the other
		/// ends. Every rule writes opposite weights into the two halves.
		/// </summary>
		private class OrderGraph
		{
			private readonly int size;

			internal readonly Graph graph;

			internal readonly ZHA nodes;

			internal readonly FK weights;

			private readonly ERR owner;
			internal OrderGraph(ERR owner, Graph source)
			{
				this.owner = owner;
				size = 2 * source.DD;
				graph = new Graph();
				nodes = new ZHA(size);
				for (int i = 0; i < size; i++)
				{
					nodes.L(graph.JA());
				}

				weights = graph.AR();
			}

			internal virtual int GetSize()
			{
				return size;
			}

			/// <summary>
			/// Example with size 8, where the first edge is ordered (ZA.W 1) and the second is not
			/// (ZA.W 2): weight w goes on the pair (1, 6), and -w goes on the pair (5, 2).
			/// </summary>
			internal virtual void AddRule(GX first, GX second, int weight)
			{
				bool pend = DOA.P == first.RA || DOA.D == first.RA;
				bool tend = DOA.P == second.RA || DOA.D == second.RA;
				int i = first.ZA.W + (pend ? 0 : size / 2);
				int j = second.ZA.W + (tend ? 0 : size / 2);
				this.AddWeight(i, j, weight);
				i = first.ZA.W + (pend ? size / 2 : 0);
				j = second.ZA.W + (tend ? size / 2 : 0);
				this.AddWeight(i, j, -weight);
			}

			/// <summary>
			/// Arcs always run from the higher index to the lower one, negating the weight when the
			/// pair is swapped. Repeated rules add onto the existing arc instead of creating
			/// duplicates.
			/// </summary>
			internal virtual void AddWeight(int source, int target, int weight)
			{
				if (source < target)
				{
					int k = target;
					target = source;
					source = k;
					weight = -weight;
				}

				IH middle = (IH) nodes.ZD(source);
				IH lower = (IH) nodes.ZD(target);
				AK en = null;
				int orderValue = 0;
				if (middle.QA > 0)
				{
					for (QK edgeIt = middle.XA(); edgeIt.S; edgeIt.U())
					{
						AK e = edgeIt.NA;
						if (e.U.Equals(lower))
						{
							en = e;
							orderValue = weights.K(en);
							break;
						}
					}
				}

				if (en == null)
				{
					en = graph.MA(middle, lower);
				}

				weights.U(en, orderValue + weight);
			}

			internal virtual int[] ComputeOrders()
			{
				this.NormalizeEdges();
				return owner.ComputeOrder(graph, nodes, weights);
			}

			/// <summary>
			/// Positive arcs are kept. Negative arcs go through KA and have their weight made
			/// positive. Zero arcs are passed to CA, the call that Hide uses.
			/// </summary>
			private void NormalizeEdges()
			{
				for (QK nit = graph.MD(); nit.S; nit.U())
				{
					AK e = nit.NA;
					int or = weights.K(e);
					if (or > 0)
					{
						continue;
					}
					else if (or < 0)
					{
						graph.KA(e);
						weights.U(e, -or);
					}
					else
					{
						graph.CA(e);
					}
				}
			}

			/// <summary>
			/// Debug dump: a blank line separates the two halves, and each weight is shown signed
			/// and padded to two digits, so -3 prints as "-03".
			/// </summary>
			public override string ToString()
			{
				System.Text.StringBuilder result = new System.Text.StringBuilder();
				result.Append("Edge Order Graph:\n");
				for (int i = 0; i < size; i++)
				{
					IH nn = (IH) nodes.ZD(i);
					if (i == size / 2)
					{
						result.Append("\n");
					}

					result.Append(nn.ToString());
					for (QK edgeIt = nn.XA(); edgeIt.S; edgeIt.U())
					{
						AK e = edgeIt.NA;
						int or = weights.K(e);
						if (or < 0)
						{
							result.Append("-");
						}
						else
						{
							result.Append("+");
						}

						if (Math.Abs(or) < 10)
						{
							result.Append(0);
						}

						result.Append(Math.Abs(or));
						result.Append(" (");
						result.Append(e.U.ToString());
						result.Append(")  ");
					}

					result.Append("\n");
				}

				return result.ToString();
			}
		}

		private class Orientation
		{
			private const int PositiveSign = 1;
			private const int NegativeSign = -1;
			private int backward;
			private int forward;

			internal Orientation(int backward, int forward)
			{
				this.backward = backward;
				this.forward = forward;
			}

			/// <summary>
			/// The sign of edge.RA (positive for D or P) chooses next for forward and previous for
			/// backward. Each result is that sign times the chosen neighbour's sign. For example,
			/// RA D with a next edge of RA Z gives forward = -1, and a missing previous edge gives
			/// backward = 0.
			/// </summary>
			internal Orientation(GX previous, GX edge, GX next)
			{
				int td = this.GetDirectionSign(edge);
				int od = this.Multiply(td, PositiveSign);
				int poe = this.GetNeighborSign(this.Choose(od, previous, next));
				forward = od * poe;
				od = this.Multiply(td, NegativeSign);
				poe = this.GetNeighborSign(this.Choose(od, previous, next));
				backward = od * poe;
			}

			private int GetDirectionSign(GX edge)
			{
				DOA pt = edge.RA;
				return DOA.D == pt ? PositiveSign : DOA.P == pt ? PositiveSign : NegativeSign;
			}

			private GX Choose(int sign, GX previous, GX next)
			{
				return sign > 0 ? next : previous;
			}

			private int Multiply(int first, int second)
			{
				return first * second;
			}

			private int GetNeighborSign(GX neighbor)
			{
				// Neighbours with RA Z or P count as -1 and all others as +1. A missing neighbour
				// counts as 0, so it adds nothing to the sums in AddNodeRules.
				if (neighbor != null)
				{
					DOA fd = neighbor.RA;
					if (DOA.Z == fd || DOA.P == fd)
					{
						return NegativeSign;
					}
					else
					{
						return PositiveSign;
					}
				}
				else
				{
					return 0;
				}
			}

			public virtual int Backward()
			{
				return backward;
			}

			public virtual int Forward()
			{
				return forward;
			}
		}

		/// <summary>
	   /// Encapsulation for pairs of edges.
	   /// </summary>
		private sealed class EdgePair
		{
			internal readonly GX First;
			internal readonly GX Second;
			private readonly ERR owner;
			public EdgePair(ERR owner, GX first, GX second)
			{
				this.owner = owner;
				this.First = first;
				this.Second = second;
			}

			/// <summary>
			/// Equality depends on order, so (a, b) and (b, a) are different keys.
			/// </summary>
			public override bool Equals(object o)
			{
				if (this == o)
				{
					return true;
				}
				else if (o == null || this.GetType() != o.GetType())
				{
					return false;
				}
				else
				{
					ERR.EdgePair e = (ERR.EdgePair) o;
					return First.Equals(e.First) && Second.Equals(e.Second);
				}
			}

			public override int GetHashCode()
			{
				int result = First.GetHashCode();
				// The 31-based combination makes the hash depend on order, matching Equals.
				result = 31 * result + Second.GetHashCode();
				return result;
			}
		}

		/// <summary>
		/// Tracks one ZA group of edges. Kind starts as Single, and Boundary holds the member with
		/// the smallest NA.
		/// </summary>
		public sealed class VRR
		{
			internal const sbyte Single = 0;
			internal const sbyte Parallel = 1;
			internal const sbyte Mixed = 2;
			internal sbyte Kind;
			internal GX Boundary;
			public VRR(GX edge)
			{
				Kind = Single;
				Boundary = edge;
			}

			/// <summary>
			/// Kind is recomputed on every call from the comparison with the current Boundary only:
			/// Mixed if the RA values differ, Parallel if they are equal.
			/// </summary>
			public void P(GX edge)
			{
				if (Boundary.RA != edge.RA)
				{
					Kind = Mixed;
				}
				else
				{
					Kind = Parallel;
				}

				if (edge.NA < Boundary.NA)
				{
					Boundary = edge;
				}
			}
		}
	}
}
