namespace t 
{
	#region using

	using System.Collections;

	using zaldaNia.jalsaTro.Algorithms;

	#endregion

	internal sealed class FuN : IComparer
	{
		private rt graph;

		private Yl marks;

		public FuN( rt layoutGraph, Yl markedNodes )
		{
			graph = layoutGraph;
			marks = markedNodes;
		}

		public int Compare( object left, object right )
		{
			return FP.K( Weight( (FZ)left ), Weight( (FZ)right ) );
		}

		private int Weight( FZ edge )
		{
			int weight = 0;

			if ( marks.Xv( edge.o ) )
			{
				// A marked source outweighs a marked target, and only one of the two counts; lower
				// weights sort first.
				weight -= 128;
			}
			else if ( marks.Xv( edge.X ) )
			{
				weight -= 64;
			}
			weight += RegionWeight( lJ.o( (Graph)graph, edge, true ) );
			weight += RegionWeight( lJ.o( (Graph)graph, edge, false ) );
			return weight;
		}

		private int RegionWeight( rG regions )
		{
			int sum = 0;

			if ( regions != null && !regions.s )
			{
				rN cursor = regions.y();
				
				while ( cursor.V )
				{
					YQ region = (YQ)cursor.I();
					int value;

					if ( region.I )
					{
						value = -16;
					}
					else
					{
						value = -4;
					}

					if ( region.j( YF.x ) )
					{
						value += 1;
					}

					if ( region.j( YF.t ) )
					{
						value += 1;
					}

					if ( region.j( YF.V ) )
					{
						value += 1;
					}

					if ( region.j( YF.M ) )
					{
						value += 1;
					}

					sum = Cd.ZF.o( value, sum, 441, 502 );
				}
			}
			return sum;
		}
	}
}
