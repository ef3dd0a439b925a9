/*
 * Finds two edge paths in a component whose nodes are listed in a given order, then gathers every
 * other edge. findPaths makes sure an edge joins the first and last listed nodes. It runs
 * computePaths from each start node and takes the path stored under that connector's edge index as
 * the first path. It passes that path's edges to graph.PB and repeats the search to get the second
 * path. sortEdges must run before each round, because computePaths reads the per-node lowerEdges
 * and higherEdges lists that sortEdges rebuilds from node.YV(). The path and length buffers are
 * shared across calls and are indexed by edge t and node s.
 */
using System.Collections;
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
using m;

namespace zaldaNia.Layout.Hierarchic
{
	internal sealed class ComponentRanking
	{
		private DescendingOrderComparer lowerEdgeComparer;
		private AscendingOrderComparer higherEdgeComparer;
		private NodeOrderComparer nodeComparer;
		private Graph graph;
		/// <summary>
		/// Best path found so far for each edge, indexed by the edge's t value; computePaths writes
		/// an entry when a scope node's edge has its other end at start's order.
		/// </summary>
		private Wz[] paths;
		private double[] pathLengths;
		/// <summary>
		/// Scratch extensions offered to later scope nodes within one computePaths call; each is
		/// reset when that call starts.
		/// </summary>
		private Wz[] candidatePaths;
		private double[] candidateLengths;
		/// <summary>
		/// Nodes in the order given to findPaths, stored from index 1, so index 0 is never filled.
		/// </summary>
		private WC[] nodesByOrder;
		/// <summary>
		/// For each node, indexed by s, the edges whose other end has an order not above the node's
		/// own, sorted highest order first.
		/// </summary>
		private Wz[] lowerEdges;
		/// <summary>
		/// For each node, the edges whose other end has a strictly higher order, sorted lowest
		/// order first.
		/// </summary>
		private Wz[] higherEdges;
		private Wz firstPath;
		private Wz secondPath;
		private Ws remainingEdges;
		private WO edgeWeights;

		public ComponentRanking(Graph graph, WO edgeWeights)
		{
			this.graph = graph;
			this.edgeWeights = edgeWeights;

			int nodeCount = graph.A;
			int edgeSlots = graph.q + 1;

			paths = new Wz[edgeSlots];
			pathLengths = new double[edgeSlots];
			candidatePaths = new Wz[edgeSlots];
			candidateLengths = new double[edgeSlots];
			for (int i = 0; i < edgeSlots; i++)
			{
				paths[i] = new Wz(nodeCount);
				candidatePaths[i] = new Wz(nodeCount);
			}

			higherEdges = new Wz[nodeCount];
			lowerEdges = new Wz[nodeCount];
			for (int i = 0; i < graph.A; i++)
			{
				higherEdges[i] = new Wz(nodeCount);
				lowerEdges[i] = new Wz(nodeCount);
			}

			remainingEdges = new Ws();
			// Sized graph.d + 1 because nodes are stored from index 1 and computePaths indexes
			// this array with order values.
			nodesByOrder = new WC[graph.d + 1];
			lowerEdgeComparer = new DescendingOrderComparer();
			higherEdgeComparer = new AscendingOrderComparer();
			nodeComparer = new NodeOrderComparer();
		}

		public WU FirstPath
		{
			get
			{
				return firstPath;
			}
		}

		public WU SecondPath
		{
			get
			{
				return secondPath;
			}
		}

		public Ws RemainingEdges
		{
			get
			{
				return remainingEdges;
			}
		}

		public void findPaths(Wp nodes, int[] order)
		{
			int nodeCount = nodes.u;
			Ws hiddenEdges = new Ws();
			int count = 0;

			for (WB nc = nodes.r(); nc.Q; nc.L())
			{
				nodesByOrder[++count] = nc.f;
			}

			remainingEdges.Clear();
			WC first = nodes.Y();
			WC last = nodes.U();
			bool edgeCreated = false;
			// Looks for an existing edge in either direction before creating one; a created
			// connector is passed to graph.rq at the end and is dropped from both paths.
			Wv connector = first.VS(last);
			if (connector == null)
			{
				connector = last.VS(first);
			}
			if (connector == null)
			{
				edgeCreated = true;
				connector = graph.x(first, last);
			}

			for (int i = 0; i < graph.q; i++)
			{
				paths[i].Clear();
				pathLengths[i] = 0d;
			}
			sortEdges(order);
			// Starts are taken from the end of the list backwards; the node at index nodeCount is
			// not used as a start, and nodes without higher edges are skipped.
			for (int i = nodeCount - 1; i > 0; i--)
			{
				WC node = nodesByOrder[i];
				if (!higherEdges[node.s].Empty)
				{
					computePaths(node, nodesByOrder, paths, pathLengths, order);
				}
			}

			firstPath = new Wz((WG)paths[connector.t]);
			// An existing connector is removed here, so it is not passed to graph.PB and can still
			// appear in the second path.
			int index = firstPath.IndexOf(connector);
			if (index >= 0)
			{
				firstPath.Remove(index);
			}
			for (int i = 0; i < firstPath.Count; i++)
			{
				Wv edge = (Wv)firstPath.I(i);
				hiddenEdges.Add(edge);
				graph.PB(edge);
			}

			// Buffers are reset and edges re-sorted because the lists are rebuilt from node.YV()
			// after the first path's edges went through graph.PB.
			for (int i = 0; i < graph.q; i++)
			{
				paths[i].Clear();
				pathLengths[i] = 0d;
			}
			sortEdges(order);
			for (int i = nodeCount - 1; i > 0; i--)
			{
				WC node = nodesByOrder[i];
				if (!higherEdges[node.s].Empty)
				{
					computePaths(node, nodesByOrder, paths, pathLengths, order);
				}
			}

			secondPath = new Wz((WG)paths[connector.t]);
			if (edgeCreated)
			{
				index = secondPath.IndexOf(connector);
				if (index >= 0)
				{
					secondPath.Remove(index);
				}
			}
			for (int i = 0; i < secondPath.Count; i++)
			{
				Wv edge = (Wv)secondPath.I(i);
				hiddenEdges.Add(edge);
				graph.PB(edge);
			}

			if (edgeCreated)
			{
				graph.rq(connector);
			}

			// Every edge that graph.VA() still yields is recorded and passed to graph.PB; only the
			// path edges collected in hiddenEdges are then passed to graph.Py.
			for (Wm ec = graph.VA(); ec.Q; ec.L())
			{
				Wv edge = ec.M;
				remainingEdges.Add(edge);
				graph.PB(edge);
			}

			for (Wm ec = hiddenEdges.m(); ec.Q; ec.L())
			{
				graph.Py(ec.M);
			}
		}

		/// <summary>
		/// Works in the order window from start's order up to maxOrder, the highest order among
		/// start's higher neighbours. For example, with start at order 3 and higher neighbours at 5
		/// and 7, the scope holds the neighbours of nodes at orders 3 to 7 that themselves lie in 3
		/// to 7. higherEdges[start] must not be empty.
		/// </summary>
		private void computePaths(WC start, WC[] orderedNodes, Wz[] pathByEdge, double[] lengthByEdge, int[] order)
		{
			int startIndex = start.s;
			Wz startEdges = higherEdges[startIndex];
			Wv lastEdge = (Wv)startEdges.I(startEdges.Count - 1);
			int maxOrder = order[lastEdge.q(start).s];
			int startOrder = order[startIndex];
			Wz path = new Wz();
			double length = 0d;
			Wp scope = new Wp();

			for (Wm ec = graph.VA(); ec.Q; ec.L())
			{
				int edgeIndex = ec.M.t;
				candidatePaths[edgeIndex].Clear();
				candidateLengths[edgeIndex] = 0d;
			}

			for (int i = startOrder; i <= maxOrder; i++)
			{
				WC node = orderedNodes[i];
				for (Wm ec = node.YV(); ec.Q; ec.L())
				{
					WC opposite = ec.M.q(node);
					int oppositeOrder = order[opposite.s];
					if (oppositeOrder <= maxOrder && oppositeOrder >= startOrder && scope.cf(opposite) == null)
					{
						scope.Add(opposite);
					}
				}
			}

			nodeComparer.Order = order;
			scope.cG(nodeComparer);

			for (WB nc = scope.r(); nc.Q; nc.L())
			{
				WC node = nc.f;
				Wz bestPath = null;
				double bestLength = 0d;
				Wz inEdges = lowerEdges[node.s];
				int i = 0;
				// lowerEdges is sorted highest first, so the scan stops at the first edge at or
				// below startOrder. Until then it keeps the largest candidate length; for example,
				// candidates 2.0 and 5.5 give 5.5.
				for (; i < inEdges.Count; i++)
				{
					Wv edge = (Wv)inEdges.I(i);
					if (order[edge.q(node).s] <= startOrder)
					{
						break;
					}
					int edgeIndex = edge.t;
					if (bestLength < candidateLengths[edgeIndex])
					{
						bestPath = candidatePaths[edgeIndex];
						bestLength = candidateLengths[edgeIndex];
					}
				}

				// The running path is replaced only by a strictly longer candidate.
				if (bestLength > length)
				{
					path = bestPath;
					length = bestLength;
				}

				// After the scan, i points at the first edge at or below startOrder; only an edge
				// at exactly startOrder extends the path and records its length.
				if (i < inEdges.Count)
				{
					Wv edge = (Wv)inEdges.I(i);
					if (order[edge.q(node).s] == startOrder)
					{
						int edgeIndex = edge.t;
						path.Add(edge);
						Wz edgePath = pathByEdge[edgeIndex];
						edgePath.Clear();
						edgePath.g((WG)path);
						length += edgeWeights.L(edge);
						lengthByEdge[edgeIndex] = length;
					}
				}

				Wz outEdges = higherEdges[node.s];
				// higherEdges is sorted lowest first, so the loop ends at the first edge beyond
				// maxOrder; the first node in the sorted scope offers no candidates.
				for (int j = 0; j < outEdges.Count; j++)
				{
					Wv edge = (Wv)outEdges.I(j);
					if (order[edge.q(node).s] > maxOrder)
					{
						break;
					}
					if (!ReferenceEquals(node, scope.Y()))
					{
						int edgeIndex = edge.t;
						Wz candidate = new Wz((WG)path);
						candidate.g((WG)pathByEdge[edgeIndex]);
						candidatePaths[edgeIndex] = candidate;
						candidateLengths[edgeIndex] = length + lengthByEdge[edgeIndex];
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds both lists for every node; an edge to a node of equal order goes into lower.
		/// The comparers read Node and Order, so both are set before each sort.
		/// </summary>
		private void sortEdges(int[] order)
		{
			lowerEdgeComparer.Order = order;
			higherEdgeComparer.Order = order;

			for (WB nc = graph.VD(); nc.Q; nc.L())
			{
				WC node = nc.f;
				int index = node.s;
				Wz lower = lowerEdges[index];
				lower.Clear();
				Wz higher = higherEdges[index];
				higher.Clear();

				for (Wm ec = node.YV(); ec.Q; ec.L())
				{
					Wv edge = ec.M;
					int nodeOrder = order[node.s];
					int oppositeOrder = order[edge.q(node).s];
					if (nodeOrder >= oppositeOrder)
					{
						lower.Add(edge);
					}
					else
					{
						higher.Add(edge);
					}
				}

				lowerEdgeComparer.Node = node;
				WD.q((WU)lower, (IComparer)lowerEdgeComparer);
				higherEdgeComparer.Node = node;
				WD.q((WU)higher, (IComparer)higherEdgeComparer);
			}
		}

		public void dispose()
		{
		}

		#region Nested type: DescendingOrderComparer

		/// <summary>
		/// Sorts edges by the order of their q(Node) end, highest first; Node and Order must be set
		/// before use.
		/// </summary>
		internal sealed class DescendingOrderComparer : IComparer
		{
			private WC node;
			private int[] order;

			public WC Node
			{
				set
				{
					node = value;
				}
			}

			public int[] Order
			{
				set
				{
					order = value;
				}
			}

			public int Compare(object obj1, object obj2)
			{
				Wv edge1 = (Wv)obj1;
				Wv edge2 = (Wv)obj2;
				int i = order[edge1.q(node).s];
				int j = order[edge2.q(node).s];

				if (i < j)
				{
					return 1;
				}

				if (i > j)
				{
					return -1;
				}

				return 0;
			}
		}

		#endregion

		#region Nested type: AscendingOrderComparer

		/// <summary>
		/// Sorts edges by the order of their q(Node) end, lowest first; Node and Order must be set
		/// before use.
		/// </summary>
		internal sealed class AscendingOrderComparer : IComparer
		{
			private WC node;
			private int[] order;

			public WC Node
			{
				set
				{
					node = value;
				}
			}

			public int[] Order
			{
				set
				{
					order = value;
				}
			}

			public int Compare(object obj1, object obj2)
			{
				Wv edge1 = (Wv)obj1;
				Wv edge2 = (Wv)obj2;
				int i = order[edge1.q(node).s];
				int j = order[edge2.q(node).s];

				if (i < j)
				{
					return -1;
				}

				if (i > j)
				{
					return 1;
				}

				return 0;
			}
		}

		#endregion

		#region Nested type: NodeOrderComparer

		/// <summary>
		/// Compares nodes by order[s] through WD.I; Order must be set before use.
		/// </summary>
		internal sealed class NodeOrderComparer : IComparer
		{
			private int[] order;

			public int[] Order
			{
				set
				{
					order = value;
				}
			}

			public int Compare(object obj1, object obj2)
			{
				int i = order[((WC)obj1).s];
				int j = order[((WC)obj2).s];
				return WD.I(i, j);
			}
		}

		#endregion
	}
}
