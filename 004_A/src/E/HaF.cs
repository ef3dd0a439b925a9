/*
 * Adjusts a planar structure's edges against its tree: h moves edge endpoints down to nodes found
 * by HNS.K and rebuilds those edges, and j trims the paths behind given edges.
 */
namespace E
{
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;


	internal sealed class HaF
	{

		public static void h( Haj planar, SB primaryData, SB secondaryData )
		{
			Graph graph = planar.d();
			Had tree = planar.e();
			HZ[] edges = graph.Rb();
			// edges is an array taken before the loop, so edges added or removed inside it are not
			// revisited.
			for ( int k = 0; k < edges.Length; k++ )
			{
				bool changed = false;
				HZ edge = edges[k];
				SN source = edge.j, target = edge.L;
				Hay sourceNode = tree.a( source ), targetNode = tree.a( target );

				if ( !sourceNode.iw() )
				{
					Hay leaf = ( Hay )HNS.K( sourceNode );
					source = leaf.a();
					changed = true;
				}
				if ( !targetNode.iw() )
				{
					Hay leaf = ( Hay )HNS.K( targetNode );
					target = leaf.a();
					changed = true;
				}

				if ( changed )
				{
					// The old edge is removed only after its replacement is registered with planar
					// and any data in both maps has been copied across.
					HZ replacement = graph.X( source, target );
					planar.Js( replacement );
					planar.IF( edge, replacement );

					if ( primaryData != null )
					{
						primaryData.q( replacement, primaryData.q( edge ) );
					}

					if ( secondaryData != null )
					{
						secondaryData.q( replacement, secondaryData.q( edge ) );
					}

					graph.gI( edge );
				}
			}
		}

		public static void j( Haj planar, SW edges )
		{
			for ( SH cursor = edges.u(); cursor.m; cursor.J() )
			{
				HZ edge = cursor.s;
				SW parts = planar.ED( edge );
				// When planar.ED gives parts, only its R and P entries are trimmed; otherwise the
				// edge itself is looked up.
				if ( parts != null )
				{
					HZ part = ( HZ )parts.R;
					HZ original = planar.JW( part );
					if ( original != null )
					{
						TrimPath( planar, planar.EE( original ), part.j, part.L );
					}

					part = ( HZ )parts.P;
					original = planar.JW( part );
					if ( original != null )
					{
						TrimPath( planar, planar.EE( original ), part.j, part.L );
					}
				}
				else
				{
					HZ original = planar.JW( edge );
					if ( original != null )
					{
						TrimPath( planar, planar.EE( original ), edge.j, edge.L );
					}
				}
			}
		}

		private static void TrimPath( Haj planar, SW path, SN start, SN end )
		{
			// Passes to planar.Eb every edge before the first whose source j is start, keeps edges
			// up to the first whose source is end, then passes that one and the rest to Eb.
			// Example: a→b, b→c, c→d with start b and end c keeps only b→c.
			SH cursor = path.u();
			while ( cursor.m && cursor.s.j != start )
			{
				planar.Eb( cursor.s );
				cursor.J();
			}

			while ( cursor.m && cursor.s.j != end )
			{
				cursor.J();
			}

			while ( cursor.m )
			{
				planar.Eb( cursor.s );
				cursor.J();
			}
		}
	}
}
