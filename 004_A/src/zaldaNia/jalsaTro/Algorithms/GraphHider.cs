using System;

namespace zaldaNia.jalsaTro.Algorithms
{
	/// <summary>
	/// Temporarily hides nodes and edges of a graph and restores them later.
	/// </summary>
	public class GraphHider {
		private Graph graph;
		protected EdgeList hiddenEdges;
		protected NodeList hiddenNodes;
		private bool fireGraphEvents = true;

		/// <summary>
		/// Creates a new hider for the given graph.
		/// </summary>
		public GraphHider( Graph graph ){
			this.graph = graph;
			hiddenEdges = new EdgeList();
			hiddenNodes = new NodeList();
		}

		/// <summary>
		/// Whether elements are hidden and restored without graph events.
		/// </summary>
		public virtual bool SilentMode {
			get {
				return !fireGraphEvents;
			}
			set {
				// The mode is read on every hide and restore, so it should not change while
				// elements are hidden; otherwise removed elements would be unhidden instead of
				// reinserted, or the reverse.
				fireGraphEvents = !value;
			}
		}

		/// <summary>
		/// Hides all nodes of the graph.
		/// </summary>
		public virtual void HideAll( ){
			INodeCursor nc = graph.GetNodeCursor();
			while (nc.Ok){
				Hide(nc.Node);
				nc.Next();
			}
		}

		/// <summary>
		/// Hides all edges of the graph.
		/// </summary>
		public virtual void HideEdges( ){
			IEdgeCursor ec = graph.GetEdgeCursor();
			while (ec.Ok){
				Hide(ec.Edge);
				ec.Next();
			}
		}

		/// <summary>
		/// Hides all self-loops of the graph.
		/// </summary>
		public virtual void HideSelfLoops( ){
			IEdgeCursor ec = graph.GetEdgeCursor();
			while (ec.Ok){
				if (ec.Edge.IsSelfLoop){
					Hide(ec.Edge);
				}
				ec.Next();
			}
		}

		/// <summary>
		/// Hides all self-loops and multiple edges of the graph.
		/// </summary>
		public virtual void HideSelfLoopsAndMultipleEdges( ){
			// Self-loops are hidden first, so the multi-edge pass only sees edges that join two
			// distinct nodes.
			HideSelfLoops();
			HideMultipleEdges();
		}

		/// <summary>
		/// Hides all but one edge between each pair of nodes.
		/// </summary>
		public virtual void HideMultipleEdges( ){
			// Maps each neighbour of the current node to the first edge kept towards it; a later
			// edge to the same neighbour is hidden.
			INodeMap lastEdge = graph.CreateNodeMap();
			INodeCursor nc = graph.GetNodeCursor();
			while (nc.Ok){
				Node node = nc.Node;
				IEdgeCursor ec = node.Edges();
				while (ec.Ok){
					Edge edge = ec.Edge;
					Node opposite = edge.Opposite(node);
					Edge previous = (Edge)lastEdge.Get(opposite);
					// A self-loop is listed twice for its node; this check keeps the edge from
					// hiding itself on the second visit.
					if (previous != edge){
						if (previous != null){
							Hide(edge);
						}else{
							lastEdge.Set(opposite, edge);
						}
					}
					ec.Next();
				}
				// Entries are cleared after each node, so the map is empty for the next node and
				// its neighbours start with no kept edge.
				IEdgeCursor resetCursor = node.Edges();
				while (resetCursor.Ok){
					lastEdge.Set(resetCursor.Edge.Opposite(node), null);
					resetCursor.Next();
				}
				nc.Next();
			}
			graph.DisposeNodeMap(lastEdge);
		}

		/// <summary>
		/// Restores all hidden nodes and edges.
		/// </summary>
		public virtual void UnhideAll( ){
			// Nodes go back first because an edge can only be restored once both of its end nodes
			// are in the graph.
			UnhideNodes();
			UnhideEdges();
		}

		/// <summary>
		/// Restores all hidden nodes.
		/// </summary>
		public virtual void UnhideNodes( ){
			while (!hiddenNodes.IsEmpty){
				Node node = hiddenNodes.PopNode();
				// Nodes already restored by a selective Unhide are skipped.
				if (!graph.Contains(node)){
					Restore(node);
				}
			}
		}

		/// <summary>
		/// Restores all hidden edges.
		/// </summary>
		public virtual void UnhideEdges( ){
			while (!hiddenEdges.IsEmpty){
				Edge edge = hiddenEdges.PopEdge();
				if (!graph.Contains(edge)){
					Restore(edge);
				}
			}
		}

		/// <summary>
		/// Hides the given node together with its adjacent edges.
		/// </summary>
		public virtual void Hide( Node node ){
			// The next edge is read before the current one is removed, because removal unlinks it
			// from the node's edge list.
			Edge edge = node.FirstInEdge;
			while (edge != null){
				Edge current = edge;
				edge = edge.NextInEdge;
				// Adjacent edges are recorded before the node, so they reappear only after
				// UnhideNodes has restored their end nodes.
				hiddenEdges.AddLast(current);
				if (!fireGraphEvents){
					graph.HideEdge(current);
				}else{
					graph.Remove(current);
				}
			}
			edge = node.FirstOutEdge;
			while (edge != null){
				Edge current = edge;
				edge = edge.NextOutEdge;
				hiddenEdges.AddLast(current);
				if (!fireGraphEvents){
					graph.HideEdge(current);
				}else{
					graph.Remove(current);
				}
			}
			hiddenNodes.AddLast(node);
			if (!fireGraphEvents){
				graph.HideNode(node);
			}else{
				graph.Remove(node);
			}
		}

		/// <summary>
		/// Hides the given edge.
		/// </summary>
		public virtual void Hide( Edge edge ){
			// This overload records the edge even when it is not in the graph; hiding it twice
			// records it twice.
			hiddenEdges.AddLast(edge);
			if (fireGraphEvents){
				graph.Remove(edge);
				return;
			}
			graph.HideEdge(edge);
		}

		/// <summary>
		/// Hides the edges of the given list.
		/// </summary>
		public virtual void Hide( EdgeList edges ){
			ListCell cell = edges.FirstCell;
			while (cell != null){
				Hide((Edge)cell.Info);
				cell = cell.Succ();
			}
		}

		/// <summary>
		/// Hides the nodes of the given list.
		/// </summary>
		public virtual void Hide( NodeList nodes ){
			ListCell cell = nodes.FirstCell;
			while (cell != null){
				Hide((Node)cell.Info);
				cell = cell.Succ();
			}
		}

		/// <summary>
		/// Hides the edges of the given cursor.
		/// </summary>
		public virtual void Hide( IEdgeCursor edges ){
			while (edges.Ok){
				Hide(edges.Edge);
				edges.Next();
			}
		}

		/// <summary>
		/// Hides the nodes of the given cursor.
		/// </summary>
		public virtual void Hide( INodeCursor nodes ){
			while (nodes.Ok){
				Hide(nodes.Node);
				nodes.Next();
			}
		}

		/// <summary>
		/// Hides the nodes and edges of the given cursor.
		/// </summary>
		public virtual void Hide( ICursor cursor ){
			while (cursor.Ok){
				object element = cursor.Current;
				if (element is Node){
					Hide((Node)element);
				}else if (element is Edge){
					Hide((Edge)element);
				}else{
					throw new InvalidCastException("Node or Edge expected");
				}
				cursor.Next();
			}
		}

		/// <summary>
		/// Reinserts the given edges together with their end nodes, if these are not in the graph.
		/// </summary>
		public static void ReInsertEdges( Graph graph, IEdgeCursor edges ){
			// The cursor is rewound, so every edge it covers is processed whatever its current
			// position.
			edges.ToFirst();
			while (edges.Ok){
				Edge edge = edges.Edge;
				// End nodes are reinserted before the edge because an edge needs both end nodes in
				// the graph.
				if (!graph.Contains(edge.Source)){
					graph.ReInsert(edge.Source);
				}
				if (!graph.Contains(edge.Target)){
					graph.ReInsert(edge.Target);
				}
				if (!graph.Contains(edge)){
					graph.ReInsert(edge);
				}
				edges.Next();
			}
		}

		/// <summary>
		/// Removes the given edges and the end nodes that are left without edges.
		/// </summary>
		public static void RemoveEdgesAndIsolatedNodes( Graph graph, IEdgeCursor edges ){
			edges.ToFirst();
			while (edges.Ok){
				Edge edge = edges.Edge;
				if (graph.Contains(edge)){
					graph.Remove(edge);
				}
				// Degree is checked after the edge is removed; a node shared by several listed
				// edges is removed with the last of them.
				if (edge.Source.Degree == 0){
					graph.Remove(edge.Source);
				}
				if (!edge.IsSelfLoop && edge.Target.Degree == 0){
					graph.Remove(edge.Target);
				}
				edges.Next();
			}
		}

		/// <summary>
		/// The graph whose elements are hidden.
		/// </summary>
		public virtual Graph Graph {
			get {
				return graph;
			}
		}

		/// <summary>
		/// Puts the given edge back into the graph.
		/// </summary>
		protected virtual void Restore( Edge edge ){
			if (fireGraphEvents){
				graph.ReInsert(edge);
				return;
			}
			graph.UnhideEdge(edge);
		}

		/// <summary>
		/// Restores the given hidden edge.
		/// </summary>
		public virtual void Unhide( Edge edge ){
			// An edge whose graph is null is currently out of the graph and needs restoring; edges
			// already present are only dropped from the list.
			if (edge.Graph == null){
				Restore(edge);
			}
			hiddenEdges.Remove(edge);
		}

		/// <summary>
		/// Restores the hidden edges of the given list.
		/// </summary>
		public virtual void Unhide( EdgeList edges ){
			EdgeList restored = new EdgeList();
			for (ListCell cell = edges.FirstCell; cell != null; cell = cell.Succ()){
				Edge edge = (Edge)cell.Info;
				if (edge.Graph == null){
					Restore(edge);
					restored.Add(edge);
				}
			}
			// The map is created after restoring, so the restored edges are included in EdgeCount
			// and have valid indices.
			IEdgeMap isRestored = Maps.CreateIndexEdgeMap(new bool[graph.EdgeCount]);
			for (ListCell cell = restored.FirstCell; cell != null; cell = cell.Succ()){
				isRestored.SetBool(cell.Info, true);
			}
			for (ListCell cell = hiddenEdges.FirstCell; cell != null; cell = cell.Succ()){
				Edge edge = (Edge)cell.Info;
				if (edge.Graph == graph && isRestored.GetBool(edge)){
					hiddenEdges.RemoveCell(cell);
				}
			}
		}

		/// <summary>
		/// Restores the hidden nodes of the given list and, if requested, the hidden edges
		/// between them and the nodes of the graph.
		/// </summary>
		public virtual void Unhide( NodeList nodes, bool unhideAdjacentEdges ){
			NodeList restored = new NodeList();
			for (ListCell cell = nodes.FirstCell; cell != null; cell = cell.Succ()){
				Node node = (Node)cell.Info;
				if (node.Graph == null){
					Restore(node);
					restored.Add(node);
				}
			}
			// Created after restoring, so NodeCount includes the restored nodes and their indices
			// fall within the array.
			INodeMap isRestored = Maps.CreateIndexNodeMap(new bool[graph.NodeCount]);
			for (ListCell cell = restored.FirstCell; cell != null; cell = cell.Succ()){
				isRestored.SetBool(cell.Info, true);
			}
			// Every hidden node now back in the graph is dropped from the list, including nodes
			// restored earlier by other means.
			for (ListCell cell = hiddenNodes.FirstCell; cell != null; cell = cell.Succ()){
				if (((Node)cell.Info).Graph == graph){
					hiddenNodes.RemoveCell(cell);
				}
			}
			if (unhideAdjacentEdges){
				for (ListCell cell = hiddenEdges.FirstCell; cell != null; cell = cell.Succ()){
					Edge edge = (Edge)cell.Info;
					// An edge is restored only when both end nodes are present and at least one of
					// them was restored by this call.
					if (edge.Source.Graph == graph && edge.Target.Graph == graph
						&& (isRestored.GetBool(edge.Target) || isRestored.GetBool(edge.Source))){
						hiddenEdges.RemoveCell(cell);
						Restore(edge);
					}
				}
			}
		}

		/// <summary>
		/// Restores the given hidden node and, if requested, the hidden edges between it and
		/// the nodes of the graph.
		/// </summary>
		public virtual void Unhide( Node node, bool unhideAdjacentEdges ){
			if (node.Graph == null){
				Restore(node);
			}
			hiddenNodes.Remove(node);
			if (unhideAdjacentEdges){
				for (ListCell cell = hiddenEdges.FirstCell; cell != null; cell = cell.Succ()){
					Edge edge = (Edge)cell.Info;
					// The other end must already be in the graph; edges to still-hidden nodes stay
					// hidden.
					if ((edge.Source == node && edge.Target.Graph == graph)
						|| (edge.Target == node && edge.Source.Graph == graph)){
						hiddenEdges.RemoveCell(cell);
						Restore(edge);
					}
				}
			}
		}

		/// <summary>
		/// Puts the given node back into the graph.
		/// </summary>
		protected virtual void Restore( Node node ){
			if (fireGraphEvents){
				graph.ReInsert(node);
				return;
			}
			graph.UnhideNode(node);
		}

		/// <summary>
		/// Returns a cursor over the hidden nodes.
		/// </summary>
		public virtual INodeCursor HiddenNodes( ){
			return hiddenNodes.Nodes();
		}

		/// <summary>
		/// Returns a cursor over the hidden edges.
		/// </summary>
		public virtual IEdgeCursor HiddenEdges( ){
			return hiddenEdges.Edges();
		}
	}
}
