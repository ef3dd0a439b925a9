/*
 * Runs the Knp test first and hands the graph to the handler only when the test fails; state
 * records the path taken (0 none yet, 1 tester, 2 handler), and g returns the result from that
 * same path.
 */
using System;

namespace W
{
	internal sealed class KMv : Kfc
	{
		public void kf(KYu graph)
		{
			if (tester.TD(graph))
			{
				state = 1;
				return ;
			}
			k.kf(graph);
			state = 2;
		}
		public se g()
		{
			if (state == 0)
			{
				throw new Exception("Invalid Execution Order: call 'createPlanarization' first!");
			}
			if (state == 1)
			{
				return tester.a();
			}
			return k.g();
		}
		internal Kfc k;
		private int state;
		private Knp tester;
		public KMv(Kfc handler) 
		{
			k = null;
			if (handler == null)
			{
				throw new System.ArgumentException("You must specify a handler for non-planar graphs!");
			}
			k = handler;
			tester = new Knp();
		}
	}
}
