/*
 * Associates a value with each HaT node of an HNy tree through map. JT(factory) visits the tree
 * and stores one factory.gx() value per node; values that are HNo also receive their node and this
 * HNa, which they need to navigate. Lookups such as gy() then go through JT(node).
 */
namespace E
{
	using Algorithms = zaldaNia.jalsaTro.Algorithms;

	sealed class HNa : Hae
	{

		protected HNy tree;

		private SF map;

		public HNa( HNy source )
		{
			tree = source;
			map = new oB();
		}

		public void G()
		{
			map.gd();
		}

		public HNy b()
		{
			return tree;
		}

		public Hav gy()
		{
			HaT root = ( HaT )tree.gy();
			return ( Hav )JT( root );
		}

		public void JT( HNv factory )
		{
			HaX.D( new NodeAssigner( this, factory ), tree );
		}

		public void i( HaT node, object value )
		{
			map.U( node, value );
		}

		public object JT( HaT node )
		{
			return map.gl( node );
		}

		protected sealed class NodeAssigner : HaI
		{

			private HNv factory;

			private readonly HNa owner;
			public NodeAssigner( HNa owner, HNv factory )
			{
				this.owner = owner;
				this.factory = factory;
			}

			public void JF( Hav item )
			{
				HaT node = ( HaT )item;
				object value = factory.gx();
				owner.i( node, value );
				if ( value is HNo )
				{
					( ( HNo )value ).a( node );
					( ( HNo )value ).a( owner );
				}
			}
		}
	}
}
