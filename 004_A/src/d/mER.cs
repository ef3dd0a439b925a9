namespace d
{
	using System;

	using RU = zaldaNia.jalsaTro.Algorithms.RU;
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

	/// <summary>
	/// This class is simply a wrapper around IPlanarizationHandler that
	/// first checks (with PlanarityTest) whether the given graph is planar.
	/// If so, then the graph is not modified at all.
	/// Use this class as the IPlanarizationHandler for PlanarEmbedder if you 
	/// don't want to modify planar graphs while embedding them.
	/// </summary>
	internal sealed class mER : mWD
	{

		/// <summary>
		/// 0 means mn has not run yet, 1 means the graph tested planar, and 2 means the wrapped
		/// handler ran.
		/// </summary>
		private int state;

		/// <summary>
		/// The wrapped IPlanarizationHandler </summary>
		internal mWD E;

		/// <summary>
		/// Planarity tester </summary>
		private mEC tester;

		/// <param name="handler"> if the graph is not planar, this handler is used </param>
		public mER(mWD handler)
		{
			// The handler is checked before it is stored, so a null handler throws and E stays
			// null.
			E = null;

			if (handler == null)
			{
				throw new System.ArgumentException("You must specify a handler for non-planar graphs!");
			}
			E = handler;
			tester = new mEC();
		}

		public void mn(mCk createPlanarization)
		{
			// is the graph planar -> don't do anything
			if (tester.Hn(createPlanarization))
			{
				// A planar graph is left untouched, so the wrapped handler is never called for it.
				state = 1;
				return;
			}

			E.mn(createPlanarization);
			state = 2;
		}

		/// <returns> the list of edges that have been reversed during the planarization. Be careful!
		/// These edges must be separately reversed back ! </returns>
		public RU g()
		{
			// g depends on which path mn took, so it cannot answer before mn has been called.
			if (state == 0)
			{
				throw new Exception("Invalid Execution Order: call \'createPlanarization\' first!");
			}
			else if (state == 1)
			{
				// In the planar case the reversed edges come from the tester, not from the wrapped
				// handler.
				return tester.a();
			}
			else
			{
				return E.g();
			}
		}
	}
}
