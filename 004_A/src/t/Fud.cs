namespace t
{
	#region using

	using System;

	using zaldaNia.jalsaTro.Algorithms;
	
	#endregion

	/// <summary>
	/// Basic node list that iterates the nodes of its graph.
	/// </summary>
	internal class Fud : FuF
	{
		/// <summary>
		/// Creates an instance without a graph.
		/// </summary>
		internal Fud()
		{
		}
		
		/// <summary>
		/// Creates an instance for the given graph.
		/// </summary>
		/// <param name="graph">The graph</param>
		internal Fud( zaldaNia.jalsaTro.Algorithms.Graph graph ): base( graph )
		{
		}
		
		/// <summary>
		/// This method is the empty implementation of its counterpart in the 
		/// super class.
		/// </summary>
		protected override void sl()
		{
		}
		
		internal override rN ld( rB node )
		{
			// A fresh iterator is built on each call; it starts at the node's first edge and walks
			// them in the order the node keeps.
			return new EdgeIterator( node );
		}

		internal override rN sX()
		{
			return new NodeIterator( this );
		}

		private sealed class EdgeIterator : rN
		{
			internal rF cursor;
			
			private readonly rB node;
			
			public EdgeIterator( rB owner )
			{
				node = owner;
				cursor = owner.jY();
			}

			public bool V
			{
				get
				{
					return cursor.V;
				}
			}

			public object I()
			{
				FZ edge = cursor.J;
				cursor.l();
				
				return edge; 
			}

			/// <summary>
			/// Removal is not supported during iteration, so callers must change the graph by other
			/// means.
			/// </summary>
			public void A()
			{
				throw new NotSupportedException("You cannot remove an "
					+ "element from a tree ordering!");
			}
		}

		private sealed class NodeIterator : rN
		{
			internal rl cursor;
			
			private readonly Fud list;
			
			public NodeIterator( Fud owner )
			{
				list = owner;
				// Nodes are yielded in the graph's own node order, because sl does no reordering.
				cursor = list.Q.aL();
			}

			public bool V
			{
				get
				{
					return cursor.V;
				}
			}

			public object I()
			{
				rB node = cursor.D;
				cursor.l();
				
				return node;
			}

			public void A()
			{
				throw new NotSupportedException("You cannot remove an element "
					+ "from a tree ordering!");
			}
		}
	}
}
