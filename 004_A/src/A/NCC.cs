/*
 * Produces a result for a graph in two steps. KE runs the planarity tester, and if the test fails
 * it hands the graph to the required handler; state records which path was taken. Q then returns
 * the tester's or the handler's result.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	internal class NCC : VUS
	{
		internal VUS notPlanarHandler;
		private int state;

		private CCC planarityTester;

		public NCC(VUS nonPlanarHandler) 
			: base()
		{
			notPlanarHandler = null;

			if (nonPlanarHandler == null)
			{
				throw new System.ArgumentException("You must specify a handler for non-planar graphs!");
			}
			else
			{
				notPlanarHandler = nonPlanarHandler;
			}
			planarityTester = new CCC();
		}


		////////////////////////////////////////////////////////////////
		// interface method implementation
		////////////////////////////////////////////////////////////////

		public virtual void KE(AGS graph) 
		{
			if (planarityTester.S(graph))// no crossings necessary
			{
				state = 1;
				return;
			}

			// delegate job to correct handler
			notPlanarHandler.KE(graph);
			// state is set only after the handler returns, so a throwing handler leaves it
			// unchanged.
			state = 2;
		}

		public virtual UBE Q() 
		{

			switch (state)
			{
				case 1:
					return planarityTester.S();

				case 2:
					return notPlanarHandler.Q();

				// state starts at 0, so calling Q before any KE throws.
				default:
					throw new Exception("Invalid Execution Order: call 'createPlanarization' first!");

			}
		}
	}
}
