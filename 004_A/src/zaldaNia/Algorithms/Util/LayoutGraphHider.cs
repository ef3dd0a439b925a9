using System;
using zaldaNia.Utils.Annotations;
using ArgumentException = System.ArgumentException;

namespace zaldaNia.Algorithms.Util
{
	/// <summary>
	/// Certain layout algorithms require a graph without self-loops and multiple edges.
	/// This class can be used to "hide" the edges that make a graph not simple.
	/// </summary>
	public class LayoutGraphHider
	{
		private Graph graph_ = null;
		protected EdgeList hiddenEdges = null;
		protected NodeList hiddenNodes = null;
		private bool fireGraphEvents_ = true;

		/// <summary>
		/// Instantiates a new LayoutGraphHider for the given graph.
		/// </summary>
		public LayoutGraphHider(Graph graph)
		{
			graph_ = graph;
			hiddenEdges = new EdgeList();
			hiddenNodes = new NodeList();
		}

		/// <summary>
		/// Returns whether this class's graph operations should fire GraphEvents.
		/// </summary>
		/// <summary>
		/// Sets whether this class's graph operations should fire GraphEvents.
		/// </summary>
		public virtual bool FireGraphEvents
		{
			// The property value is the inverse of the field: true here means the plain
			// RemoveEdge/RemoveNode path is used, false means graph_.Hide/Unhide is used.
			get { return !fireGraphEvents_; }
			set { fireGraphEvents_ = !value; }
		}

		/// <summary>
		/// Hides all nodes of the graph to which this instance is related.
		/// </summary>
		public virtual void HideAll()
		{
			INodeCursor nc = graph_.GetNodeCursor();
			while (nc.Ok)
			{
				Hide(nc.Node);
				nc.Next();
			}
		}

		/// <summary>
		/// Hides all edges of the graph to which this instance is related.
		/// </summary>
		public virtual void HideEdges()
		{
			IEdgeCursor ec = graph_.GetEdgeCursor();
			while (ec.Ok)
			{
				Hide(ec.Edge);
				ec.Next();
			}
		}

		/// <summary>
		/// Hides all self-loops of the graph to which this instance is related.
		/// </summary>
		public virtual void HideSelfLoops()
		{
			IEdgeCursor ec = graph_.GetEdgeCursor();
			while (ec.Ok)
			{
				if (ec.Edge.SelfLoop)
				{
					Hide(ec.Edge);
				}

				ec.Next();
			}
		}

		/// <summary>
		/// Hides all self-loops and all but one edge between any two nodes of the graph to which this instance is related.
		/// </summary>
		public virtual void SimplifyGraph()
		{
			HideSelfLoops();
			HideMultipleEdges();
		}

		/// <summary>
		/// Hides all but one edge between any two nodes of the graph to which this instance is related
		/// </summary>
		public virtual void HideMultipleEdges()
		{
			// Maps each neighbour of the current node to the first edge seen towards it; any later
			// edge to the same neighbour is hidden, so one edge per node pair remains. Self-loops
			// are not special-cased, so calling HideSelfLoops first, as SimplifyGraph does, keeps
			// them out of this map.
			INodeMap map = graph_.CreateNodeMap();
			INodeCursor nc = graph_.GetNodeCursor();
			while (nc.Ok)
			{
				Node v = nc.Node;
				IEdgeCursor ec = v.GetEdgeCursor();
				while (ec.Ok)
				{
					Edge e = ec.Edge;
					Node opp = e.Opposite(v);
					Edge e2 = (Edge) map.Get(opp);
					// An edge already stored for this neighbour is skipped rather than hidden, so
					// only later parallel edges are removed.
					if ((e2 != e))
					{
						if ((e2 == null))
						{
							map.Set(opp, e);
						}
						else
						{
							Hide(e);
						}
					}

					ec.Next();
				}

				// Resets the map entries touched for this node so the next node starts with an
				// empty map; this walks only v's remaining edges, which keeps the cost at the
				// node's degree instead of clearing the whole map.
				IEdgeCursor ec2 = v.GetEdgeCursor();
				while (ec2.Ok)
				{
					Node oppp = ec2.Edge.Opposite(v);
					map.Set(oppp, null);
					ec2.Next();
				}

				nc.Next();
			}

			graph_.DisposeNodeMap(map);
		}

		/// <summary>
		/// Unhides all nodes and edges hidden by this graph hider.
		/// </summary>
		public virtual void UnhideAll()
		{
			// Nodes must come back before edges, because an edge can only be reinserted once both
			// its end nodes are in the graph again.
			UnhideNodes();
			UnhideEdges();
		}

		/// <summary>
		/// Unhides all nodes hidden by this graph hider.
		/// </summary>
		public virtual void UnhideNodes()
		{
			while (!hiddenNodes.IsEmpty())
			{
				Node v = hiddenNodes.PopNode();
				// Elements already back in the graph, for example through a direct call on the
				// graph, are popped but not reinserted a second time.
				if (!graph_.Contains(v))
				{
					Unhide(v);
				}
			}
		}

		/// <summary>
		/// Unhides all Edges hidden by this graph hider.
		/// </summary>
		public virtual void UnhideEdges()
		{
			while (!hiddenEdges.IsEmpty())
			{
				Edge e = hiddenEdges.PopEdge();
				if (!graph_.Contains(e))
				{
					Unhide(e);
				}
			}
		}

		/// <summary>
		/// Hides the specified node including all its incident edges.
		/// </summary>
		/// <param name="node">the node that should be hidden</param>
		public virtual void Hide([NotNull] Node node)
		{
			// Edges are removed before the node itself, each pushed onto hiddenEdges so they can
			// be restored after the node is back.
			Edge edge;
			Edge e = node.FirstInEdge;
			while (e != null)
			{
				edge = e;
				// The successor is read before the edge is removed, since removal detaches the
				// edge from the node's incidence list.
				e = e.NextInEdge;
				hiddenEdges.Push(edge);
				if (fireGraphEvents_)
				{
					graph_.Hide(edge);
				}
				else
				{
					graph_.RemoveEdge(edge);
				}
			}

			e = node.FirstOutEdge;
			while (e != null)
			{
				edge = e;
				e = e.NextOutEdge;
				hiddenEdges.Push(edge);
				if (fireGraphEvents_)
				{
					graph_.Hide(edge);
				}
				else
				{
					graph_.RemoveEdge(edge);
				}
			}

			hiddenNodes.Push(node);
			if (fireGraphEvents_)
			{
				graph_.Hide(node);
			}
			else
			{
				graph_.RemoveNode(node);
			}
		}

		/// <summary>
		/// Hides the specified edge.
		/// </summary>
		/// <param name="edge">the edge which should be hidden</param>
		public virtual void Hide([NotNull] Edge edge)
		{
			hiddenEdges.Push(edge);
			if (fireGraphEvents_)
			{
				graph_.Hide(edge);
			}
			else
			{
				graph_.RemoveEdge(edge);
			}
		}

		/// <summary>
		/// Hides each edge in the given EdgeList.
		/// </summary>
		/// <param name="edges">the list of edges which should be hidden</param>
		public virtual void Hide([NotNull] EdgeList edges)
		{
			for (ListCell cell = edges.FirstCell; cell != null; cell = cell.Succ())
			{
				Hide((Edge) cell.Info);
			}
		}

		/// <summary>
		/// Hides each node in the given NodeList.
		/// </summary>
		/// <param name="nodes">the list of nodes which should be hidden</param>
		public virtual void Hide([NotNull] NodeList nodes)
		{
			for (ListCell cell = nodes.FirstCell; cell != null; cell = cell.Succ())
			{
				Hide((Node) cell.Info);
			}
		}

		public virtual void Hide(IEdgeCursor edges)
		{
			while (edges.Ok)
			{
				Hide(edges.Edge);
				edges.Next();
			}
		}

		public virtual void Hide(INodeCursor nodes)
		{
			while (nodes.Ok)
			{
				Hide(nodes.Node);
				nodes.Next();
			}
		}

		/// <summary>
		/// Accepts a mix of nodes and edges; any other element throws ArgumentException, leaving
		/// everything hidden before that point hidden.
		/// </summary>
		public virtual void Hide(ICursor cursor)
		{
			while (cursor.Ok)
			{
				object obj = cursor.Current;
				if (obj is Node)
				{
					Hide((Node) obj);
				}
				else if (obj is Edge)
				{
					Hide((Edge) obj);
				}
				else
				{
					throw new ArgumentException("Node or Edge expected");
				}

				cursor.Next();
			}
		}

		/// <summary>
		/// Unhides the bipartite (sub)graph defined by the given EdgeCursor.
		/// </summary>
		/// <remarks>
		/// This method unhides all nodes and edges that are incident to any of the given hidden edges.<br/>
		/// </remarks>
		/// <param name="graph">The graph whose elements should be unhidden.</param>
		/// <param name="edges">The bipartite subgraph which should be unhidden.</param>
		public static void UnhideSubgraph(Graph graph, IEdgeCursor edges)
		{
			// Rewinds the cursor first, so the whole cursor is processed whatever its current
			// position.
			edges.ToFirst();
			while (edges.Ok)
			{
				Edge e = edges.Edge;
				// End nodes are restored before the edge so that the edge has nodes to attach to.
				if (!graph.Contains(e.Source))
				{
					graph.Unhide(e.Source);
				}

				if (!graph.Contains(e.Target))
				{
					graph.Unhide(e.Target);
				}

				if (!graph.Contains(e))
				{
					graph.Unhide(e);
				}

				edges.Next();
			}
		}

		/// <summary>
		/// Hides the bipartite (sub)graph defined by the given EdgeCursor.
		/// </summary>
		/// <remarks>
		/// This method hides all nodes and edges that are incident only to edges of the given bipartite subgraph.<br/>
		/// </remarks>
		public static void HideSubgraph(Graph graph, IEdgeCursor edges)
		{
			edges.ToFirst();
			while (edges.Ok)
			{
				Edge e = edges.Edge;
				// Edges hidden earlier in the same pass are skipped; an end node is hidden only
				// once its degree drops to zero, so nodes still joined to other visible edges stay
				// in the graph.
				if (graph.Contains(e))
				{
					graph.Hide(e);
				}

				if (e.Source.Degree == 0)
				{
					graph.Hide(e.Source);
				}

				if (e.Target.Degree == 0)
				{
					graph.Hide(e.Target);
				}

				edges.Next();
			}
		}

		public virtual Graph Graph => graph_;

		/// <summary>
		/// Unhides the edge.
		/// </summary>
		/// <remarks>
		/// This implementation only reinserts the edge into the graph; the internal
		/// lists of hidden elements are left unchanged.
		/// </remarks>
		/// <param name="edge">The edge which should be unhidden.</param>
		protected virtual void Unhide([NotNull] Edge edge)
		{
			if (fireGraphEvents_)
			{
				graph_.Unhide(edge);
			}
			else
			{
				graph_.ReInsertEdge(edge);
			}
		}

		/// <summary>
		/// Unhides a specified edge.
		/// </summary>
		/// <remarks>
		/// <p>
		/// The edge will be unhidden by the graph and will removed from the internal list of
		/// hidden edges.
		/// </p>
		/// </remarks>
		/// <param name="edge">the edge to be unhidden</param>
		public virtual void UnhideEdge(Edge edge)
		{
			// A null Graph marks an edge that is currently outside the graph; only such an edge is
			// reinserted, but it is removed from hiddenEdges either way.
			if (edge.Graph == null)
			{
				Unhide(edge);
			}

			hiddenEdges.Remove(edge);
		}

		/// <summary>
		/// Unhides the given edges.
		/// </summary>
		/// <param name="edges">
		/// The edges that should be unhidden. An edge will be ignored by
		/// this method if it is not hidden.
		/// </param>
		public virtual void UnhideEdges(EdgeList edges)
		{
			EdgeList es = new EdgeList();
			for (ListCell cell = edges.FirstCell; cell != null; cell = cell.Succ())
			{
				Edge e = (Edge) cell.Info;
				if (e.Graph == null)
				{
					Unhide(e);
					es.Add(e);
				}
			}

			// The bool array has one slot per visible edge, since graph_.E is read after the given
			// edges have been reinserted; it is indexed by edge index.
			IEdgeMap edgeMap = Maps.CreateIndexEdgeMap(new bool[graph_.E]);
			for (ListCell cell2 = es.FirstCell; cell2 != null; cell2 = cell2.Succ())
			{
				edgeMap.SetBool(cell2.Info, true);
			}

			for (ListCell cell3 = hiddenEdges.FirstCell; cell3 != null; cell3 = cell3.Succ())
			{
				Edge e2 = (Edge) cell3.Info;
				// Only list entries that are back in this graph are checked against the map, so
				// entries that are still hidden stay in the list.
				if (e2.Graph == graph_ && edgeMap.GetBool(e2))
				{
					hiddenEdges.RemoveCell(cell3);
				}
			}
		}

		/// <summary>
		/// Unhides the given nodes.
		/// </summary>
		/// <param name="nodes">
		/// The nodes that should be unhidden. A node will be ignored by
		/// this method if it is not hidden.
		/// </param>
		/// <param name="unhideAdjacentEdges">
		/// True if all edges which are adjacent to any of the given nodes
		/// and which are currently hidden should also be unhidden. False otherwise.
		/// </param>
		public virtual void UnhideNodes(NodeList nodes, bool unhideAdjacentEdges)
		{
			NodeList ns = new NodeList();
			for (ListCell cell = nodes.FirstCell; cell != null; cell = cell.Succ())
			{
				Node v = (Node) cell.Info;
				if (v.Graph == null)
				{
					Unhide(v);
					ns.Add(v);
				}
			}

			// Sized from graph_.N after the given nodes have been reinserted, so every unhidden
			// node has a slot in the index map.
			INodeMap nodeMap = Maps.CreateIndexNodeMap(new bool[graph_.N]);
			for (ListCell cell2 = ns.FirstCell; cell2 != null; cell2 = cell2.Succ())
			{
				nodeMap.SetBool(cell2.Info, true);
			}

			// Every hidden-list entry whose node is now in the graph is dropped, not only those in
			// the given list.
			for (ListCell cell3 = hiddenNodes.FirstCell; cell3 != null; cell3 = cell3.Succ())
			{
				Node v2 = (Node) cell3.Info;
				if (v2.Graph == graph_)
				{
					hiddenNodes.RemoveCell(cell3);
				}
			}

			if (unhideAdjacentEdges)
			{
				for (ListCell cell5 = hiddenEdges.FirstCell; cell5 != null; cell5 = cell5.Succ())
				{
					Edge e = (Edge) cell5.Info;
					// An edge is restored only when both of its end nodes are in the graph and at
					// least one of them was unhidden by this call.
					if ((e.Source.Graph == graph_ && e.Target.Graph == graph_) && (nodeMap.GetBool(e.Target) || nodeMap.GetBool(e.Source)))
					{
						hiddenEdges.RemoveCell(cell5);
						Unhide(e);
					}
				}
			}
		}

		/// <summary>
		/// Unhides a given node and all hidden edges which are adjacent to it.
		/// </summary>
		/// <remarks>
		/// <p>
		/// The node will be unhidden by the graph and will removed from the internal
		/// list of hidden nodes.
		/// </p> <p>
		/// If <code>unhideAdjacentEdges</code> is true all edges will be unhidden by
		/// the graph and removed fro the internal list of hidden edges, if they are
		/// adjacent to the node and their other end node is in the graph.
		/// </p>
		/// </remarks>
		/// <param name="node">the node to be unhidden</param>
		/// <param name="unhideAdjacentEdges">unhides all edges adjacent to <code>node</code> if true</param>
		public virtual void UnhideNode(Node node, bool unhideAdjacentEdges)
		{
			// Only a node that is outside the graph is reinserted; the list entry is removed in
			// either case.
			if (node.Graph == null)
			{
				Unhide(node);
			}

			hiddenNodes.Remove(node);
			if (unhideAdjacentEdges)
			{
				for (ListCell cell = hiddenEdges.FirstCell; cell != null; cell = cell.Succ())
				{
					Edge e = (Edge) cell.Info;
					// A hidden edge is restored only if this node is one end and the other end is
					// already in the graph; edges whose other end is still hidden stay in
					// hiddenEdges.
					if ((e.Source == node && e.Target.Graph == graph_) || (e.Target == node && e.Source.Graph == graph_))
					{
						hiddenEdges.RemoveCell(cell);
						Unhide(e);
					}
				}
			}
		}

		/// <summary>
		/// Unhides the node.
		/// </summary>
		/// <remarks>
		/// This implementation only reinserts the node into the graph; the internal
		/// lists of hidden elements are left unchanged.
		/// </remarks>
		/// <param name="node">The node which should be unhidden.</param>
		protected virtual void Unhide([NotNull] Node node)
		{
			if (fireGraphEvents_)
			{
				graph_.Unhide(node);
			}
			else
			{
				graph_.ReInsertNode(node);
			}
		}

		/// <summary>
		/// Returns a NodeCursor which contains all hidden nodes.
		/// </summary>
		/// <returns>All hidden nodes.</returns>
		public virtual INodeCursor GetHiddenNodeCursor()
		{
			// The cursor reflects the internal list, which can hold elements that were later
			// reinserted directly through the graph.
			return hiddenNodes.Nodes();
		}

		/// <summary>
		/// Returns an EdgeCursor which contains all hidden edges.
		/// </summary>
		/// <returns>All hidden edges.</returns>
		public virtual IEdgeCursor GetHiddenEdgeCursor()
		{
			return hiddenEdges.Edges();
		}
	}
}
