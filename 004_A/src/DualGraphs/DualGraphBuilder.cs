using System;
using System.Collections;
using YInteger = System.Int32;

namespace DualGraphs
{
	/// <summary>
	/// Builds and maintains the dual graph of a given primal graph.
	/// </summary>
	internal sealed  class DualGraphBuilder : PrimalGraph, IDualGraph
	{
		private zaldaNia.jalsaTro.Algorithms.Graph primalBase;
		private EdgeMap primalEdges;
		private EdgeMap dualEdges;
		private NodeMap dualNodes;
		private DualNodeMap primalNodes;
		private bool computed;
		private PrimalGraph primalGraph;

		//----------------------------------------------------------------------------
		//   CONSTRUCTION METHODS
		//----------------------------------------------------------------------------

		/// <summary>
		/// Creates a new dual graph for the given primal graph.
		/// </summary>
		/// <param name="graph">
		/// the primal graph.
		/// </param>
		public DualGraphBuilder(PrimalGraph graph) : this(graph, null)
		{
		}

		/// <summary>
		/// Creates a new dual graph for the given primal graph.
		/// </summary>
		/// <param name="graph">
		/// the primal graph.
		/// </param>
		/// <param name="edges">
		/// an optional list of edges of the primal graph; may be <c>null</c>.
		/// </param>
		public DualGraphBuilder(PrimalGraph graph, EdgeList edges) : base(new zaldaNia.jalsaTro.Algorithms.Graph())
		{
			primalGraph = graph;
			primalBase = primalGraph.k();
			if (edges != null)
			{
				EdgeCursor hidden = edges.NewCursor();
				while (hidden.r)
				{
					primalBase.nf(hidden.T);
					hidden.e();
				}
			}
			dualNodes = new DefaultNodeMap();
			primalEdges = base.k().EM();
			primalNodes = base.k().EX();
			// The maps above are created between the two passes over the listed edges, so they are
			// created while the first pass's effect on those edges is still in place.
			if (edges != null)
			{
				EdgeCursor restored = edges.NewCursor();
				while (restored.r)
				{
					primalBase.z(restored.T);
					restored.e();
				}
			}
			ComputeDualGraph();
		}


		/// <summary>
		/// Registers this instance at the primal graph if that graph observes dual graphs.
		/// </summary>
		public void RegisterObserver()
		{
			// If the primal graph does not observe dual graphs, this does nothing.
			if (primalGraph is IDualGraphObserver)
			{
				((IDualGraphObserver) primalGraph).b(this);
			}
		}

		/// <summary>
		/// De-registers this instance at the primal graph if that graph observes dual graphs.
		/// </summary>
		public void UnregisterObserver()
		{
			if (primalGraph is IDualGraphObserver)
			{
				((IDualGraphObserver) primalGraph).a((IDualGraph) this);
			}
		}

		//----------------------------------------------------------------------------
		//   ACCESS METHODS
		//----------------------------------------------------------------------------

		/// <summary>
		/// Maps a node of this graph to its corresponding node of the primal graph.
		/// </summary>
		/// <param name="node">
		/// the node of this graph.
		/// </param>
		/// <returns>
		/// the node of the primal graph that is represented by the given node.
		/// </returns>
		public PrimalNode GetPrimalNode(DualNode node)
		{
			// The computed flag is set only after ComputeDualGraph passes its consistency check.
			if (!computed)
			{
				throw new Exception("Wrong execution order: call computeDualGraph() first!");
			}
			return (PrimalNode) primalNodes.l(node);
		}

		/// <summary>
		/// Maps a node of the primal graph to its representative node in this graph.
		/// </summary>
		/// <param name="node">
		/// the node of the primal graph.
		/// </param>
		/// <returns>
		/// the node of this graph that represents the given node.
		/// </returns>
		public DualNode GetDualNode(PrimalNode node)
		{
			if (!computed)
			{
				throw new Exception("Wrong execution order: call computeDualGraph() first!");
			}
			return (DualNode) dualNodes.nX(node);
		}

		/// <summary>
		/// Determines the edge of the primal graph that corresponds to a given edge of this graph.
		/// </summary>
		/// <param name="edge">
		/// an edge of this graph.
		/// </param>
		/// <returns>
		/// the corresponding edge of the primal graph.
		/// </returns>
		public Edge GetPrimalEdge(Edge edge)
		{
			if (computed)
			{
				return (Edge) primalEdges.l(edge);
			}
			throw new Exception("Wrong execution order: call computeDualGraph() first!");
		}

		/// <summary>
		/// Determines the edge in this graph that corresponds to a given edge of the primal graph.
		/// </summary>
		/// <param name="edge">
		/// an edge of the primal graph.
		/// </param>
		/// <returns>
		/// the corresponding edge of this graph, if it exists, and <c>null</c>
		/// otherwise.
		/// </returns>
		public Edge GetDualEdge(Edge edge)
		{
			if (!computed)
			{
				throw new Exception("Wrong execution order: call computeDualGraph() first!");
			}
			return (Edge) dualEdges.l(edge);
		}

		//----------------------------------------------------------------------------
		//   UPDATE METHODS
		//----------------------------------------------------------------------------

		/// <summary>
		/// Creates the nodes and edges of this graph according to the primal graph.
		/// </summary>
		public void ComputeDualGraph()
		{
			zaldaNia.jalsaTro.Algorithms.Graph graph = k();

			graph.k();

			dualNodes.nw();
			dualEdges = MapFactory.A();

			NodeCursor nodes = primalGraph.t();
			while (nodes.r)
			{
				PrimalNode primalNode = nodes.hd();
				DualNode dualNode = graph.F();
				MapNode(primalNode, dualNode);
				nodes.e();
			}

			// Every dual node was created in the previous pass, so the target lookup below finds a
			// dual node for any primal node.
			NodeCursor sources = primalGraph.t();
			while (sources.r)
			{
				PrimalNode source = sources.hd();
				DualNode dualSource = (DualNode) dualNodes.nX(source);
				EdgeCursor edges = source.r();
				((GraphStorage) edges).T();
				while (edges.r)
				{
					Edge edge = edges.T;
					Edge reverse = primalGraph.G(edge);
					// The first direction of a pair to be visited finds no dual for its reverse
					// yet, so each pair is linked only once, when its second direction is reached.
					Edge reverseDual = (Edge) dualEdges.l(reverse);
					DualNode dualTarget = (DualNode) dualNodes.nX(primalGraph.Y(reverse));
					Edge dualEdge = graph.U(dualSource, dualTarget);
					if (reverseDual != null)
					{
						v(reverseDual, dualEdge);
						// This throws only when both inequalities hold, so a match on either
						// endpoint pairing is enough to pass.
						if (reverseDual.d != dualEdge.A && reverseDual.A != dualEdge.d)
						{
							throw new Exception(" ***** Error setting reverse edge *****");
						}
					}
					MapEdge(edge, dualEdge);
					edges.U();
				}
				sources.e();
			}

			bool consistent = false;
			// Both conditions must hold. Otherwise the computation is rejected as a whole.
			if (graph.C == primalBase.C)
			{
				consistent = primalGraph.bux.i == dualNodes.na();
			}
			if (!consistent)
			{
				throw new Exception("Error computing dual graph!");
			}

			// This is set last, so a failed consistency check leaves the access methods throwing.
			computed = true;
		}

		/// <summary>
		/// Sorts the edges at the nodes of the primal graph according to the
		/// positions of their dual edges around the dual nodes.
		/// </summary>
		public void OrderDualEdges()
		{
			EdgeMap positions = MapFactory.E(new YInteger[primalBase.P]);

			S();

			NodeCursor nodes = t();
			while (nodes.r)
			{
				PrimalNode node = nodes.hd();
				EdgeCursor edges = node.r();
				// Positions restart at 0 for every node, so they rank edges only around one node.
				// With three edges, the values are 0, 1 and 2.
				YInteger position = 0;
				while (edges.r)
				{
					Edge primalEdge = (Edge) primalEdges.l(edges.T);
					// The position is stored under the reverse of the primal edge, not under the
					// primal edge itself, so the sort below ranks each edge by where its reverse's
					// dual sits.
					positions.g(primalGraph.G(primalEdge), position++);
					edges.e();
				}
				nodes.e();
			}

			// The comparer sorts in descending order of position: an edge at position 2 comes
			// before one at position 0, and equal positions compare as 0.
			IComparer order = new EdgeOrderComparer(positions);

			INodeCursor cursor = primalBase.Eu();
			while (cursor.r)
			{
				cursor.c.G(order);
				cursor.e();
			}
		}

		/// <summary>
		/// Replaces the dual edges of a primal edge by the dual edges of the given parts.
		/// </summary>
		/// <param name="edge">
		/// the edge of the primal graph that is split.
		/// </param>
		/// <param name="parts">
		/// the edges of the primal graph that replace the given edge.
		/// </param>
		public void SplitEdge(Edge edge, Edge[] parts)
		{
			// This throws if the dual graph was not computed. An edge with no dual edge makes the
			// split do nothing.
			Edge dualEdge = GetDualEdge(edge);
			if (dualEdge == null)
			{
				return;
			}

			Edge reverse = primalGraph.G(edge);
			PrimalNode source = primalGraph.Y(edge);
			DualNode dualSource = GetDualNode(source);
			PrimalNode target = primalGraph.Y(reverse);
			DualNode dualTarget = GetDualNode(target);

			Edge reverseDual = GetDualEdge(reverse);

			// Each new dual part is created relative to the one made before it, so the dual parts
			// follow the order of the parts array.
			Edge previous = dualEdge;
			Edge previousReverse = reverseDual;
			YInteger i;
			for (i = 0; i < parts.Length; i++)
			{
				Edge part = parts[i];
				Edge partReverse = primalGraph.G(part);
				Edge dualPart = DualElementFactory.X(dualSource, previous, dualTarget, null, DualSide.E, DualSide.E);
				Edge dualPartReverse = DualElementFactory.X(dualTarget, previousReverse, dualSource, null, DualSide.o, DualSide.o);
				v(dualPart, dualPartReverse);
				MapEdge(part, dualPart);
				MapEdge(partReverse, dualPartReverse);
				previous = dualPart;
				previousReverse = dualPartReverse;
			}
			// The old mappings are cleared before the old dual edges are deleted, so no lookup
			// returns a deleted edge.
			dualEdges.U(edge, null);
			dualEdges.U(reverse, null);

			DualElementFactory.G(dualEdge);
			DualElementFactory.G(reverseDual);

			OnComputed();
		}

		/// <summary>
		/// Replaces the dual edges of the given parts by the dual edges of one primal edge.
		/// </summary>
		/// <param name="parts">
		/// the edges of the primal graph that are merged.
		/// </param>
		/// <param name="edge">
		/// the edge of the primal graph that replaces the parts.
		/// </param>
		public void MergeEdges(Edge[] parts, Edge edge)
		{
			// Every part and its reverse must already have a dual edge, because the loop passes
			// them on without a null check.
			Edge reverse = primalGraph.G(edge);
			PrimalNode source = primalGraph.Y(edge);
			DualNode dualSource = GetDualNode(source);
			PrimalNode target = primalGraph.Y(reverse);
			DualNode dualTarget = GetDualNode(target);

			Edge dualEdge = DualElementFactory.U(dualSource, dualTarget);
			Edge reverseDual = DualElementFactory.U(dualTarget, dualSource);
			v(dualEdge, reverseDual);
			// The new pair is mapped before the parts are unmapped and deleted.
			MapEdge(edge, dualEdge);
			MapEdge(reverse, reverseDual);
			YInteger i;
			for (i = 0; i < parts.Length; i++)
			{
				Edge part = parts[i];
				Edge partReverse = primalGraph.G(part);
				Edge dualPart = GetDualEdge(part);
				Edge dualPartReverse = GetDualEdge(partReverse);
				dualEdges.U(part, null);
				dualEdges.U(partReverse, null);
				DualElementFactory.G(dualPart);
				DualElementFactory.G(dualPartReverse);
			}
			OnComputed();
		}

		/// <summary>
		/// Replaces the dual nodes of the removed primal nodes by dual nodes for the added
		/// primal nodes and creates new dual edges for the given primal edge.
		/// </summary>
		public void ReconnectEdge(Edge edge, PrimalNode[] removed, PrimalNode[] added)
		{
			Edge reverse = primalGraph.G(edge);
			DualNode[] oldNodes = new DualNode[removed.Length];
			YInteger i;
			for (i = 0; i < removed.Length; i++)
			{
				// Old dual nodes are looked up first and deleted only at the end, after every edge
				// has been moved off them.
				oldNodes[i] = (DualNode) dualNodes.nX(removed[i]);
			}

			DualNode[] newNodes = new DualNode[added.Length];
			YInteger j;
			for (j = 0; j < added.Length; j++)
			{
				newNodes[j] = DualElementFactory.F();
				MapNode(added[j], newNodes[j]);
			}

			Edge dualEdge = null;
			Edge reverseDual = null;

			YInteger k;
			for (k = 0; k < added.Length; k++)
			{
				DualNode dualNode = newNodes[k];
				EdgeCursor edges = added[k].r();
				while (edges.r)
				{
					Edge current = edges.T;
					// The given edge and its reverse get fresh dual edges. Every other edge at an
					// added node keeps its dual edge, which is only reattached.
					if (current == edge)
					{
						dualEdge = DualElementFactory.U(dualNode, GetDualNode(primalGraph.Y(reverse)));
					}
					else if (current == reverse)
					{
						reverseDual = DualElementFactory.U(dualNode, GetDualNode(primalGraph.Y(edge)));
					}
					else
					{
						Edge currentReverse = primalGraph.G(edges.T);
						Edge currentDual = GetDualEdge(current);
						Edge currentReverseDual = GetDualEdge(currentReverse);
						DualElementFactory.f(currentDual, dualNode, currentDual.A);
						DualElementFactory.f(currentReverseDual, currentReverseDual.d, dualNode);
					}
					edges.e();
				}
			}
			// The edge and its reverse must each occur at some added node. If not, the edge stays
			// null here.
			v(dualEdge, reverseDual);
			MapEdge(edge, dualEdge);
			MapEdge(reverse, reverseDual);

			YInteger n;
			for (n = 0; n < oldNodes.Length; n++)
			{
				DualElementFactory.r(oldNodes[n]);
			}
			OnComputed();
		}

		/// <summary>
		/// Replaces the dual nodes of the removed primal nodes by dual nodes for the added
		/// primal nodes and moves the existing dual edges to them.
		/// </summary>
		public void CollapseEdge(Edge edge, PrimalNode[] removed, PrimalNode[] added)
		{
			DualNode[] oldNodes = new DualNode[removed.Length];
			YInteger i;
			for (i = 0; i < removed.Length; i++)
			{
				oldNodes[i] = (DualNode) dualNodes.nX(removed[i]);
			}

			DualNode[] newNodes = new DualNode[added.Length];
			YInteger j;
			for (j = 0; j < added.Length; j++)
			{
				newNodes[j] = DualElementFactory.F();
				MapNode(added[j], newNodes[j]);
			}

			YInteger k;
			for (k = 0; k < added.Length; k++)
			{
				DualNode dualNode = newNodes[k];
				EdgeCursor edges = added[k].r();
				while (edges.r)
				{
					Edge current = edges.T;
					Edge currentReverse = primalGraph.G(edges.T);
					// Every edge at an added node must already have dual edges in both directions.
					// Otherwise the next line dereferences null.
					Edge currentDual = GetDualEdge(current);
					Edge currentReverseDual = GetDualEdge(currentReverse);
					DualElementFactory.f(currentDual, dualNode, currentDual.A);
					DualElementFactory.f(currentReverseDual, currentReverseDual.d, dualNode);
					edges.e();
				}
			}

			YInteger n;
			for (n = 0; n < oldNodes.Length; n++)
			{
				DualElementFactory.r(oldNodes[n]);
			}
			OnComputed();
		}

		//----------------------------------------------------------------------------
		//   AUXILIARY METHODS
		//----------------------------------------------------------------------------

		/// <summary>
		/// Resets the node and edge maps of this graph.
		/// </summary>
		public override void ResetMaps()
		{
			base.ResetMaps();
			zaldaNia.jalsaTro.Algorithms.Graph graph = k();
			graph.nr(primalEdges);
			graph.nk(primalNodes);
			dualNodes.nw();
		}

		/// <summary>
		/// primal node &lt;--&gt; dual node
		/// </summary>
		private void MapNode(PrimalNode primalNode, DualNode dualNode)
		{
			// Both maps are written together, so a lookup in either direction agrees.
			dualNodes.B(primalNode, dualNode);
			primalNodes.U(dualNode, primalNode);
		}

		// primal edge <--> dual edge
		private void MapEdge(Edge primalEdge, Edge dualEdge)
		{
			primalEdges.U(dualEdge, primalEdge);
			dualEdges.U(primalEdge, dualEdge);
		}

		/// <summary>
		/// Called after this graph has been updated.
		/// </summary>
		protected void OnComputed()
		{
		}

		/// <summary>
		/// Compares edges by the positions stored for them in the given map.
		/// </summary>
		private sealed  class EdgeOrderComparer : IComparer
		{
			public EdgeOrderComparer(EdgeMap positions)
			{
				this.positions = positions;
			}

			public YInteger Compare(object x, object y)
			{
				Edge first = (Edge) x;
				Edge second = (Edge) y;
				YInteger firstPosition = positions.R(first);
				YInteger secondPosition = positions.R(second);
				if (firstPosition == secondPosition)
				{
					return 0;
				}
				else if (firstPosition < secondPosition)
				{
					// A smaller position yields 1, so the lower-ranked edge sorts after the
					// higher-ranked one.
					return 1;
				}
				return - 1;
			}

			private readonly EdgeMap positions;
		}
	}
}
