using zaldaNia.jalsaTro.Algorithms;

namespace k
{
	/// <summary>Planarization handler that delegates to an alternative handler if the input graph is not accepted by the check.</summary>
	sealed class cDP : cHk
	{
		internal cHk t;
		private int state;
		private cDx checker;

		/// <param name="alternativeHandler">The non-planar handler used if input graph is not planar</param>
		public cDP(cHk alternativeHandler)
		{
			t = null;
			if (alternativeHandler == null)
			{
				throw new System.ArgumentException("You must specify a handler for non-planar graphs!");
			}
			else
			{
				t = alternativeHandler;
			}
			checker = new cDx();
		}

		/// <summary>
		/// Sets state to 1 if the checker accepts pc, or to 2 after running the alternative
		/// handler. A later call overwrites the state.
		/// </summary>
		public void oj(cjz pc)
		{
			if (checker.EC(pc))
			{
				state = 1;
			}
			else
			{
				t.oj(pc); // ensure that it is executed before the getPlanarization method is executed!
				state = 2;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Mz g()
		{
			// State 0 means oj has not run yet.
			if (state == 0)
			{
				throw new System.Exception("Invalid Execution Order: call 'createPlanarization' first!");
			}
			else if (state == 1)
			{
				return checker.a();
			}
			else
			{
				return t.g();
			}
		}
	}
}
