/*
 * Supplies cursors over a node's edges or over all graph nodes in the graph's existing order, plus
 * a variant that reorders the nodes by level. Knn's TU walks start's edges and jj walks G's nodes.
 * Knl built from a KYu source fills d once in its constructor, and its jj then walks d.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
using W;

using Enumerator = System.Collections.IEnumerator;

namespace W
{
	class Knn : KnK
	{
		internal Knn() : base() {}

		internal Knn( Graph g ) : base( g ) {}		

		protected override void jY()
		{ // do nothing, keep ordering as is
			return;
		}

		internal override sB TU(sH start)
		{
			return new Knn.ObL(start);
		}

		internal override sB jj()
		{
			return new Knn.ObD(this);
		}
		
		private sealed class ObL : sB
		{
			internal sK cursor;
			readonly sH node;
			public ObL(sH start)
			{
				node = start;
				cursor = start.K();
			}
			public bool g
			{
				get
				{
					return cursor.W;
				}
			}
			public object Y()
			{
				Kz edge = cursor.D;
				cursor.V();
				return edge;
			}
			public void X()
			{
				// These cursors are read-only, so removal always throws.
				throw new NotSupportedException("You cannot remove an element from a tree ordering!");
			}
		}

		private sealed class ObD : sB
		{
			internal sc cursor;
			readonly Knn owner;
			public ObD(Knn ordering)
			{
				owner = ordering;
				cursor = owner.G.S();
			}
			public bool g
			{
				get
				{
					return cursor.W;
				}
			}
			public object Y()
			{
				sH node = cursor.I;
				cursor.V();
				return node;
			}
			public void X()
			{
				throw new NotSupportedException("You cannot remove an element from a tree ordering!");
			}

		}
		
	}

	sealed class Knl : Knn
	{
		internal sH[] d;

		public Knl() : base()
		{
			d = null;
		}

		/// <summary>
		/// levels is indexed by each node's X, and every edge in a group updates its F node's entry
		/// through Hz.Xf.f with that group's weight.
		/// </summary>
		public Knl( KYu source ) : base( source.k() )
		{
			d = null;
			int[] levels = new int[G.J];
			KwT groups = source.L();
			while( groups.W )
			{
				Kwo group = groups.hd();
				int weight = group.A().c;
				sK edges = group.A();
				while( edges.W )
				{
					Kz edge = edges.D;
					levels[edge.F.X] = Hz.Xf.f( levels[edge.F.X], weight , 836, 871);
					edges.V();
				}
				groups.V();
			}
			d = G.r();
			// Levels must stay below G.M * 2 to index buckets.
			KY[] buckets = new KY[G.M * 2];
			for( int i = 0; i < levels.Length; i++ )
			{
				if( buckets[levels[i]] == null )
				{
					buckets[levels[i]] = new KY();
				}
				buckets[levels[i]].Add( d[i] );
			}
			// d is filled from its last slot while buckets are scanned from level 0, so higher
			// levels come first: with levels a=0, b=2, c=0 and bucket 0 yielding a then c, d ends
			// as b, c, a.
			int position = d.Length - 1;
			for( int i = 0; i < buckets.Length; i++ )
			{
				if( buckets[i] != null )
				{
					sB cursor = buckets[i].H();
					while( cursor.g )
					{
						d[position] = ( sH ) cursor.Y();
						position--;
					}
				}
			}
		}

		protected override void jY()
		{ // do nothing, keep ordering as is
			return;
		}

		internal override sB jj()
		{
			// With the parameterless constructor d stays null, so the base graph order is used.
			if( d == null )
			{
				return base.jj();
			}
			return new ObU( this );
		}

		private sealed class ObU : sB
		{
			internal int index;
			readonly Knl owner;
			public ObU(Knl ordering)
			{
				owner = ordering;
				index = 0;
			}
			public bool g
			{
				get
				{
					return index < owner.d.Length;
				}
			}
			public object Y()
			{
				index++;
				return owner.d[index - 1];
			}
			public void X()
			{ // do nothing
			}
		}
	}
}
