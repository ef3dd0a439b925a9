/*
 * Groups a graph's nodes into partitions by the value a data provider gives each node, then hides
 * and restores nodes and edges singly, by partition or in bulk. InitPartitions fills one bucket
 * per id with that partition's nodes, the edges inside it and the edges that leave it, and the
 * partition methods walk these buckets. Every hide passes through Hide(Node) or Hide(Edge), which
 * records the element in hiddenNodes or hiddenEdges before concealing or removing it. UnhideAll
 * later walks those lists backwards to restore them. The buckets stay as InitPartitions built
 * them, so it must run again if node ids change.
 */
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Utils.Annotations;

namespace zaldaNia.Algorithms.Util
{

	/// <summary>
	/// Allows to partition a graph into subsets and shows or hides a certain partition element.
	/// </summary>
	/// <remarks>
	/// A partition of a graph is defined by a data provider
	/// that maps a partition id to each node of some graph.
	/// </remarks>
	public class GraphPartitionManager
	{
		/// <summary>
		/// Bucket key used for nodes whose id is null, so that they share one bucket under a
		/// non-null key.
		/// </summary>
		static readonly object VACANT = new object();
		private Graph graph;
		private IList<object> hiddenEdges;
		private IList<object> hiddenNodes;
		private IDataProvider partitionId;
		private IDictionary<object, object> partitions;
		/// <summary>
		/// When true, elements are hidden and unhidden through the graph; when false, they are
		/// removed and reinserted instead.
		/// </summary>
		bool concealElements = true; 

		/// <summary>
		/// Initializes this partition manager for a specified graph and a certain partitioning.
		/// </summary>
		/// <param name="graph">The graph to be partitioned.</param>
		/// <param name="partitionId">The data provider that maps an id to each node of the
		/// given graph.</param>
		public GraphPartitionManager(Graph graph, IDataProvider partitionId)
		{
			this.graph = graph;
			// Both lists start with room for the graph's current edge and node counts.
			hiddenEdges = new ObjectArrayList(graph.E);
			hiddenNodes = new ObjectArrayList(graph.N);
			InitPartitions(partitionId);
		}

		/// <summary>
		/// Partitions the graph according to the given data provider that
		/// maps a partition id to each node of the graph.
		/// </summary>
		public virtual void InitPartitions(IDataProvider partitionId)
		{
			partitions = new HashMap();
			this.partitionId = partitionId;
			for(var nc = graph.GetNodeCursor();nc.Ok;nc.Next())
			{
				var v = nc.Node;
				var id = partitionId.Get(v);
				// A null bucket here means this id has not been seen yet.
				var data = (PartitionBucket)partitions[id==null?VACANT:id];
				if(data == null)
				{
					data = new PartitionBucket();
					partitions[id==null?VACANT:id] = data;
				}
				data.nodes.Add(v);

				// In-edges only add crossing edges. Internal edges are taken from the out-edge
				// loop alone, so each lands in internalEdges once. A crossing edge a->b with ids 1
				// and 2 goes into bucket 2 from b's in-edges and into bucket 1 from a's out-edges.
				for(var e = v.FirstInEdge;e!=null;e=e.NextInEdge)
				{
					var o = partitionId.Get(e.Source);
					// The reference test comes first, so two null ids match. Equals then catches
					// equal values held in different objects, such as separately boxed numbers.
					if(o != id)
					{
						if(o==null || !o.Equals(id))
						{
							data.crossingEdges.Add(e);
						}
					}
				}
				for(var e = v.FirstOutEdge;e!=null;e=e.NextOutEdge)
				{
					var o = partitionId.Get(e.Target);
					if(o != id)
					{
						if(o==null || !o.Equals(id))
						{
                            data.crossingEdges.Add(e);
							continue;
						}
					}
					data.internalEdges.Add(e);
				}
			}
		}

		/// Warning: O(n)-method !
		public virtual void HidePartition(object partitionId)
		{
			// Hiding a node also hides all its edges, so no edge loop is needed. An unknown id
			// does nothing.
			var data = (PartitionBucket)partitions[((partitionId==null)?VACANT:partitionId)];
			if(data != null)
			{
				for(int i = data.nodes.Count - 1;i >= 0;--i)
				{
					var n = (Node)data.nodes[i];
					Hide(n);
				}
			}
		}

		/// Warning: O(n)-method !
		public virtual void UnhidePartition(object partitionId)
		{
			var data = (PartitionBucket)partitions[((partitionId==null)?VACANT:partitionId)];
			if(data != null)
			{
				for(int i = data.nodes.Count - 1;i >= 0;--i)
				{
					var n = (Node)data.nodes[i];
					// Nodes still in the graph are skipped, so each is unhidden at most once.
					if(!graph.Contains(n))
					{
						Unhide(n);
					}
				}
				for(int i = data.internalEdges.Count - 1;i >= 0;--i)
				{
					var n = (Edge)data.internalEdges[i];
					if(!graph.Contains(n))
					{
						Unhide(n);
					}
				}
				// A crossing edge returns only when both endpoints are visible, so an edge into a
				// still-hidden partition stays hidden.
				for(int i = data.crossingEdges.Count - 1;i >= 0;--i)
				{
					var e = (Edge)data.crossingEdges[i];
					if(graph.Contains(e.Source) && graph.Contains(e.Target) && !graph.Contains(e))
					{
						Unhide(e);
					}
				}
			}
		}

		/// Warning: O(n)-method !
		public virtual void DisplayPartition(object partitionId)
		{
			// Every visible node with another id is hidden, together with its edges. Crossing
			// edges are not restored below, so the shown partition keeps only its internal edges.
			for(var nc = graph.GetNodeCursor();nc.Ok;nc.Next())
			{
				var v = nc.Node;
				var o = this.partitionId.Get(v);
				if(o != partitionId)
				{
					if(partitionId==null || !partitionId.Equals(o))
					{
						Hide(v);
						continue;
					}
				}
			}
			var data = (PartitionBucket)partitions[((partitionId==null)?VACANT:partitionId)];
			if(data != null)
			{
				for(int i = data.nodes.Count - 1;i >= 0;--i)
				{
					var n = (Node)data.nodes[i];
					if(!graph.Contains(n))
					{
						Unhide(n);
					}
				}
				for(int i = data.internalEdges.Count - 1;i >= 0;--i)
				{
					var e = (Edge)data.internalEdges[i];
					if(!graph.Contains(e))
					{
						Unhide(e);
					}
				}
			}
		}

		public virtual void HideAll()
		{
			for(var nc = graph.GetNodeCursor();nc.Ok;nc.Next())
			{
				Hide(nc.Node);
			}
		}

		public virtual void HideEdges()
		{
			for(var ec = graph.GetEdgeCursor();ec.Ok;ec.Next())
			{
				Hide(ec.Edge);
			}
		}

		public virtual void HideSelfLoops()
		{
			for(var ec = graph.GetEdgeCursor();ec.Ok;ec.Next())
			{
				var e = ec.Edge;
				if(e.SelfLoop)
				{
					Hide(e);
				}
			}
		}

		public virtual void SimplifyGraph()
		{
			HideSelfLoops();
			HideMultipleEdges();
		}

		public virtual void HideMultipleEdges()
		{
			// For each node v, the map holds, per neighbour, the first edge from v seen to it. A
			// later edge to the same neighbour is hidden: with edges e1 and e2 from v to w, e1 is
			// stored and e2 is hidden. The e2!=e test skips an edge that is met again. The second
			// loop clears the entries before the next node.
			var nm = graph.CreateNodeMap();
			for(var nc = graph.GetNodeCursor();nc.Ok;nc.Next())
			{
				var v = nc.Node;
				for(var ec = v.GetEdgeCursor();ec.Ok;ec.Next())
				{
					var e = ec.Edge;
					var node = e.Opposite(v);
					var e2 = (Edge)nm.Get(node);
					if(e2!=e)
					{
						if(e2==null)
						{
							nm.Set(node,e);
						}
						else
						{
							Hide(e);
						}
					}
				}
				for(var ec = v.GetEdgeCursor();ec.Ok;ec.Next())
				{
					var w = ec.Edge.Opposite(v);
					nm.Set(w,null);
				}
			}
			graph.DisposeNodeMap(nm);
		}

		public virtual void UnhideAll()
		{
			// Nodes come back first, so restored edges find both endpoints in the graph.
			UnhideNodes();
			UnhideEdges();
		}

		public virtual void UnhideNodes()
		{
			// Walks the list from its end, undoing hides in reverse order.
			for(int i = hiddenNodes.Count - 1;i >= 0;--i)
			{
				var v = (Node)hiddenNodes[i];
				if(!graph.Contains(v))
				{
					Unhide(v);
				}
			}
			hiddenNodes.Clear();
		}

		public virtual void UnhideEdges()
		{
			for(int i = hiddenEdges.Count - 1;i >= 0;--i)
			{
				var e = (Edge)hiddenEdges[i];
				if(!graph.Contains(e))
				{
					Unhide(e);
				}
			}
			hiddenEdges.Clear();
		}

		public virtual void Hide([NotNull] Node node)
		{
			if(!graph.Contains(node))
			{
				return;
			}
			// The next edge is read before the current one is hidden or removed, so the walk does
			// not follow links of an edge that has just left the graph.
			var e = node.FirstInEdge;
			while(e != null)
			{
				var ef = e;
				e = e.NextInEdge;
				hiddenEdges.Add(ef);
				if(concealElements)
				{
					graph.Hide(ef);
				}
				else
				{
					graph.RemoveEdge(ef);
				}
			}
			e = node.FirstOutEdge;
			while(e != null)
			{
				var ef = e;
				e = e.NextOutEdge;
				hiddenEdges.Add(ef);
				if(concealElements)
				{
					graph.Hide(ef);
				}
				else
				{
					graph.RemoveEdge(ef);
				}
			}
			// The node is hidden only after all its edges.
			hiddenNodes.Add(node);
			if(concealElements)
			{
				graph.Hide(node);
			}
			else
			{
				graph.RemoveNode(node);
			}
		}

		public virtual void Hide([NotNull] Edge edge)
		{
			if(!graph.Contains(edge))
			{
				return;
			}
			hiddenEdges.Add(edge);
			if(concealElements)
			{
				graph.Hide(edge);
			}
			else
			{
				graph.RemoveEdge(edge);
			}
		}

		/// Warning: O(n) - method
		public virtual void Hide([NotNull] EdgeList edgeList)
		{
			for(var c = edgeList.FirstCell; c != null; c = c.Succ())
			{
				Hide((Edge) c.Info);
			}
		}

		/// Warning: O(n) - method
		public virtual void Hide([NotNull] NodeList nodeList)
		{
			for(var c = nodeList.FirstCell; c != null; c = c.Succ())
			{
				Hide((Node) c.Info);
			}
		}

		public virtual void Hide(IEdgeCursor edgeCursor)
		{
			for(;edgeCursor.Ok;edgeCursor.Next())
			{
				Hide(edgeCursor.Edge);
			}
		}
		
		public virtual void Hide(INodeCursor nodeCursor)
		{
			for(;nodeCursor.Ok;nodeCursor.Next())
			{
				Hide(nodeCursor.Node);
			}
		}
		
		public virtual void Hide(ICursor cursor)
		{
			for(;cursor.Ok;cursor.Next())
			{
				var item = cursor.Current;
				if(item is Node)
				{
					Hide((Node)item);
				}
				else if(item is Edge)
				{
					Hide((Edge)item);
				}
				else
				{
					// Items before a wrong one stay hidden when this throws.
					throw new System.ArgumentException("Node or Edge expected");
				}
			}
		}
		
		public virtual Graph Graph
		{
			get
			{
				return graph;
			}
		}

		protected virtual void Unhide([NotNull] Edge edge)
		{
			if(concealElements)
			{
				graph.Unhide(edge);
			}
			else
			{
				graph.ReInsertEdge(edge);
			}
		}

		protected virtual void Unhide([NotNull] Node node)
		{
			if(concealElements)
			{
				graph.Unhide(node);
			}
			else
			{
				graph.ReInsertNode(node);
			}
		}

		/// <summary>
		/// The nodes of one partition, its internal edges, and its crossing edges to other
		/// partitions.
		/// </summary>
		internal sealed class PartitionBucket
		{
			internal IList<object> crossingEdges;
			internal IList<object> internalEdges;
			internal IList<object> nodes;
			public PartitionBucket()
			{
				nodes = new ObjectArrayList(32);
				internalEdges = new ObjectArrayList(32);
				crossingEdges = new ObjectArrayList(16);
			}
		}
	}
}
