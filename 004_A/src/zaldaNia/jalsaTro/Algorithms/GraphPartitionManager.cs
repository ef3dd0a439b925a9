using System;

namespace zaldaNia.jalsaTro.Algorithms
{
	/// <summary>
	/// Hides and restores the nodes and edges of a graph grouped into partitions by a partition id per node.
	/// </summary>
	public class GraphPartitionManager {
		private Graph graph;
		private IObjectList hiddenEdges;
		private IObjectList hiddenNodes;
		private IDataProvider partitionIds;
		private IMap partitions;
		private bool fireGraphEvents = true;

		/// <summary>
		/// Creates a new manager for the given graph and partition ids.
		/// </summary>
		public GraphPartitionManager( Graph graph, IDataProvider partitionIds ){
			this.graph = graph;
			this.hiddenEdges = new ObjectArrayList(graph.EdgeCount);
			hiddenNodes = new ObjectArrayList(graph.NodeCount);
			Initialize(partitionIds);
		}

		/// <summary>
		/// Stands in as the map key for nodes whose id is null, so all of them fall into a single
		/// partition.
		/// </summary>
		private static readonly object NullId = new object();

		/// <summary>
		/// Builds the partitions from the given partition ids.
		/// </summary>
		public virtual void Initialize( IDataProvider partitionIds ){
			partitions = new HashMap();
			this.partitionIds = partitionIds;
			INodeCursor nc = graph.GetNodeCursor();
			while (nc.Ok){
				Node node = nc.Node;
				object id = partitionIds.Get(node);
				Partition partition = (Partition)partitions.Get(id == null ? NullId : id);
				if (partition == null){
					partition = new Partition();
					partitions.Put(id == null ? NullId : id, partition);
				}
				partition.Nodes.Add(node);
				for (Edge edge = node.FirstInEdge; edge != null; edge = edge.NextInEdge){
					object sourceId = partitionIds.Get(edge.Source);
					// A reference match or Equals marks the source as belonging to this partition;
					// only edges from other partitions are added here.
					if (sourceId != id){
						if (sourceId == null || !sourceId.Equals(id)){
							partition.InterEdges.Add(edge);
						}
					}
				}
				// Intra edges are collected only from out-edges, so each is stored once, in its
				// source's partition. Inter edges are stored with both end partitions.
				for (Edge edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge){
					object targetId = partitionIds.Get(edge.Target);
					// Ids are compared first by reference, which also covers two null ids, then
					// with Equals.
					if (targetId == id || targetId != null && targetId.Equals(id)){
						partition.IntraEdges.Add(edge);
					}else{
						partition.InterEdges.Add(edge);
					}
				}
				nc.Next();
			}
		}

		/// <summary>
		/// Hides the nodes of the given partition.
		/// </summary>
		public virtual void HidePartition( object id ){
			Partition partition = (Partition)partitions.Get(id == null ? NullId : id);
			if (partition != null){
				// Hide skips nodes that are not in the graph, so hiding a partition twice records
				// nothing new.
				for (int i = partition.Nodes.Count - 1; i >= 0; i--){
					Hide((Node)partition.Nodes.Get(i));
				}
			}
		}

		/// <summary>
		/// Restores the nodes and edges of the given partition, and the edges to other partitions
		/// whose end nodes are both in the graph.
		/// </summary>
		public virtual void UnhidePartition( object id ){
			Partition partition = (Partition)partitions.Get(id == null ? NullId : id);
			if (partition == null){
				return;
			}
			// Nodes are restored before edges because each edge needs both end nodes in the graph.
			for (int i = partition.Nodes.Count - 1; i >= 0; i--){
				Node node = (Node)partition.Nodes.Get(i);
				if (!graph.Contains(node)){
					Restore(node);
				}
			}
			for (int i = partition.IntraEdges.Count - 1; i >= 0; i--){
				Edge edge = (Edge)partition.IntraEdges.Get(i);
				if (!graph.Contains(edge)){
					Restore(edge);
				}
			}
			for (int i = partition.InterEdges.Count - 1; i >= 0; i--){
				Edge edge = (Edge)partition.InterEdges.Get(i);
				// An edge to another partition comes back only while that partition's end node is
				// present; the rest stay hidden until their other end returns.
				if (graph.Contains(edge.Source) && graph.Contains(edge.Target) && !graph.Contains(edge)){
					Restore(edge);
				}
			}
		}

		/// <summary>
		/// Hides all nodes of other partitions and restores the nodes and edges of the given partition.
		/// </summary>
		public virtual void DisplayPartition( object id ){
			INodeCursor nc = graph.GetNodeCursor();
			while (nc.Ok){
				Node node = nc.Node;
				object nodeId = partitionIds.Get(node);
				// Uses the same id comparison as Initialize, so nodes with a null id count as part
				// of a null-id partition.
				if (nodeId != id && (id == null || !id.Equals(nodeId))){
					// Hiding a node also hides its edges into the shown partition. Those inter
					// edges are not restored below, so the partition is shown alone.
					Hide(node);
				}
				nc.Next();
			}
			Partition partition = (Partition)partitions.Get(id == null ? NullId : id);
			// If no partition has this id, every node ends up hidden.
			if (partition == null){
				return;
			}
			for (int i = partition.Nodes.Count - 1; i >= 0; i--){
				Node node = (Node)partition.Nodes.Get(i);
				if (!graph.Contains(node)){
					Restore(node);
				}
			}
			for (int i = partition.IntraEdges.Count - 1; i >= 0; i--){
				Edge edge = (Edge)partition.IntraEdges.Get(i);
				if (!graph.Contains(edge)){
					Restore(edge);
				}
			}
		}

		/// <summary>
		/// Whether elements are hidden and restored without graph events.
		/// </summary>
		public virtual bool SilentMode {
			get {
				return !fireGraphEvents;
			}
			set {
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
			HideSelfLoops();
			HideMultipleEdges();
		}

		/// <summary>
		/// Hides all but one edge between each pair of nodes.
		/// </summary>
		public virtual void HideMultipleEdges( ){
			INodeMap lastEdge = graph.CreateNodeMap();
			INodeCursor nc = graph.GetNodeCursor();
			while (nc.Ok){
				Node node = nc.Node;
				IEdgeCursor ec = node.Edges();
				while (ec.Ok){
					Edge edge = ec.Edge;
					Node opposite = edge.Opposite(node);
					Edge previous = (Edge)lastEdge.Get(opposite);
					if (previous != edge){
						if (previous != null){
							Hide(edge);
						}else{
							lastEdge.Set(opposite, edge);
						}
					}
					ec.Next();
				}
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
			UnhideNodes();
			UnhideEdges();
		}

		/// <summary>
		/// Restores all hidden nodes.
		/// </summary>
		public virtual void UnhideNodes( ){
			// Nodes are restored before edges are handled in UnhideEdges, so every end node is
			// present first.
			for (int i = hiddenNodes.Count - 1; i >= 0; i--){
				Node node = (Node)hiddenNodes.Get(i);
				if (!graph.Contains(node)){
					Restore(node);
				}
			}
			// The list is cleared only after the loop, because the loop reads it by index.
			hiddenNodes.Clear();
		}

		/// <summary>
		/// Restores all hidden edges.
		/// </summary>
		public virtual void UnhideEdges( ){
			for (int i = hiddenEdges.Count - 1; i >= 0; i--){
				Edge edge = (Edge)hiddenEdges.Get(i);
				if (!graph.Contains(edge)){
					Restore(edge);
				}
			}
			hiddenEdges.Clear();
		}

		/// <summary>
		/// Hides the given node together with its adjacent edges.
		/// </summary>
		public virtual void Hide( Node node ){
			// Elements not in the graph are ignored, so they are never recorded twice and never
			// hidden a second time.
			if (!graph.Contains(node)){
				return;
			}
			Edge edge = node.FirstInEdge;
			while (edge != null){
				Edge current = edge;
				// The next edge is read before the current one is removed, because removal unlinks
				// it from the node's list.
				edge = edge.NextInEdge;
				hiddenEdges.Add(current);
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
				hiddenEdges.Add(current);
				if (!fireGraphEvents){
					graph.HideEdge(current);
				}else{
					graph.Remove(current);
				}
			}
			hiddenNodes.Add(node);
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
			// Elements already hidden, for example along with their end node, are ignored and not
			// recorded again.
			if (!graph.Contains(edge)){
				return;
			}
			hiddenEdges.Add(edge);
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
		/// The graph whose elements are managed.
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
		/// Puts the given node back into the graph.
		/// </summary>
		protected virtual void Restore( Node node ){
			if (fireGraphEvents){
				graph.ReInsert(node);
				return;
			}
			graph.UnhideNode(node);
		}

		internal sealed class Partition {
			internal IObjectList Nodes;
			internal IObjectList IntraEdges;
			internal IObjectList InterEdges;

			public Partition( ){
				// The starting capacities only size the lists; the lists grow as nodes and edges
				// are added.
				Nodes = new ObjectArrayList(32);
				IntraEdges = new ObjectArrayList(32);
				InterEdges = new ObjectArrayList(16);
			}
		}
	}
}
