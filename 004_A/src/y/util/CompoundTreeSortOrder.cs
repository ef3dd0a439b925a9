/*
 * Supplies the base tree ordering over a graph. A node's children are its outgoing edges, in the
 * graph's edge order. The whole tree is walked in the graph's own node sequence. Both cursors are
 * read-only and throw when Remove is called.
 */
using System;

namespace Y.util {
	
	internal class CompoundTreeSortOrder : TreeSortOrder {
		
		internal CompoundTreeSortOrder() { }
		
		internal CompoundTreeSortOrder(zaldaNia.jalsaTro.Algorithms.Graph g) : base(g) { }
		
		/// <summary>
		/// No state is kept, so there is nothing to revert.
		/// </summary>
		protected override void Revert() { }
		
		internal override Cursor ChildrenIterator(Node n) {
			return new ChildCursor(n);
		}
		
		internal override Cursor NewTreeIterator() {
			return new TreeCursor(this);
		}
		
		private sealed class ChildCursor : Cursor {
			
			internal EdgeCursor edges;
			private readonly Node node;
			
			public ChildCursor(Node n) {
				node = n;
				edges = n.OutEdges();
			}
			
			public bool HasNext { get { return edges.Ok; } }
			
			public object Next() {
				// The current edge is read before the cursor advances, so Next returns the edge
				// that HasNext just reported.
				Edge e = edges.Edge;
				edges.Next();
				return e;
			}
			
			public void Remove() { throw new NotSupportedException("You cannot remove an element from a tree ordering!"); }
			
		}
		
		private sealed class TreeCursor : Cursor {
			
			internal NodeCursor nodes;
			private readonly CompoundTreeSortOrder order;
			
			public TreeCursor(CompoundTreeSortOrder o) {
				order = o;
				nodes = order.graph.GetNodeCursor();
			}
			
			public bool HasNext { get { return nodes.Ok; } }
			
			public object Next() {
				Node n = nodes.Node;
				nodes.Next();
				return n;
			}
			
			public void Remove() { throw new NotSupportedException("You cannot remove an element from a tree ordering!"); }
			
		}
		
	}
}
