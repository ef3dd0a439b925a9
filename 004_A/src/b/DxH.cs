/*
 * Supplies the traversal for the Djz base: edge iteration at a node walks the wD cursor from
 * node.rj(), and node iteration walks the wU cursor from the owner's U.OT(). Both iterators throw
 * NotSupportedException when asked to remove an element.
 */
using System;

namespace B{
#pragma warning disable
	internal class DxH : Djz
	{
		
		private sealed class EdgeIterator:wq
		{
			private readonly wG node;
			
			
			public EdgeIterator(wG node)
			{
				this.node = node; 
				G = node.rj();
			}

			internal wD G;

			public bool M
			{
				get
				{
					return this.G.C;
				}
			}

			/// <summary>
			/// Reads the current element before advancing, so each call returns a different element
			/// until M is false.
			/// </summary>
			public object m()
			{
				Dz current = this.G.b;
				this.G.T();
				return current;
			}

			public void C()
			{
				throw new NotSupportedException("You cannot remove an element from a tree ordering!");
			}
		}

		private sealed class NodeIterator:wq
		{
			public NodeIterator(DxH owner)
			{
				this.owner = owner; 
				w = this.owner.U.OT();
			}
			private readonly DxH owner;
			

			public bool M
			{
				get	{return this.w.C;}
			}

			public object m()
			{
				// Same read-then-advance order as the edge iterator: the current node is taken
				// before T() moves the cursor on.
				wG current = this.w.f;
				this.w.T();
				return current;
			}

			public void C()
			{
				throw new NotSupportedException("You cannot remove an element from a tree ordering!");
			}
			
			internal wU w;
		}

		/// <summary>
		/// Left empty, so this class adds no work in sF.
		/// </summary>
		protected override void sF()
		{
		}
		
		internal override wq qI(wG node)
		{
			return new EdgeIterator(node);
		}
		
		internal override wq sN()
		{
			return new NodeIterator(this);
		}
		
		internal DxH()
		{
		}
		
		internal DxH(zaldaNia.jalsaTro.Algorithms.Graph graph) : base(graph)
		{
		}
	}
}
