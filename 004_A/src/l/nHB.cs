/*
 * Wraps the graph's own cursors in read-only enumerators. Edges of a node and all nodes come back
 * in the cursors' native order, and removal throws.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
namespace l
{
	internal class nHB : nHH
	{
		internal nHB()
		{
		}
		internal nHB(zaldaNia.jalsaTro.Algorithms.Graph graph) : base(graph)
		{
		}
		protected override void OH()
		{
		}
		internal override DV aK(DH node)
		{
			// Each call gets its own cursor from the node, so separate enumerations never share a
			// position.
			return new nHB.EdgeEnumerator(node);
		}
		internal override DV Oe()
		{
			return new nHB.NodeEnumerator(this);
		}
		private sealed class EdgeEnumerator : DV
		{
			internal Di cursor;
			private readonly DH node;
			public bool HasNext
			{
				get
				{
					return this.cursor.r;
				}
			}
			public EdgeEnumerator(DH node)
			{
				this.node = node;
				this.cursor = node.WW();
			}
			public object i()
			{
				Dp edge = this.cursor.T;
				// The current edge is read before the cursor advances, so the caller gets the item
				// HasNext just reported.
				this.cursor.e();
				return edge;
			}
			public void s()
			{
				throw new NotSupportedException("You cannot remove an element from a tree ordering!");
			}
		}
		private sealed class NodeEnumerator : DV
		{
			internal DM cursor;
			private readonly nHB owner;
			public bool HasNext
			{
				get
				{
					return this.cursor.r;
				}
			}
			public NodeEnumerator(nHB owner)
			{
				this.owner = owner;
				// The cursor is taken once from the owner's m at construction, so nodes follow
				// that cursor's order.
				this.cursor = this.owner.m.Eu();
			}
			public object i()
			{
				DH node = this.cursor.c;
				this.cursor.e();
				return node;
			}
			public void s()
			{
				throw new NotSupportedException("You cannot remove an element from a tree ordering!");
			}
		}
	}
}
