/*
 * Keeps a list P of edges for one tree node and applies graph.gM or graph.gI to those edges and to
 * the a() of each child of bxc.
 */
namespace E
{
	using Algorithms = zaldaNia.jalsaTro.Algorithms;

	sealed partial class HNN : HNo
	{

		public HNN()
		{
			P = new SW();
		}

		public void K()
		{
			P.Clear();
		}

		public void Jc( HZ edge )
		{
			P.Add( edge );
		}

		public void a( HZ edge )
		{
			P.Remove( edge );
		}

		public void a( Algorithms.Graph graph )
		{
			for ( SH cursor = P.u(); cursor.m; cursor.J() )
			{
				graph.gI( cursor.s );
			}

			HI children = bxc.it();
			for ( ; children.m; children.J() )
			{
				Hay child = ( Hay )children.G;
				graph.gI( child.a() );
			}
		}

		/// <summary>
		/// Children go to gM before P's edges, while a(graph) applies gI in the reverse order, P
		/// first.
		/// </summary>
		public void Jc( Algorithms.Graph graph )
		{
			HI children = bxc.it();
			for ( ; children.m; children.J() )
			{
				Hay child = ( Hay )children.G;
				graph.gM( child.a() );
			}
			for ( SH cursor = P.u(); cursor.m; cursor.J() )
			{
				graph.gM( cursor.s );
			}
		}

		public override string ToString()
		{
			return HNu.C( P, 763, '˨' );
		}
	}
}
