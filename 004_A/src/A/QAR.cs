using System;
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	public class QAR
	{
		/// <summary>
		/// The recorder stores edge R under each node L passed to WR. The walk goes back from
		/// target through stored edges; if it stops anywhere but source, the path is cleared, and
		/// if target has no stored edge, the path stays empty.
		/// </summary>
		public static YXR R(zaldaNia.jalsaTro.Algorithms.Graph graph, VAR source, VAR target, bool directed)
		{
			YXR path = new YXR();
			KRR predecessors = graph.XL();
			YN search = new PredecessorRecorder(predecessors);
			search.AR = directed;
			search.LR = false;
			search.SR(graph, source);
			OXR edge = (OXR)predecessors.O(target);
			if (edge != null)
			{
				path.RR(edge);
				VAR node = edge.H(target);
				while (predecessors.O(node) != null)
				{
					edge = (OXR)predecessors.O(node);
					if (edge != null)
					{
						node = edge.H(node);
						path.RR(edge);
					}
				}
				if ((object)node != (object)source)
				{
					path.Clear();
				}
			}
			graph.AL(predecessors);
			return path;
		}

		/// <summary>
		/// The node whose best and second depth have the largest sum becomes the center; for
		/// example, best 3 and second 2 score 5. Its best chain is appended with V, and its second
		/// chain is added with J; both chains continue by BestEdge.
		/// </summary>
		public static YXR L(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			DepthInfo[] depths = new DepthInfo[graph.RA];
			int index = 0;
			while (index < depths.Length)
			{
				depths[index] = new DepthInfo();
				index++;
			}
			YN search = new DepthRecorder(depths);
			search.AR = false;
			search.SR(graph);
			int best = -1;
			VAR center = null;
			IRR nodes = graph.CA();
			while (nodes.Q)
			{
				VAR node = nodes.IR;
				DepthInfo info = depths[node.Z];
				if (info.BestDepth + info.SecondDepth > best)
				{
					best = info.BestDepth + info.SecondDepth;
					center = node;
				}
				nodes.P();
			}
			YXR path = new YXR();
			VAR current = center;
			OXR edge;
			for (edge = depths[current.Z].BestEdge; edge != null; edge = depths[current.Z].BestEdge)
			{
				path.V(edge);
				current = edge.H(current);
			}
			current = center;
			for (edge = depths[current.Z].SecondEdge; edge != null; edge = depths[current.Z].BestEdge)
			{
				path.J(edge);
				current = edge.H(current);
			}
			return path;
		}

		/// <summary>
		/// Every node starts at -100 and start at 0. Only edges leaving a reached node that
		/// included.K accepts mark their P reached and raise its value to distance plus weight when
		/// that is larger.
		/// </summary>
		public static void S(zaldaNia.jalsaTro.Algorithms.Graph graph, VAR start, NXR weights, KRR distances, NXR included)
		{
			TAR order = KAR.R(graph);
			IRR nodes = order.EA();
			while (nodes.Q)
			{
				distances.Q(nodes.IR, -100);
				nodes.P();
			}
			distances.Q(start, 0);
			bool[] reached = new bool[graph.XA];
			reached[start.Z] = true;
			IRR cursor = order.EA();
			while (true)
			{
				if ( !cursor.Q )
				{
					break;
				}
				VAR node = cursor.IR;
				double distance = distances.G(node);
				PXR edges = node.QR();
				while (true)
				{
					if ( !edges.Q )
					{
						break;
					}
					OXR edge = edges.UR;
					if ( reached[node.Z] && included.K(edge) )
					{
						reached[edge.P.Z] = true;
						if ( distance + weights.G(edge) > distances.G(edge.P) )
						{
							distances.Q(edge.P, distance + weights.G(edge));
						}
					}
					edges.P();
				}
				cursor.P();
			}
		}

		public static YXR U(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			NXR costs = new UnitCosts();
			return U(graph, (BXR)costs);
		}

		/// <summary>
		/// Extra nodes source and sink are linked by zero-cost edges to nodes whose JR or TR is
		/// zero. One pass over the KAR.R order then keeps the largest cost sum per node, and
		/// predecessors records the last improving edge.
		/// </summary>
		public static YXR U(zaldaNia.jalsaTro.Algorithms.Graph graph, BXR edgeCosts)
		{
			if ( graph.LA == 0 )
			{
				return new YXR();
			}
			VAR source = graph.KR();
			VAR sink = graph.KR();
			KRR predecessors = graph.XL();
			KRR distances = graph.XL();
			NXR costs = graph.RL();
			PXR edges = graph.GA();
			// Original edge costs are copied before the helper edges exist; each helper edge is
			// then set to 0 so it adds nothing to a sum.
			while (edges.Q)
			{
				costs.P(edges.UR, edgeCosts.F(edges.UR));
				edges.P();
			}
			distances.P(sink, -1);
			IRR nodes = graph.CA();
			while (nodes.Q)
			{
				VAR node = nodes.IR;
				if ((object)node == (object)source)
				{
					nodes.P();
					continue;
				}
				if ((object)node == (object)sink)
				{
					nodes.P();
					continue;
				}

				distances.P(node, -1);
				if ( node.JR == 0 )
				{
					OXR sourceEdge = graph.GR(source, node);
					costs.P(sourceEdge, 0);
				}
				if ( node.TR == 0 )
				{
					OXR sinkEdge = graph.GR(node, sink);
					costs.P(sinkEdge, 0);
				}
				nodes.P();
			}
			TAR order = KAR.R(graph);
			while (!order.P)
			{
				VAR current = order.XL();
				int currentDistance = distances.F(current);
				PXR outEdges = current.QR();
				while (outEdges.Q)
				{
					OXR edge = outEdges.UR;
					VAR target = edge.P;
					int targetDistance = distances.F(target);
					if ( currentDistance + costs.F(edge) > targetDistance )
					{
						distances.P(target, currentDistance + costs.F(edge));
						predecessors.D(target, edge);
					}
					outEdges.P();
				}
			}
			YXR path = new YXR();
			// The walk starts at the Q of the edge into sink and stops at source; the edge leaving
			// source is not added, so the path holds only original edges.
			VAR step = ((OXR)predecessors.O(sink)).Q;
			while ((object)step != (object)source)
			{
				OXR edge = (OXR)predecessors.O(step);
				step = edge.Q;
				if ((object)step != (object)source)
				{
					path.V(edge);
				}
			}
			graph.FR(source);
			graph.FR(sink);
			graph.AL(distances);
			graph.AL(predecessors);
			graph.LL(costs);
			return path;
		}

		/// <summary>
		/// A single edge gives its Q then P. Otherwise the second edge orients the first: if the
		/// first edge's Q is also an end of the second, P is added first so the sequence continues
		/// through Q. Each later edge then adds edge.H of the last node.
		/// </summary>
		public static TAR W(YXR path)
		{
			TAR nodes = new TAR();
			if ( !path.P )
			{
				GRR cell = path.WR;
				OXR edge = (OXR)cell.M;
				if ( path.Count <= 1 )
				{
					nodes.K(edge.Q);
					nodes.K(edge.P);
				}
				else
				{
					cell = cell.U();
					OXR next = (OXR)cell.M;
					VAR last;
					if ((object)edge.Q == (object)next.Q || (object)edge.Q == (object)next.P)
					{
						nodes.K(edge.P);
						nodes.K(edge.Q);
						last = edge.Q;
					}
					else
					{
						nodes.K(edge.Q);
						nodes.K(edge.P);
						last = edge.P;
					}
					while (cell != null)
					{
						edge = (OXR)cell.M;
						last = edge.H(last);
						nodes.K(last);
						cell = cell.U();
					}
				}
			}
			return nodes;
		}

		/// <summary>
		/// A node is expanded only if an earlier node in nodes marked it, and the walk stops at
		/// target, so the answer is complete only when every included edge runs forward in nodes.
		/// </summary>
		public static bool R(zaldaNia.jalsaTro.Algorithms.Graph graph, TAR nodes, VAR start, VAR target, NXR included)
		{
			KRR reached = graph.XL();
			IRR all = graph.CA();
			while (all.Q)
			{
				reached.Z(all.IR, false);
				all.P();
			}
			reached.Z(start, true);
			IRR cursor = nodes.EA();
			while (cursor.Q)
			{
				VAR node = cursor.IR;
				if ( node.Equals(target) )
				{
					break;
				}
				if ( reached.K(node) )
				{
					PXR edges = node.QR();
					while (edges.Q)
					{
						if ( included.K(edges.UR) )
						{
							reached.Z(edges.UR.P, true);
						}
						edges.P();
					}
				}
				cursor.P();
			}
			bool result = reached.K(target);
			graph.AL(reached);
			return result;
		}

		/// <summary>
		/// An edge is marked true only when its Q is reachable from source along GR/SR lists and
		/// its P reaches target along FR/UR lists; every other edge is set to false.
		/// </summary>
		public static void M(zaldaNia.jalsaTro.Algorithms.Graph graph, VAR source, VAR target, NXR marks)
		{
			bool[] fromSource = new bool[graph.XA];
			MarkReachableFrom(source, fromSource);
			bool[] toTarget = new bool[graph.XA];
			MarkReaching(target, toTarget);
			PXR edges = graph.GA();
			while (edges.Q)
			{
				OXR edge = edges.UR;
				marks.Z(edge, fromSource[edge.Q.Z] && toTarget[edge.P.Z]);
				edges.P();
			}
		}

		/// <summary>
		/// From each unvisited node passing V(node, directed), the chain grows along forward with V
		/// and along backward with J while the next node passes and is unvisited. When forward.XR
		/// is true, the node stays visited but yields no chain; nodes failing the test give an
		/// empty chain, which is dropped.
		/// </summary>
		public static YXR[] I(zaldaNia.jalsaTro.Algorithms.Graph graph, bool directed)
		{
			FXR chains = new FXR();
			KRR visited = UZL.R(new bool[graph.XA]);
			IRR nodes = graph.CA();
			while (nodes.Q)
			{
				VAR node = nodes.IR;
				if (visited.K(node))
				{
					nodes.P();
					continue;
				}

				YXR chain = new YXR();
				if (V(node, directed))
				{
					visited.Z(node, true);
					OXR forward = V(node, (OXR)null);
					if (forward.XR)
					{
						nodes.P();
						continue;
					}
					OXR backward = V(node, forward);
					VAR current = forward.H(node);
					chain.V(forward);
					while (V(current, directed) && !visited.K(current))
					{
						visited.Z(current, true);
						forward = V(current, forward);
						chain.V(forward);
						current = forward.H(current);
					}
					chain.J(backward);
					current = backward.H(node);
					while (V(current, directed) && !visited.K(current))
					{
						visited.Z(current, true);
						backward = V(current, backward);
						chain.J(backward);
						current = backward.H(current);
					}
				}
				if (chain.Count > 0)
				{
					chains.K(chain);
				}
				nodes.P();
			}
			return (YXR[])chains.HR(new YXR[chains.Count]);
		}

		/// <summary>
		/// Directed mode needs JR and TR both equal to 1; otherwise VR must equal 2.
		/// </summary>
		internal static bool V(VAR node, bool directed)
		{
			if ( directed )
			{
				if ( node.JR != 1 )
				{
					return false;
				}
				return node.TR == 1;
			}
			return node.VR == 2;
		}

		/// <summary>
		/// Checks KR, OR, GR and FR in that order and returns the first non-null one that is not
		/// edge, so passing null returns the first non-null; throws when none qualifies.
		/// </summary>
		internal static OXR V(VAR node, OXR edge)
		{
			OXR other = node.KR;
			if (other != null && (object)other != (object)edge)
			{
				return other;
			}
			other = node.OR;
			if (other != null && (object)other != (object)edge)
			{
				return other;
			}
			other = node.GR;
			if (other != null && (object)other != (object)edge)
			{
				return other;
			}
			other = node.FR;
			if (other != null && (object)other != (object)edge)
			{
				return other;
			}
			throw new System.InvalidOperationException("otherEdge failed");
		}

		/// <summary>
		/// Breadth-first over each node's GR/SR chain, marking each P before queueing it so no node
		/// is queued twice; MarkReaching mirrors this over FR/UR, marking Q.
		/// </summary>
		private static void MarkReachableFrom(VAR start, bool[] marked)
		{
			marked[start.Z] = true;
			TAR queue = new TAR();
			queue.RR(start);
			while (true)
			{
				if (!queue.P)
				{
					VAR node = queue.XL();
					OXR edge = node.GR;
					while (true)
					{
						if (edge != null)
						{
							VAR target;
							int index;
							if ( !marked[index = (target = edge.P).Z] )
							{
								marked[index] = true;
								queue.RR(target);
							}
							edge = edge.SR;
						}
						else
						{
							break;
						}
					}
				}
				else
				{
					break;
				}
			}
		}

		private static void MarkReaching(VAR end, bool[] marked)
		{
			marked[end.Z] = true;
			TAR queue = new TAR();
			queue.RR(end);
			while (true)
			{
				if (!queue.P)
				{
					VAR node = queue.XL();
					OXR edge = node.FR;
					while (true)
					{
						if (edge != null)
						{
							VAR source;
							int index;
							if ( !marked[index = (source = edge.Q).Z] )
							{
								marked[index] = true;
								queue.RR(source);
							}
							edge = edge.UR;
						}
						else
						{
							break;
						}
					}
				}
				else
				{
					break;
				}
			}
		}

		public static YXR[] M(Graph graph, VAR source, VAR target, bool directed)
		{
			return YXA.R(graph, source, target, directed, (PAR)null);
		}
		public static ZY T(Graph graph, VAR source, VAR target, bool directed)
		{
			return YXA.L(graph, source, target, directed);
		}

		public static YXR[] M(Graph graph, VAR source, VAR target, bool directed, Predicate<YXR> filter)
		{
			return YXA.R(graph, source, target, directed, new PredicateFilter<YXR>(filter));
		}

		private sealed class PredecessorRecorder : YN
		{
			public PredecessorRecorder(KRR predecessors)
			{
				this.predecessors = predecessors;
			}

			protected override void WR(OXR R, VAR L)
			{
				this.predecessors.D(L, R);
			}


			private readonly KRR predecessors;
		}

		private sealed class DepthRecorder : YN
		{
			public DepthRecorder(DepthInfo[] depths)
			{
				this.depths = depths;
			}

			/// <summary>
			/// Offers L's best depth plus one to R.H(L). If the other node has best 2 and second 1,
			/// an offer of 3 shifts best to second and becomes best; with best 4 and second 1, it
			/// only replaces second; with best 4 and second 3, nothing changes.
			/// </summary>
			protected override void WR(OXR R, VAR L)
			{
				VAR other = R.H(L);
				DepthInfo otherInfo = this.depths[other.Z];
				DepthInfo info = this.depths[L.Z];
				if (info.BestDepth + 1 <= otherInfo.BestDepth)
				{
					if (info.BestDepth + 1 <= otherInfo.SecondDepth)
					{
						return;
					}
					else
					{
						otherInfo.SecondDepth = info.BestDepth + 1;
						otherInfo.SecondEdge = R;
						return;
					}
				}
				otherInfo.SecondDepth = otherInfo.BestDepth;
				otherInfo.SecondEdge = otherInfo.BestEdge;
				otherInfo.BestDepth = info.BestDepth + 1;
				otherInfo.BestEdge = R;
			}


			private readonly DepthInfo[] depths;
		}

		private class DepthInfo
		{
			internal OXR BestEdge;
			internal OXR SecondEdge;
			internal int BestDepth;
			internal int SecondDepth;
		}

		/// <summary>
		/// Every cost is 1, so U(graph) maximises the number of original edges on the path.
		/// </summary>
		private sealed class UnitCosts : YAR
		{

			public override int F(object R)
			{
				return 1;
			}
		}

		private sealed class PredicateFilter<T0> : PAR where T0 : class
		{
			public PredicateFilter(Predicate<T0> predicate)
			{
				this.predicate = predicate;
			}

			/// <summary>
			/// The cast throws InvalidCastException for an item that is not a T0.
			/// </summary>
			public bool L(object item)
			{
				return this.predicate((T0)item);
			}


			private readonly Predicate<T0> predicate;
		}
	}
}
