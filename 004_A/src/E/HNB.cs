/*
 * Feeds per-edge entry collections into s and records a value taken from a port of the first edge
 * that has entries. HM walks every edge of the graph behind source, while S walks only a given
 * edge list and also adjusts each edge's path in planar before passing it to C. Both reset b, P, f
 * and J first and end by calling source.b with this instance.
 */
namespace E
{
	using Algorithms = zaldaNia.jalsaTro.Algorithms;

	internal sealed partial class HNB : FC
	{

		public HNB( SB data )
		{
			O = data;
		}

		public void Q( HNu source, HF map )
		{

		}

		public override void HM( HNu source, HF map, int mode )
		{
			b = source;
			M = mode;
			P = ( Sk )source.k();
			f = P.RY();
			J = null;
			( ( Algorithms.Graph )P ).Q( FP.c, ( HF )f );
			for ( SH cursor = P.RC(); cursor.m; cursor.J() )
			{
				HZ edge = cursor.s;
				Sy entries = ( Sy )O.q( edge );
				if ( entries == null )
				{
					continue;
				}

				if ( entries.Count <= 0 )
				{
					continue;
				}

				s.P( entries );

				// J is set only once: s.P still runs for every edge with entries, but only the
				// first such edge that also has ports supplies J, from its first port's y.
				if ( J != null )
				{
					continue;
				}

				Po[] ports = P.gc( edge );
				if ( ports == null )
				{
					continue;
				}

				if ( ports.Length <= 0 )
				{
					continue;
				}

				Po first = ports[0];
				J = first.y;
			}
			source.b( this );
			this.X = new XI();
		}

		public void S( Haj planar, HNu source, HF map, SW edges )
		{
			b = source;
			P = ( Sk )source.k();
			f = P.RY();
			J = null;
			( ( Algorithms.Graph )P ).Q( FP.c, ( HF )f );
			for ( SH cursor = edges.u(); cursor.m; cursor.J() )
			{
				HZ edge = cursor.s;
				Sy entries = ( Sy )O.q( edge );
				if ( entries == null )
				{
					continue;
				}

				if ( entries.Empty )
				{
					continue;
				}

				// When planar.JJ holds for this edge, path edges for which planar.Ew holds are
				// dropped before C receives the path.
				SW path = planar.EE( edge );
				if ( path != null )
				{
					if ( planar.JJ( edge ) )
					{
						RemoveMarked( path, planar );
					}
					C( edge, path.w() );
				}

				if ( J != null )
				{
					continue;
				}

				Po[] ports = P.gc( edge );
				if ( ports == null )
				{
					continue;
				}

				if ( ports.Length <= 0 )
				{
					continue;
				}

				J = ports[0].y;
			}
			source.b( this );
		}

		private void RemoveMarked( SW path, Haj planar )
		{
			for ( SH cursor = path.u(); cursor.m; cursor.J() )
			{
				HZ edge = cursor.s;
				if ( !planar.Ew( edge ) )
				{
					continue;
				}

				path.RemoveAt( cursor );
			}
		}
	}
}
