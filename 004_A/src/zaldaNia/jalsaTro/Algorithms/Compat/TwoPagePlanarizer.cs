/*
 * Computes a planar embedding by laying the nodes out in one order and splitting the edges onto
 * two pages. CreatePlanarization drives the steps. AssignUpward fixes the order and the 1-based
 * positions, BookEmbedder assigns edges to pages and hides those that do not fit, and
 * AssignOrderEdges finds the edges between neighbours in the order. EmbedEdges then sorts each
 * node's adjacency into a rotation, after which faces and the outer face are set. Subclasses must
 * set nodeOrdering before calling CreatePlanarization and may override PostProcess. The calculated
 * flag gates the result properties.
 */
using System;
using System.Collections;

namespace zaldaNia.jalsaTro.Algorithms.Compat
{
	/// <summary>
	/// Base class for an algorithm that calculates a planar embedding of a graph.
	/// The nodes are ordered, the edges are partitioned onto two pages along that order
	/// and edges that do not fit are hidden.
	/// </summary>
	internal class TwoPagePlanarizer : PlanarizerBase
	{
		protected ListPositionComparer edgeOrderComparer;
		protected FirstPageEdgeComparer firstPageComparer;
		protected SecondPageEdgeComparer secondPageComparer;
		protected PlanarEmbedding embedding;
		protected Graph graph;
		protected bool calculated;
		protected NodeOrdering nodeOrdering;
		protected IDataProvider edgeWeights;
		protected Edge outerEdge;
		protected Node startNode;
		protected EdgeList hiddenEdges;
		protected Node firstNode;
		protected Node lastNode;
		private bool randomization;
		/// <summary>
		/// Upper bound on the orders tried by AssignUpward when randomization is on.
		/// </summary>
		private int _optimizationRunNumber = 50;
		
		public TwoPagePlanarizer() 
		{
			outerEdge = null;
			startNode = null;
			firstNode = null;
			lastNode = null;
			calculated = false;

			firstPageComparer = new FirstPageEdgeComparer();
			secondPageComparer = new SecondPageEdgeComparer();
			edgeOrderComparer = new ListPositionComparer();

			nodeOrdering = new NodeOrdering();
			edgeWeights = new UnitEdgeWeights();
		}
	
	
		public virtual bool Randomization
		{
			get
			{
				return randomization;
			}
			set
			{
				randomization = value;
			}
		}
		
	
		public virtual int OptimizationRunNumber
		{
			get
			{
				return _optimizationRunNumber;
			}
			set
			{
				_optimizationRunNumber = value;
			}
		}
		
	
		/// <summary>
		/// Throws until CreatePlanarization has completed once; calculated is never reset
		/// afterwards, so later reads return the latest run's list.
		/// </summary>
		public virtual EdgeList HiddenEdges
		{
			get
			{
				if (calculated)
				{
					return hiddenEdges;
				}
				throw new Exception("Invalid Execution Order: call 'createPlanarization' first!");
			}
		}
		
	
		/// <summary>
		/// On an empty or edgeless graph CreatePlanarization returns before AssignUpward, so this
		/// keeps the value from an earlier run, or null if there was none.
		/// </summary>
		public virtual Node FirstNode
		{
			get
			{
				if (calculated)
				{
					return firstNode;
				}
				throw new Exception("Invalid Execution Order: call 'assignUpward' first!");
			}
		}
		
	
		public virtual Node LastNode
		{
			get
			{
				if (calculated)
				{
					return lastNode;
				}
				throw new Exception("Invalid Execution Order: call 'assignUpward' first!");
			}
		}
		
		public virtual void  CreatePlanarization(PlanarEmbedding embedding)
		{
			this.embedding = embedding;
			graph = embedding.GetGraph();
			outerEdge = null;

			// Early exit: no faces or outer face are computed, and PostProcess is not called.
			if (graph.NodeCount == 0 || graph.EdgeCount == 0)
			{
				hiddenEdges = new EdgeList();
				calculated = true;
				return;
			}

			nodeOrdering.Graph = graph;
			nodeOrdering.Randomization = randomization;

			// Indexed by node Index; AssignUpward fills in the 1-based position of each node in
			// the order.
			int[] positions = new int[graph.N];
			BookEmbedder embedder = new BookEmbedder(graph, edgeWeights);
			NodeList order = AssignUpward(positions, embedder);
			// Embeds once more with the final order, because the trial runs in AssignUpward unhide
			// the edges they hid.
			embedder.Embed(order, positions);
			hiddenEdges = embedder.HiddenEdges;

			INodeMap nextEdges = graph.CreateNodeMap();
			INodeMap previousEdges = graph.CreateNodeMap();
			AssignOrderEdges(nextEdges, previousEdges, order);

			EdgeList firstPage = new EdgeList(embedder.FirstPage.GetEdgeCursor());
			EdgeList secondPage = new EdgeList(embedder.SecondPage.GetEdgeCursor());
			EmbedEdges(firstPage, secondPage, nextEdges, previousEdges, positions);

			graph.DisposeNodeMap(nextEdges);
			graph.DisposeNodeMap(previousEdges);

			embedding.CalculateFaces();
			// EmbedEdges leaves outerEdge null when startNode has no page edge and no predecessor
			// edge; the graph's first edge is then used.
			if (outerEdge == null)
			{
				outerEdge = graph.FirstEdge;
			}
			embedding.SetOuterFace(embedding.GetFace(outerEdge));

			calculated = true;
			PostProcess();
		}
		
		/// <summary> computes the node order and stores the position of each node.
		/// With randomization, several orders are tried and the one with the fewest hidden edges is kept.
		/// </summary>
		protected virtual NodeList AssignUpward(int[] positions, BookEmbedder embedder)
		{
			NodeList order = new NodeList();

			if (!randomization)
			{
				nodeOrdering.CalculateOrder(order);
			}
			else
			{
				NodeList bestOrder = null;
				int minCount = Int32.MaxValue;
				// Each run embeds its order, keeps a copy when it hides fewer edges than the best
				// so far, then unhides those edges so the next run sees the full graph. The loop
				// stops early once a run hides none. For example, with runs hiding 3, 1 and 0
				// edges, it stops after the third run and keeps that order.
				for (int run = 0; run < _optimizationRunNumber && minCount > 0; ++run)
				{
					nodeOrdering.CalculateOrder(order);

					int position = 1;
					for (NodeCursor nc = order.GetNodeCursor(); nc.Ok; nc.Next())
					{
						positions[nc.Node.Index] = position++;
					}

					embedder.Embed(order, positions);
					hiddenEdges = embedder.HiddenEdges;
					if (minCount > hiddenEdges.Count)
					{
						minCount = hiddenEdges.Count;
						// Copied because the same order list is passed to CalculateOrder again in
						// the next run.
						bestOrder = new NodeList();
						for (NodeCursor nc = order.GetNodeCursor(); nc.Ok; nc.Next())
						{
							bestOrder.Add(nc.Node);
						}
					}

					for (EdgeCursor ec = hiddenEdges.GetEdgeCursor(); ec.Ok; ec.Next())
					{
						graph.UnhideEdge(ec.Edge);
					}
				}
				order = bestOrder;
			}

			int index = 1;
			for (NodeCursor nc = order.GetNodeCursor(); nc.Ok; nc.Next())
			{
				positions[nc.Node.Index] = index++;
			}

			NodeCursor cursor = order.GetNodeCursor();
			cursor.ToFirst();
			firstNode = cursor.Node;
			cursor.ToLast();
			lastNode = cursor.Node;

			// startNode is the first node in the order with any edge; EmbedEdges takes the outer
			// edge from its rotation.
			for (cursor = order.GetNodeCursor(); cursor.Ok; cursor.Next())
			{
				Node node = cursor.Node;
				if (node.Degree != 0)
				{
					startNode = node;
					break;
				}
			}
			return order;
		}
		
		/// <summary>
		/// Stores for each node the edge to its successor and the edge to its predecessor in the order.
		/// </summary>
		protected virtual void  AssignOrderEdges(INodeMap nextEdges, INodeMap previousEdges, NodeList order)
		{
			// Clears both maps first, so nodes without a neighbouring edge read as null in
			// EmbedEdges.
			for (NodeCursor nc = order.GetNodeCursor(); nc.Ok; nc.Next())
			{
				Node node = nc.Node;
				nextEdges.Set(node, null);
				previousEdges.Set(node, null);
			}

			for (NodeCursor nc = order.GetNodeCursor(); nc.Ok; nc.Next())
			{
				Node node = nc.Node;
				ListCell cell = order.FindCell(node);
				for (EdgeCursor ec = node.GetEdgeCursor(); ec.Ok; ec.Next())
				{
					Edge edge = ec.Edge;
					// For the order a, b, c, b's edge to c becomes its next edge and its edge to a
					// its previous one. If several edges join the same pair, the last one visited
					// wins.
					if (node != order.Last && edge.Opposite(node) == order.SuccCell(cell).Info)
					{
						nextEdges.Set(node, edge);
					}
					else if (node != order.First && edge.Opposite(node) == order.PredCell(cell).Info)
					{
						previousEdges.Set(node, edge);
					}
				}
			}
		}
		
		/// <summary>
		/// Stores for each node the list of its edges on the given page.
		/// </summary>
		protected virtual void  DistributeEdges(EdgeList edges, INodeMap edgeLists)
		{
			// Each edge is added to the lists of both endpoints, and a list is created on first
			// use. A node with no edge on this page keeps a null entry, which EmbedEdges checks.
			for (EdgeCursor ec = edges.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				Edge edge = ec.Edge;
				Node source = edge.Source;
				Node target = edge.Target;

				if (edgeLists.Get(source) == null)
				{
					EdgeList sourceList = new EdgeList();
					sourceList.Add(edge);
					edgeLists.Set(source, sourceList);
				}
				else
				{
					((EdgeList)edgeLists.Get(source)).Add(edge);
				}

				if (edgeLists.Get(target) == null)
				{
					EdgeList targetList = new EdgeList();
					targetList.Add(edge);
					edgeLists.Set(target, targetList);
				}
				else
				{
					((EdgeList)edgeLists.Get(target)).Add(edge);
				}
			}
		}
		
		/// <summary>
		/// Sorts the edges around each node: the edge to the successor, the first page edges,
		/// the edge to the predecessor and the second page edges.
		/// </summary>
		protected virtual void  EmbedEdges(EdgeList firstPage, EdgeList secondPage, INodeMap nextEdges, INodeMap previousEdges, int[] positions)
		{
			INodeMap firstPageEdges = graph.CreateNodeMap();
			INodeMap secondPageEdges = graph.CreateNodeMap();
			DistributeEdges(firstPage, firstPageEdges);
			DistributeEdges(secondPage, secondPageEdges);

			// Must run before the loop below, which looks up reverses through
			// embedding.GetReverse.
			CreateReverseEdges();

			firstPageComparer.Positions = positions;
			secondPageComparer.Positions = positions;

			for (NodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				Node node = nc.Node;
				EdgeList order = new EdgeList();

				EdgeList upper = (EdgeList)firstPageEdges.Get(node);
				if (upper != null)
				{
					firstPageComparer.Center = node;
					upper.Sort(firstPageComparer);
				}

				EdgeList lower = (EdgeList)secondPageEdges.Get(node);
				if (lower != null)
				{
					secondPageComparer.Center = node;
					lower.Sort(secondPageComparer);
				}

				// For each node, the rotation lists the copy of each edge that starts at that
				// node: the edge itself or its reverse. The order is the next edge, the sorted
				// first-page edges, the previous edge and the sorted second-page edges.
				Edge edge = (Edge)nextEdges.Get(node);
				if (edge != null)
				{
					if (edge.Source == node)
						order.Add(edge);
					else
						order.Add(embedding.GetReverse(edge));
				}

				if (upper != null)
				{
					for (EdgeCursor ec = upper.GetEdgeCursor(); ec.Ok; ec.Next())
					{
						edge = ec.Edge;
						if (edge.Source == node)
							order.Add(edge);
						else
							order.Add(embedding.GetReverse(edge));

						// Takes the first entry of startNode's rotation, which is its next edge if
						// it has one.
						if (node == startNode && outerEdge == null)
							outerEdge = (Edge)order.First;
					}
				}

				edge = (Edge)previousEdges.Get(node);
				if (edge != null)
				{
					if (edge.Source == node)
						order.Add(edge);
					else
						order.Add(embedding.GetReverse(edge));

					if (node == startNode && outerEdge == null)
						outerEdge = (Edge)order.First;
				}

				if (lower != null)
				{
					for (EdgeCursor ec = lower.GetEdgeCursor(); ec.Ok; ec.Next())
					{
						edge = ec.Edge;
						if (edge.Source == node)
							order.Add(edge);
						else
							order.Add(embedding.GetReverse(edge));

						if (node == startNode && outerEdge == null)
							outerEdge = (Edge)order.First;
					}
				}

				edgeOrderComparer.Order = order;
				// Reorders the node's adjacency to match the positions in the list just built.
				node.SortAdjacentEdges(edgeOrderComparer);
			}

			graph.DisposeNodeMap(firstPageEdges);
			graph.DisposeNodeMap(secondPageEdges);
		}
		
		protected virtual void  CreateReverseEdges()
		{
			// The edges are copied into a list first, so the loop visits only edges that existed
			// before any reverse was created.
			EdgeList edges = new EdgeList(graph.GetEdgeCursor());
			for (EdgeCursor ec = edges.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				embedding.CreateReverse(ec.Edge);
			}
		}
		
		public virtual void  PostProcess()
		{
		}
		
		protected virtual void  PrintVertexOrder(int[] positions)
		{
			DebugLog.Trace(0, "VERTEX ORDER");
			for (NodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				Node v = nc.Node;
				DebugLog.Trace(0, "Node: " + v + " index: " + positions[v.Index]);
			}
		}
		
		protected virtual void  PrintEdgePartition(EdgeSequence setOne, EdgeSequence setTwo)
		{
			DebugLog.Trace(0, "EDGE PARTITION RESULT");
			DebugLog.Trace(0, "SET ONE");
			for (int i = 0; i < setOne.Count; ++i)
			{
				DebugLog.Trace(0, " edge: " + setOne.GetEdge(i));
			}

			DebugLog.Trace(0, "SET TWO");
			for (int i = 0; i < setTwo.Count; ++i)
			{
				DebugLog.Trace(0, " edge: " + setTwo.GetEdge(i));
			}

			DebugLog.Trace(0, "HIDDEN EDGES");
			for (EdgeCursor ec = hiddenEdges.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				DebugLog.Trace(0, " edge: " + ec.Edge);
			}
		}
		
		protected virtual void  CreateDebugLayout(EdgeList firstPage, EdgeList secondPage, int[] positions)
		{
			DebugLayout layout = new DebugLayout();

			for (NodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				Node v = nc.Node;
				NodeLayout nodeLayout = new NodeLayout();
				nodeLayout.SetSize(20d, 20d);
				// Nodes sit on one horizontal line, 40 units apart by position.
				double x = positions[v.Index] * 40;
				nodeLayout.SetLocation(x, 0d);
				layout.SetNodeLayout(v, nodeLayout);
			}

			for (EdgeCursor ec = firstPage.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				Edge edge = ec.Edge;
				EdgeLayout edgeLayout = new EdgeLayout();
				int span = positions[edge.Target.Index] - positions[edge.Source.Index];
				// The bend is placed above the line, midway along the span. For source position 2
				// and target 5, the span is 3, giving x = 80 + 60 + 10 = 150 and y = -60.
				edgeLayout.AddPoint(positions[edge.Source.Index] * 40 + span * 20 + 10, -span * 20);
				layout.SetEdgeLayout(edge, edgeLayout);
			}

			for (EdgeCursor ec = secondPage.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				Edge edge = ec.Edge;
				EdgeLayout edgeLayout = new EdgeLayout();
				int span = positions[edge.Target.Index] - positions[edge.Source.Index];
				// Same midpoint as the first page, but below the line.
				edgeLayout.AddPoint(positions[edge.Source.Index] * 40 + span * 20 + 10, span * 20);
				layout.SetEdgeLayout(edge, edgeLayout);
			}
		}
		
		protected virtual void  PrintIncidentEdges(INodeMap firstLists, INodeMap secondLists, IDataProvider incoming, IDataProvider outgoing)
		{
			DebugLog.Trace(0, "INCIDENT EDGES");
			for (NodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				Node v = nc.Node;
				DebugLog.Trace(0, " Node: " + v + " ->: " + outgoing.Get(v));
				DebugLog.Trace(0, " Node: " + v + " <-: " + incoming.Get(v));

				EdgeList list = (EdgeList)firstLists.Get(v);
				if (list != null)
				{
					for (EdgeCursor ec = list.GetEdgeCursor(); ec.Ok; ec.Next())
					{
						DebugLog.Trace(0, "  MIS1: Node: " + v + " Edge: " + ec.Edge);
					}
				}

				list = (EdgeList)secondLists.Get(v);
				if (list != null)
				{
					for (EdgeCursor ec = list.GetEdgeCursor(); ec.Ok; ec.Next())
					{
						DebugLog.Trace(0, "  MIS2: Node: " + v + " Edge: " + ec.Edge);
					}
				}
			}
		}


		/// <summary>
		/// Gives every edge weight 1, so the embedder treats all edges equally.
		/// </summary>
		private sealed class UnitEdgeWeights : DataProviderAdapter
		{
			public override int GetInt(object dataHolder)
			{
				return 1;
			}
		}

		public class FirstPageEdgeComparer : IComparer
		{
			internal Node center;
			internal int[] positions;

			public virtual int[] Positions
			{
				set
				{
					positions = value;
				}
			}

			public virtual Node Center
			{
				set
				{
					center = value;
				}
			}

			/// <summary>
			/// Neighbours on the same side of the center are sorted by descending position, and a
			/// left neighbour sorts before a right one. With the center at 5 and neighbours at 1,
			/// 3, 7 and 9, the result is 3, 1, 9, 7.
			/// </summary>
			public virtual int Compare(object e1, object e2)
			{
				Edge edge1 = (Edge)e1;
				Edge edge2 = (Edge)e2;
				int c = positions[center.Index];
				int p1 = positions[edge1.Opposite(center).Index];
				int p2 = positions[edge2.Opposite(center).Index];

				if ((p1 > c && p2 > c) || (p1 < c && p2 < c))
				{
					if (p1 > p2)
						return - 1;
					return p1 < p2 ? 1 : 0;
				}

				if (p1 > p2)
					return 1;
				return p1 < p2 ? - 1 : 0;
			}
		}

		public class SecondPageEdgeComparer : IComparer
		{
			internal Node center;
			internal int[] positions;

			public virtual Node Center
			{
				set
				{
					center = value;
				}
			}

			public virtual int[] Positions
			{
				set
				{
					positions = value;
				}
			}

			/// <summary>
			/// The mirror of the first-page order. Neighbours on the same side are sorted by
			/// ascending position, and a right neighbour sorts before a left one. With the center
			/// at 5 and neighbours at 1, 3, 7 and 9, the result is 7, 9, 1, 3.
			/// </summary>
			public virtual int Compare(object e1, object e2)
			{
				Edge edge1 = (Edge)e1;
				Edge edge2 = (Edge)e2;
				int c = positions[center.Index];
				int p1 = positions[edge1.Opposite(center).Index];
				int p2 = positions[edge2.Opposite(center).Index];

				if ((p1 > c && p2 > c) || (p1 < c && p2 < c))
				{
					if (p1 > p2)
						return 1;
					return p1 < p2 ? - 1 : 0;
				}

				if (p1 > p2)
					return - 1;
				return p1 < p2 ? 1 : 0;
			}
		}

		public class ListPositionComparer : IComparer
		{
			internal EdgeList order;

			public virtual EdgeList Order
			{
				set
				{
					order = value;
				}
			}

			public virtual int Compare(object e1, object e2)
			{
				Edge edge1 = (Edge)e1;
				Edge edge2 = (Edge)e2;
				// Each comparison searches the list linearly for both edges.
				return Comparers.Compare(order.IndexOf(edge1), order.IndexOf(edge2));
			}
		}
	}
}
