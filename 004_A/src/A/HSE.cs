using System;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	/// <summary> Provides static graph algorithms dealing with search tree paths,
	/// longest paths, chains of nodes and reachability.
	/// </summary>
	public class HSE
	{
		/// <summary>Distance data of a node for the longest path computation </summary>
		private class DistanceInfo
		{
			
			/// <summary>the edge that leads to the longest distance </summary>
			internal ABE bestEdge;
			
			/// <summary>the edge that leads to the second longest distance </summary>
			internal ABE secondEdge;
			
			/// <summary>longest distance of the node </summary>
			internal int distance;
			
			/// <summary>second longest distance of the node </summary>
			internal int secondDistance;
			
			public DistanceInfo()
			{
			}
		}
		
		public HSE()
		{
			
		}
		
		/// <summary> Returns the edges of the path that leads from <code>end</code> back to
		/// <code>start</code> in the search tree rooted at <code>start</code>.
		/// </summary>
		/// <returns> the edges of the path, or an empty list if <code>end</code>
		/// is not reached from <code>start</code>.
		/// </returns>
		public static UBE S(Graph pGraph, KSE start, KSE end, bool pDownTree)
		{
			UBE dominatedNodes = new UBE();
			// The map holds, per reached node, the edge by which the search first reached it.
			IEE pre_order = pGraph.XS();
			UX data = new PredecessorRecorder(pre_order);
			data.SE = pDownTree;
			// Predecessors of nodes already recorded are not overwritten by later searches.
			data.CE = false;
			data.NE(pGraph, start);
			ABE connectionEdge = (ABE) pre_order.Q(end);
			if (connectionEdge != null)
			{
				dominatedNodes.EE(connectionEdge);
				KSE tmp = connectionEdge.W(end);
				while (pre_order.Q(tmp) != null)
				{
					connectionEdge = (ABE) pre_order.Q(tmp);
					tmp = connectionEdge.W(tmp);
					dominatedNodes.EE(connectionEdge);
				}
				// The chain of predecessors can end without reaching start, in which case no path
				// is reported.
				if (tmp != start)
				{
					dominatedNodes.Clear();
				}
			}
			// The node map is released on every path, including the empty result.
			pGraph.EC(pre_order);
			return dominatedNodes;
		}
		
		/// <summary> Returns a longest path of the given graph, made of the two longest
		/// distances that meet at one node.
		/// </summary>
		public static UBE P(Graph graph)
		{
			DistanceInfo[] infos = new DistanceInfo[graph.BS];
			for (int i = 0; i < infos.Length; i++)
			{
				infos[i] = new DistanceInfo();
			}
			UX search = new DistanceRecorder(infos);
			search.SE = false;
			search.NE(graph);
			// Starting at -1 lets the first node win even when both of its distances are 0.
			int maxLength = -1;
			KSE center = null;
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				DistanceInfo info = infos[node.U];
				if (info.distance + info.secondDistance > maxLength)
				{
					maxLength = info.distance + info.secondDistance;
					center = node;
				}
				nodes.G();
			}
			UBE path = new UBE();
			if (center == null)
			{
				return path;
			}
			KSE current = center;
			ABE edge = infos[current.U].bestEdge;
			while (edge != null)
			{
				// The best-edge chain is prepended and the second-edge chain appended, so the path
				// runs through center.
				path.V(edge);
				current = edge.W(current);
				edge = infos[current.U].bestEdge;
			}
			current = center;
			edge = infos[current.U].secondEdge;
			while (edge != null)
			{
				path.I(edge);
				current = edge.W(current);
				// Beyond center the walk follows bestEdge, as the second branch only differs at
				// center itself.
				edge = infos[current.U].bestEdge;
			}
			return path;
		}
		
		/// <summary> Computes for each node the longest distance from <code>start</code>
		/// following only the edges accepted by <code>include</code>. All distances
		/// start with the value -100, the one of <code>start</code> with 0.
		/// </summary>
		public static void L(Graph graph, KSE start, XBE lengths, IEE distances, XBE include)
		{
			// Throws on cyclic graphs; the topological order ensures each node's distance is final
			// before its edges are relaxed.
			VSE order = ISE.S(graph);
			REE nodes = order.OS();
			while (nodes.O)
			{
				// -100 marks nodes not yet reached; a reached node never drops below it because
				// lengths are added to its own distance.
				distances.O(nodes.RE, -100d);
				nodes.G();
			}
			distances.O(start, 0d);
			nodes = order.OS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				double distance = distances.D(node);
				YBE edges = node.JE();
				while (edges.O)
				{
					ABE edge = edges.PE;
					if (distance > -100d && include.M(edge) && distance + lengths.D(edge) > distances.D(edge.G))
					{
						distances.O(edge.G, distance + lengths.D(edge));
					}
					edges.G();
				}
				nodes.G();
			}
		}
		
		/// <summary> Returns the edges of a longest path of the given acyclic graph,
		/// where each edge has length 1.
		/// </summary>
		public static UBE T(Graph graph)
		{
			return T(graph, new UnitCosts());
		}
		
		/// <summary> Returns the edges of a longest path of the given acyclic graph,
		/// using the integer edge lengths of the given provider.
		/// </summary>
		public static UBE T(Graph graph, OBE lengths)
		{
			// With no edges there is no path; the early return also avoids reading an absent
			// predecessor of sink below.
			if (graph.SS == 0)
			{
				return new UBE();
			}
			// The temporary source and sink turn the longest path into a single source-to-sink
			// problem.
			KSE source = graph.IE();
			KSE sink = graph.IE();
			IEE predecessors = graph.XS();
			IEE distances = graph.XS();
			XBE edgeLengths = graph.BC();
			YBE edges = graph.ZS();
			while (edges.O)
			{
				edgeLengths.G(edges.PE, lengths.J(edges.PE));
				edges.G();
			}
			// -1 lets any first arrival with length 0 or more win; source keeps the map default.
			distances.G(sink, -1);
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				if (node != source && node != sink)
				{
					distances.G(node, -1);
					// connect nodes without incoming edges to the source
					if (node.FE == 0)
					{
						ABE edge = graph.ZE(source, node);
						// Zero-length connector edges add nothing to the path length.
						edgeLengths.G(edge, 0);
					}
					// connect nodes without outgoing edges to the sink
					if (node.VE == 0)
					{
						ABE edge = graph.ZE(node, sink);
						edgeLengths.G(edge, 0);
					}
				}
				nodes.G();
			}
			// The sink is always reachable from the source, so the predecessor of sink is set
			// after the loop.
			VSE order = ISE.S(graph);
			while (!order.G)
			{
				KSE node = order.XS();
				int distance = distances.J(node);
				YBE outEdges = node.JE();
				while (outEdges.O)
				{
					ABE edge = outEdges.PE;
					KSE target = edge.G;
					if (distance + edgeLengths.J(edge) > distances.J(target))
					{
						distances.G(target, distance + edgeLengths.J(edge));
						predecessors.H(target, edge);
					}
					outEdges.G();
				}
			}
			UBE path = new UBE();
			KSE current = ((ABE) predecessors.Q(sink)).O;
			while (current != source)
			{
				ABE edge = (ABE) predecessors.Q(current);
				current = edge.O;
				// The edge leaving the temporary source is excluded; the edge into the sink was
				// skipped at the start.
				if (current != source)
				{
					path.V(edge);
				}
			}
			// Removing source and sink also removes the connector edges, leaving the graph as it
			// was.
			graph.QE(source);
			graph.QE(sink);
			graph.EC(distances);
			graph.EC(predecessors);
			graph.SC(edgeLengths);
			return path;
		}
		
		/// <summary> Returns the nodes along the given path of edges.
		/// </summary>
		public static VSE R(UBE path)
		{
			VSE nodes = new VSE();
			if (!path.G)
			{
				QEE cell = path.LE;
				ABE edge = (ABE) cell.K;
				// With one edge, direction gives the order because there is no neighbour to
				// compare with.
				if (path.Count <= 1)
				{
					nodes.M(edge.O);
					nodes.M(edge.G);
				}
				else
				{
					cell = cell.T();
					ABE next = (ABE) cell.K;
					KSE last;
					// The first edge is oriented so that its end shared with the second edge is
					// added last.
					if (edge.O == next.O || edge.O == next.G)
					{
						nodes.M(edge.G);
						nodes.M(edge.O);
						last = edge.O;
					}
					else
					{
						nodes.M(edge.O);
						nodes.M(edge.G);
						last = edge.G;
					}
					while (cell != null)
					{
						edge = (ABE) cell.K;
						// Each edge continues from the node reached by the previous one, whatever
						// its direction.
						last = edge.W(last);
						nodes.M(last);
						cell = cell.T();
					}
				}
			}
			return nodes;
		}
		
		/// <summary> Checks whether <code>target</code> is reached from <code>start</code>
		/// when the nodes are processed in the given order and only the edges accepted
		/// by <code>include</code> are followed.
		/// </summary>
		public static bool S(Graph graph, VSE order, KSE start, KSE target, XBE include)
		{
			IEE reached = graph.XS();
			REE nodes = graph.IS();
			while (nodes.O)
			{
				reached.U(nodes.RE, false);
				nodes.G();
			}
			reached.U(start, true);
			REE ordered = order.OS();
			while (ordered.O)
			{
				KSE node = ordered.RE;
				// Stops before the target is processed; edges leaving target do not matter for the
				// result.
				if (node.Equals(target))
				{
					break;
				}
				// Correct only if order places each node after all of its predecessors.
				if (reached.M(node))
				{
					YBE edges = node.JE();
					while (edges.O)
					{
						if (include.M(edges.PE))
						{
							reached.U(edges.PE.G, true);
						}
						edges.G();
					}
				}
				ordered.G();
			}
			bool result = reached.M(target);
			graph.EC(reached);
			return result;
		}
		
		/// <summary> Marks all edges that lie on some path from start to end </summary>
		public static void  K(Graph pGraph, KSE start, KSE end, XBE dist)
		{
			bool[] forward = new bool[pGraph.XE];
			collectReachable(start, forward);
			bool[] backward = new bool[pGraph.XE];
			collectReaching(end, backward);
			YBE edges = pGraph.ZS();
			while (edges.O)
			{
				ABE e = edges.PE;
				// An edge lies between start and end when its source is reachable from start and
				// its target reaches end.
				dist.U(e, forward[e.O.U] && backward[e.G.U]);
				edges.G();
			}
		}
		
		/// <summary> Returns the maximal chains of nodes that have exactly one incoming and
		/// one outgoing edge (directed) or exactly two edges (undirected).
		/// </summary>
		public static UBE[] F(Graph graph, bool directed)
		{
			MBE chains = new MBE();
			// Visited flags are indexed by node ID, so the array is sized by XE.
			IEE visited = TJC.S(new bool[graph.XE]);
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE start = nodes.RE;
				if (!visited.M(start))
				{
					UBE chain = new UBE();
					if (V(start, directed))
					{
						visited.U(start, true);
						ABE edge = V(start, null);
						// A chain node whose two edges include a self-loop is skipped.
						if (!edge.BE)
						{
							ABE otherEdge = V(start, edge);
							KSE node = edge.W(start);
							chain.V(edge);
							while (V(node, directed) && !visited.M(node))
							{
								visited.U(node, true);
								edge = V(node, edge);
								chain.V(edge);
								node = edge.W(node);
							}
							// The second branch is prepended so that the chain stays in path
							// order.
							if (node != start)
							{
								chain.I(otherEdge);
							}
							node = otherEdge.W(start);
							// The visited test also stops at the start node, so a cycle of chain
							// nodes ends there.
							while (V(node, directed) && !visited.M(node))
							{
								visited.U(node, true);
								otherEdge = V(node, otherEdge);
								chain.I(otherEdge);
								node = otherEdge.W(node);
							}
						}
					}
					if (chain.Count > 0)
					{
						chains.M(chain);
					}
				}
				nodes.G();
			}
			return (UBE[]) chains.GE(new UBE[chains.Count]);
		}
		
		/// <summary> Checks whether the node is an inner node of a chain </summary>
		internal static bool V(KSE node, bool directed)
		{
			if (directed)
			{
				if (node.FE != 1)
				{
					return false;
				}
				return node.VE == 1;
			}
			return node.KE == 2;
		}
		
		/// <summary> Returns an edge of the node that differs from the given one </summary>
		internal static ABE V(KSE node, ABE edge)
		{
			ABE other = node.IE;
			if (other != null && other != edge)
			{
				return other;
			}
			other = node.AE;
			if (other != null && other != edge)
			{
				return other;
			}
			other = node.ZE;
			if (other != null && other != edge)
			{
				return other;
			}
			other = node.QE;
			if (other != null && other != edge)
			{
				return other;
			}
			// Reached only when the node has no edge other than the given one.
			throw new System.InvalidOperationException("otherEdge failed");
		}
		
		/// <summary> Marks all nodes that can be reached from the given node </summary>
		private static void  collectReachable(KSE start, bool[] reached)
		{
			reached[start.U] = true;
			VSE queue = new VSE();
			queue.EE(start);
			while (!queue.G)
			{
				KSE node = queue.XS();
				ABE edge = node.ZE;
				while (edge != null)
				{
					KSE opp = edge.G;
					int index = opp.U;
					if (!reached[index])
					{
						reached[index] = true;
						queue.EE(opp);
					}
					edge = edge.NE;
				}
			}
		}
		
		/// <summary> Marks all nodes from which the given node can be reached </summary>
		private static void  collectReaching(KSE end, bool[] reached)
		{
			reached[end.U] = true;
			VSE queue = new VSE();
			queue.EE(end);
			while (!queue.G)
			{
				KSE node = queue.XS();
				ABE edge = node.QE;
				while (edge != null)
				{
					KSE opp = edge.O;
					int index = opp.U;
					if (!reached[index])
					{
						reached[index] = true;
						queue.EE(opp);
					}
					edge = edge.PE;
				}
			}
		}
		
		public static UBE[] K(Graph graph, KSE start, KSE end, bool downTree)
		{
			return UBS.S(graph, start, end, downTree, (YSE) null);
		}
		
		public static JU Z(Graph pGraph, KSE pReachable, KSE pUnreachable2, bool pDownTree) 
		{
			return UBS.P(pGraph, pReachable, pUnreachable2, pDownTree);
		}
		
		public static UBE[] K(Graph graph, KSE start, KSE end, bool downTree, System.Predicate<UBE> filter)
		{
			return UBS.S(graph, start, end, downTree, new PredicateFilter<UBE>(filter));
		}
		
		/// <summary> Stores for each reached node the edge via which it was reached </summary>
		private sealed class PredecessorRecorder : UX
		{
			private readonly IEE predecessors;
			public PredecessorRecorder(IEE predecessors) 
			{
				this.predecessors = predecessors;
			}
			
			protected override void LE(ABE edge, KSE node)
			{
				this.predecessors.H(node, edge);
			}
		}
		
		/// <summary> Keeps the longest and second longest distance of each node </summary>
		private sealed class DistanceRecorder : UX
		{
			private readonly DistanceInfo[] infos;
			public DistanceRecorder(DistanceInfo[] infos)
			{
				this.infos = infos;
			}
			
			protected override void LE(ABE edge, KSE node)
			{
				DistanceInfo reached = this.infos[edge.W(node).U];
				DistanceInfo from = this.infos[node.U];
				int distance = from.distance + 1;
				// A new longest distance moves the old best into second place, so both branches
				// stay distinct.
				if (distance > reached.distance)
				{
					reached.secondDistance = reached.distance;
					reached.secondEdge = reached.bestEdge;
					reached.distance = distance;
					reached.bestEdge = edge;
				}
				else if (distance > reached.secondDistance)
				{
					reached.secondDistance = distance;
					reached.secondEdge = edge;
				}
			}
		}
		
		/// <summary> Gives every edge the length 1 </summary>
		private sealed class UnitCosts : USE
		{
			public UnitCosts()
			{
			}
			
			public override int J(object key)
			{
				// Every edge has length 1, so the longest path counts edges.
				return 1;
			}
		}
		
		/// <summary> Adapts a predicate to the filter interface </summary>
		private sealed class PredicateFilter<T0> : YSE where T0 : class
		{
			private readonly System.Predicate<T0> predicate;
			public PredicateFilter(System.Predicate<T0> predicate)
			{
				this.predicate = predicate;
			}
			
			public bool P(object item)
			{
				// Throws InvalidCastException if an item is not a T0.
				return this.predicate((T0) item);
			}
		}
	}
}
