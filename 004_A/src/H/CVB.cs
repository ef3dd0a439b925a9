/*
 * Supplies cursors over a graph's nodes and over the edges of one node, so callers can walk them
 * through the shared CU protocol of t, v and O. gW wraps the cursor from node.a(), and sI wraps
 * the node cursor from J.z() of the owning instance. Each adapter's v returns the current element
 * and then advances. Removal is rejected.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
namespace H
{
	internal class CVB:CVa
	{
		internal CVB()
		{
		}
		internal CVB(Graph g):base(g)
		{
		}
		/// <summary>
		/// Left empty, so the base class's sg step does nothing here.
		/// </summary>
		protected override void sg()
		{
		}
		internal override CU gW(Ya node)
		{
			return new CVB.EdgeCursorAdapter(node);
		}
		internal override CU sI()
		{
			return new CVB.NodeCursorAdapter(this);
		}
		private sealed class EdgeCursorAdapter:CU
		{
			internal YU edges;
			private readonly Ya node;
			public EdgeCursorAdapter(Ya node)
			{
				this.node = node;
				edges = node.a();
			}
			public bool HasNext
			{
				get
				{
					return edges.g;
				}
			}
			public bool t
			{
				get
				{
					return HasNext;
				}
			}
			/// <summary>
			/// The current edge is read before e() advances the cursor, so each call yields a
			/// distinct edge until HasNext turns false.
			/// </summary>
			public object v()
			{
				YC result = edges.v;
				edges.e();
				return result;
			}
			public void O()
			{
				throw new System.NotSupportedException("You cannot remove an element from a tree ordering!");
			}
		}
		/// <summary>
		/// Created afresh on every sI call, so each traversal begins at the start of J.z().
		/// </summary>
		private sealed class NodeCursorAdapter:CU
		{
			internal YK nodes;
			private readonly CVB owner;
			public NodeCursorAdapter(CVB _enclosing)
			{
				owner = _enclosing;
				nodes = owner.J.z();
			}
			public bool HasNext
			{
				get
				{
					return nodes.g;
				}
			}
			public bool t
			{
				get
				{
					return HasNext;
				}
			}
			public object v()
			{
				Ya result = nodes.u;
				nodes.e();
				return result;
			}
			public void O()
			{
				throw new System.NotSupportedException("You cannot remove an element from a tree ordering!");
			}
		}
	}
}
