/*
 * Disjoint-set forest over YCt elements, where N links to a parent, M counts the members under a
 * root and S carries the payload. nW finds roots with path compression, and s unites two sets by
 * size.
 */
using System;

namespace i
{
	sealed internal class LLY
	{
		public LLY()
		{
		}

		public YCt nW( Object item )
		{
			YCt ns = new YCt(item);
			return ns;
		}

		public YCt nW( YCt element )
		{
			YCt store = element.N;

			if( store == null )
			{
				return element;
			}

			// find the root at the top of the chain
			YCt node = element;
			while( node.N != null )
			{
				node = node.N;
			}

			// let every element on the way up point directly to the root
			while( store != node )
			{
				// Tracing the chain e, s1, s2, root: e and s1 are repointed to root, and the loop
				// stops at s2, which already points there.
				element.N = node;
				element = store;
				store = element.N;
			}
      
			return node;
		}

		public bool w( YCt a, YCt b )
		{
			return nW( a ) == nW( b );
		}

		public void s( YCt a, YCt b )
		{
			a = nW(a);
			b = nW(b);

			if( a == b )
				return;

			// The smaller set goes under the larger, e.g. sizes 3 and 2 leave a.M at 5; on a tie a
			// is placed under b.
			if( a.M > b.M )
			{
				b.N = a;
				a.M += b.M;
			}
			else
			{
				a.N = b;
				b.M += a.M;
			}
		}

		internal void w( YCt element )
		{
			YCt store = element.N;

			if( store != null )
			{
				store.M = 1;
				element.N = null;
			}
		}

		public void nW( BO cl )
		{
			BB it = cl.V();
			while( it.l )
			{
				YCt element = (YCt)it.u();
				w(element);
			}
		}

		public Object B( YCt datum )
		{
			return datum.S;
		}

		internal static DateTime P( ref DateTime time, int key, int check )
		{
			return time.ToUniversalTime();
		}
		
		sealed internal class YCt
		{
			internal YCt N;
			internal int M;
			internal Object S;

			internal YCt( Object o )
			{
				M = 1;
				N = null;
				S = o;
			}
		}
	}
}
