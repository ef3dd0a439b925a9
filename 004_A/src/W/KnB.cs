/*
 * Sorts edges by comparing two integer scores with Kd.y. Each score comes from marks on the edge's
 * ends and from the edges that iX.V returns for both flag values.
 */
using System.Collections;
using zaldaNia.jalsaTro;
using zaldaNia.jalsaTro.Algorithms;
using W;

namespace W
{
	sealed class KnB : IComparer
	{
		sv context;
		iQ marked;
		public KnB( sv context, iQ marked )
		{
			this.context = context;
			this.marked = marked;
		}
		public int Compare( object a, object b )
		{
			return Kd.y( Score((Kz) a), Score((Kz) b));
		}

		private int Score( Kz edge )
		{
			int score = 0;
			// A marked F costs -128, and only when F is unmarked can a marked j cost -64.
			if( marked.Sn( edge.F ) )
			{
				score += -128;
			}
			else if( marked.Sn( edge.j ) )
			{
				score += -64;
			}
			score += ScoreEdges( iX.V(context, edge, true));
			score += ScoreEdges( iX.V(context, edge, false));
			return score;
		}
		/// <summary>
		/// A null or empty list scores 0. Each entry weighs -16 with O set, else -4, and each of
		/// the four iT flags adds one, e.g. O with l and C gives -14, before Yv.J folds it in.
		/// </summary>
		private int ScoreEdges( sr edges )
		{
			int score = 0;
			if( edges != null && !edges.h )
			{
				sB cursor = edges.H();
				while( cursor.g )
				{
					int weight;
					iB e = ( iB ) cursor.Y();
					if( !e.O )
					{
						weight = -4;
					}
					else
					{
						weight = -16;
					}
					if( e.d( iT.l ) )
					{
						weight += 1;
					}
					if( e.d( iT.M ) )
					{
						weight += 1;
					}
					if( e.d( iT.C ) )
					{
						weight += 1;
					}
					if( e.d( iT.J ) )
					{
						weight += 1;
					}
					score = Yv.J(weight, score, 661, 725);
				}
			}
			return score;
		}
	}
}
