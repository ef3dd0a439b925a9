/*
 * Equality requires a TB with the same count and then delegates to R. The hash is 23 plus the sum
 * of element hashes, so element order does not affect it.
 */
namespace m
{
	internal abstract class emJ : TL, TB
	{
		public override bool Equals( object o )
		{
			if ( o == this )
			{
				return true;
			}
	
			if ( ! ( o is TB ) )
			{
				return false;
			}
	
			WG c = ( WG ) o;
	
			if ( c.u != this.get_Count( ) )
			{
				return false;
			}
	
			return R( c );			
		}

		public override int GetHashCode( )
		{
			int h = 23;

			Wq iter = this.g( );

			while ( iter.s )
			{
				System.Object o = iter.y( );
				h += eev.RcW.q<object>( o, 'Y', 106 );
			}

			return h;
		}

		public override bool h(WG c)	
		{
			bool modified = false;
			// Iterates the smaller side: its own elements when it has fewer than c, removing them
			// through the iterator; otherwise each of c's elements is removed from this.
			if ( this.get_Count() < c.u )
			{
				// remove all own elements that are contained in c
				Wq it = this.g( );

				while ( it.s )
				{
					System.Object o = it.y( );
					if ( c.Contains( o ) )
					{
						it.F( );
						if ( ! modified )
						{
							modified = true;
						}
					}
				}
			}
			else
			{
				// remove all elements that are contained in c
				Wq it = c.g( );

				while ( it.s )
				{
					System.Object o = it.y( );
					this.Remove( o );
					if ( ! modified )
					{
						modified = true;
					}
				}
			}
	
			return modified;
		}
	}
}
