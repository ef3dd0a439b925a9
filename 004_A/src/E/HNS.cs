/*
 * Static helpers that compare Hav nodes by climbing iv() links while balancing on iu(), search
 * downward for a node whose iw() holds, and build strings from a visit of a tree.
 */
namespace E
{
	using System;
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
	using Algorithms = zaldaNia.jalsaTro.Algorithms;

	internal sealed class HNS
	{

		/// <summary>
		/// Two nodes match when neither is a root by ix() and both have the same iv() parent.
		/// </summary>
		public static bool B( Hav first, Hav second )
		{
			if ( first.ix() || second.ix() )
			{
				return false;
			}
			return first.iv() == second.iv();
		}

		public static Hav[] f( Hav first, Hav second )
		{
			if ( first.ix() )
			{
				throw new Exception( "Node is Root Node !!" );
			}
			else if ( second.ix() )
			{
				throw new Exception( "Node is Root Node !!" );
			}
			// The node with the larger iu() climbs until both agree, then both climb in step until
			// they share a parent; the returned pair are those children, and K(first, second)
			// returns their parent. Example: iu values 4 and 2 give two climbs of first before the
			// paired climbing.
			Hav c = first, d = second;
			while ( c.iu() > d.iu() )
			{
				c = c.iv();
			}
			while ( c.iu() < d.iu() )
			{
				d = d.iv();
			}
			while ( !B( c, d ) )
			{
				c = c.iv(); d = d.iv();
			}
			Hav[] result;
			result = new Hav[] { c, d };
			return result;
		}

		public static Hav K( Hav first, Hav second )
		{
			Hav[] pair = f( first, second );
			return pair[0].iv();
		}

		public static Hav Q( Hav first, Hav second )
		{
			if ( first.ix() )
			{
				throw new Exception( "Node is Root Node !!" );
			}
			else if ( second.ix() )
			{
				throw new Exception( "Node is Root Node !!" );
			}
			Hav c = first, d = second;
			while ( c.iu() > d.iu() )
			{
				c = c.iv();
			}
			// Unlike f, Q returns a node only when one input lies on the other's iv() chain, and
			// null otherwise.
			if ( c == d )
			{
				return d;
			}

			while ( c.iu() < d.iu() )
			{
				d = d.iv();
			}
			if ( c == d )
			{
				return c;
			}

			return null;
		}

		public static Hav K( Hav start )
		{
			Hav current = null;
			bool found = false;
			ai queue;
			queue = new ai();

			// Nodes are checked in the order the queue hands them back, stopping at the first
			// whose iw() is true.
			queue.X( start );
			while ( !found )
			{
				current = ( Hav )queue.u();
				if ( current.iw() )
				{
					found = true;
					continue;
				}

				for ( HI e = current.it(); e.m; e.J() )
				{
					queue.X( ( Hav )e.G );
				}
			}

			return current;
		}

		public sealed class pRG : HaI
		{

			internal string s = string.Empty;

			public void JF( Hav item )
			{
				s += HNu.C( item, 365, 'ž' );
			}

			public override string ToString()
			{
				return s;
			}
		}

		public static string D( Hav root )
		{
			pRG visitor = new pRG();
			HaX.L( visitor, root );
			return HNu.C( visitor, 359, 'Ŵ' );
		}

		public static string L( Hae tree )
		{
			return D( tree.gy() );
		}
	}
}
