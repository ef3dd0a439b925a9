using Algorithms.B.Q.J;
using Algorithms.E;

using zaldaNia.Util;

namespace E
{
	/// <summary> Computes the coordinates of the nodes of an orthogonal graph representation
	/// and records the duration of each step.
	/// </summary>
    internal sealed class Hoe
	{
		public Hoe()
		{
		}

		/// <summary> sets the graph representation to be processed </summary>
		public void a(Hoj beautifyTarget)
		{
			graph = beautifyTarget;
		}

		/// <summary> sets the compaction step </summary>
		public void a(HoM tree)
		{
			compaction = tree;
		}

		/// <summary> sets the optional flow step </summary>
		public void a(FG o)
		{
			flowAlgorithm = o;
		}
		
		/// <summary> returns the code of the adjustment algorithm </summary>
		public int d() 
		{
			return algorithm;
		}

		/// <summary>
		/// specifies the code of the adjustment algorithm; 3 skips the adjustment
		/// </summary>
		public void a( int d )
		{
			algorithm = d;
		}

		public bool b()
		{
			return flag;
		}

		public void a( bool b )
		{
			flag = b;
		}

		/// <summary> Computes the layout and stores the coordinates of each node in the given map </summary>
		public void a( Sa h )
		{
			Hd TCfunction = new Hd();
			HWu predicate = new HWu( 0, graph );
			HWu succE = new HWu( 1, graph );
			// Time spent creating the two coordinate structures.
			initDuration = ( int ) TCfunction.c();
			TCfunction.oP();
			if( flowAlgorithm != null )
			{
				// The flow step is optional; without it its duration stays 0.
				flowAlgorithm.Hq( graph, predicate, succE );
				flowDuration = ( int ) TCfunction.c();
				TCfunction.oP();
			}
			compaction.HT( graph, predicate, succE );
			compactionDuration = ( int ) TCfunction.c();
			TCfunction.oP();
			// Code 3, the default, skips adjustment and leaves its duration 0.
			if( algorithm != 3 ) 
			{
				HWq adjustLayout = new HWq();
				adjustLayout.a( algorithm );
				adjustLayout.HT( graph, predicate, succE );
				adjustDuration = ( int ) TCfunction.c();
			}
			So nodes = graph.p().Rt();
			while( nodes.m )
			{
				SN node = nodes.w;
				// x comes from the structure built with 0 and y from the one built with 1.
				int y = succE.Ra( node ).k();
				int x = predicate.Ra( node ).k();
				h.q( node, new Ha( (double)x, (double)y ) );
				nodes.J();
			}
			// Both structures are released after the coordinates are stored, so a later call
			// builds new ones.
			succE.Nk();
			predicate.Nk();
		}

		/// <returns> duration of the initialization </returns>
		public int c()
		{
			return initDuration;
		}

		/// <returns> duration of the flow step </returns>
		public int e()
		{
			return flowDuration;
		}

		/// <returns> duration of the compaction step </returns>
		public int f()
		{
			return compactionDuration;
		}

		/// <returns> duration of the adjustment step </returns>
		public int a()
		{
			return adjustDuration;
		}

		private Hoj graph = null;
		private FG flowAlgorithm = null;
		private HoM compaction = null;
		private bool flag = false;
		private int algorithm = 3;
		private int initDuration;
		private int flowDuration;
		private int compactionDuration;
		private int adjustDuration;
	}
}
