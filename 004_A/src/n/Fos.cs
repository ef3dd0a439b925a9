namespace n
{
	using System;
	
	using zaldaNia.jalsaTro.Algorithms;
	
	/// <summary>
	/// Decorates a <see cref="Fax"/> with nonplanar functionality.
	/// </summary>
	internal sealed class Fos : Fax
	{
        internal Fax q;
		private int state;
		private FoJ tester;

        /// <summary>
        /// Initializes this algorithm with the handler for nonplanar graphs.
        /// It must not be <code>null</code>.
        /// </summary>
		public Fos(Fax handler)
		{
			// The field stays null until the handler has been checked; a null handler throws
			// before anything is stored.
			this.q = null;
			
			if (handler == null)
				throw new System.ArgumentException("You must specify a handler for non-planar graphs!");
			
			this.q = handler;
			
			// Each wrapper has its own tester, so the edges from the last test belong to this
			// instance alone.
			tester = new FoJ();
		}

        /// Inherit docs.
		public void Iy(Fan problem)
		{
			// State 1 means the tester accepted the problem, state 2 means the handler processed
			// it; state 0 means Iy has not run yet.
			if (tester.nj(problem))
			{
				state = 1;
			}
			else
			{
				q.Iy(problem);
				state = 2;
			}
		}

        /// Inherit docs.
		[System.Runtime.CompilerServices.SpecialName]
		public Bv g()
		{
			// Calling g before Iy throws, because no state has been set yet.
			if (state == 0)
				throw new System.Exception("Invalid Execution Order: call 'createPlanarization' first!");
			
			// For an accepted graph the edges come from the tester's last run; otherwise they come
			// from the handler.
			if (state == 1)
				return tester.a();
			return q.g();
		}
	}
}
