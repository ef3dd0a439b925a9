/*
 * Ordering that leaves the graph order as it is: S does nothing, U walks a node's edges from
 * node.DR(), and W walks the nodes from bpa.CA(). Both iterators return the current item and then
 * advance their cursor, and neither one supports removal.
 */
using System;

namespace A
{
	
	internal class PLL:ULL
	{
		
		internal PLL():base()
		{
		}
		
		internal PLL(zaldaNia.jalsaTro.Algorithms.Graph graph):base(graph)
		{
		}
		
		/// <summary> Does nothing in this ordering.
		/// </summary>
		protected override void  S()
		{
		}
		
		internal override QE U(VAR node)
		{
			return new PLL.EdgeIterator(node);
		}
		
		internal override QE W()
		{
			return new PLL.NodeIterator(this);
		}
		
		private sealed class  EdgeIterator : QE
		{
			internal PXR cursor;
			private readonly VAR node;
			public EdgeIterator(VAR node)
			{
				this.node = node;
				this.cursor = node.DR();
			}
			public bool J
			{
				get
				{
					return cursor.Q;
				}
				
			}
			public object T()
			{
				// The edge is read before P() advances the cursor, so T should only be called
				// while J is true.
				OXR edge = this.cursor.UR;
				this.cursor.P();
				return edge;
			}
			public void  O()
			{
				throw new System.NotSupportedException("You cannot remove an element from a tree ordering!");
			}
		}
		private sealed class  NodeIterator : QE
		{
			internal IRR cursor;
			private readonly PLL ordering;
			public NodeIterator(PLL ordering)
			{
				this.ordering = ordering;
				this.cursor = this.ordering.bpa.CA();
			}
			public bool J
			{
				get
				{
					return cursor.Q;
				}
				
			}
			public object T()
			{
				VAR node = this.cursor.IR;
				this.cursor.P();
				return node;
			}
			public void  O()
			{
				throw new System.NotSupportedException("You cannot remove an element from a tree ordering!");
			}
		}
	}
}
