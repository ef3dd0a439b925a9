/*
 * Builds a fixed node order from a source's paths and serves it through sX. Each node's key is the
 * XOR of the ids of paths with an edge whose o end is that node; nodes are bucketed by key and
 * written back into i from the last slot, so higher keys come first.
 */
namespace t
{
	#region using

	using zaldaNia.jalsaTro.Algorithms;
	#endregion

	internal sealed class FuK : Fud
	{
		internal rB[] i;
		
		public FuK()
		{
			i = null;
		}

		public FuK( FBM source ): base( source.k() )
		{
			i = null;
			int[] keys = new int[Q.y];
			FYC paths = ((FQh)source).W();
			
			while ( paths.V )
			{
				FYi path = paths.hd();
				int id = path.j().i;
				rF edges = path.j();
				while( edges.V )
				{
					FZ edge = edges.J;
					keys[edge.o.H] ^= id;
					edges.l();
				}
				paths.l();
			}
			i = Q.aF();
			Fw[] buckets = new Fw[Q.D * 2];
			rN cursor;
			
			for ( int j = 0; j < keys.Length; j++ )
			{
				if ( buckets[keys[j]] == null )
				{
					buckets[keys[j]] = new Fw();
				}
				buckets[keys[j]].Add( i[j] );
			}

			// E.g. keys 3, 1, 3 for entries a, b, c give i = c, a, b.
			int l = i.Length - 1;
			
			for ( int m = 0; m < buckets.Length; m++ )
			{
				if ( buckets[m] != null )
				{
					cursor = buckets[m].y();
					while ( cursor.V )
						i[l--] = (rB)cursor.I();
				}
			}
		}
		
		/// <summary>
		/// This method is empty because the vertices are already ordered.
		/// </summary>
		protected override void sl()
		{
		}
        
		internal override rN sX()
		{
			// i stays null after the parameterless constructor, so base iteration applies.
			if ( i == null )
				return base.sX();
			else
				return new OrderIterator( this );
		}

		private sealed class OrderIterator : rN
		{
			internal int position;
			
			private readonly FuK owner;
			
			public OrderIterator( FuK list )
			{
				owner = list;
				position = 0;
			}

			public bool V
			{
				get
				{
					return position < owner.i.Length;
				}
			}

			public object I()
			{
				position++;
				return owner.i[position - 1];
			}

			public void A()
			{
			}
		}
	}
}
