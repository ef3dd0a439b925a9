/*
 * Orders nodes by the longest partition path that has an edge leaving them, longest first. The
 * constructor buckets nodes by that length and fills the order array from its end. NewTreeIterator
 * walks that array, or falls back to the base order when the array is null.
 */
using System;

namespace Y.util {
	
	internal sealed class PathTreeSortOrder : CompoundTreeSortOrder {
		
		internal Node[] order;
		
		public PathTreeSortOrder() {
			order = null;
		}
		
		public PathTreeSortOrder(GraphPartition partition) : base(partition.GetGraph()) {
			order = null;
			int[] pathLengths = new int[graph.NodeCount];
			PathCursor paths = ((PathPartition)partition).Paths();
			while (paths.Ok) {
				Path path = paths.GetPath();
				int length = path.Edges().Size;
				EdgeCursor edges = path.Edges();
				while (edges.Ok) {
					Edge e = edges.Edge;
					// A node on several paths keeps the largest length; a node with no outgoing
					// path edge stays at 0.
					pathLengths[e.Source.Index] = Math.Max(pathLengths[e.Source.Index], length);
					edges.Next();
				}
				paths.Next();
			}
			order = graph.GetNodeArray();
			// One bucket per length; a path length must not exceed twice the edge count or
			// indexing throws.
			ObjectList[] buckets = new ObjectList[graph.EdgeCount * 2 + 1];
			for (int i = 0; i < pathLengths.Length; i++) {
				if (buckets[pathLengths[i]] == null) {
					buckets[pathLengths[i]] = new ObjectList();
				}
				// order[i] is paired with pathLengths[i], so node array positions must match node
				// indices.
				buckets[pathLengths[i]].Add(order[i]);
			}
			int j = order.Length - 1;
			// With lengths [2,0,2] for nodes a, b and c, bucket 0 holds b and bucket 2 holds a and
			// c. Filling from the end gives the order c, a, b.
			for (int k = 0; k < buckets.Length; k++) {
				if (buckets[k] != null) {
					Cursor c = buckets[k].GetCursor();
					while (c.HasNext) {
						order[j] = (Node)c.Next();
						j--;
					}
				}
			}
		}
		
		protected override void Revert() { }
		
		internal override Cursor NewTreeIterator() {
			if (order == null) {
				return base.NewTreeIterator();
			}
			return new OrderCursor(this);
		}
		
		private sealed class OrderCursor : Cursor {
			
			internal int index;
			private readonly PathTreeSortOrder sortOrder;
			
			public OrderCursor(PathTreeSortOrder o) {
				sortOrder = o;
				index = 0;
			}
			
			public bool HasNext { get { return index < sortOrder.order.Length; } }
			
			public object Next() {
				index++;
				return sortOrder.order[index - 1];
			}
			
			public void Remove() { }
			
		}
		
	}
}
