namespace n
{
	using zaldaNia.jalsaTro.Algorithms;
	
	
	/// <summary>
	/// Base class for algorithms working on a graph.
	/// </summary>
	internal abstract class FoP
	{
		internal zaldaNia.jalsaTro.Algorithms.Graph N;


		internal FoP() : base()
		{
		}


		/// <summary>
		/// Runs the same set-up as a later call to O, so derived classes get pF called in either
		/// case.
		/// </summary>
		internal FoP(zaldaNia.jalsaTro.Algorithms.Graph graph) : this()
		{
			O(graph);
		}

		internal virtual void O(zaldaNia.jalsaTro.Algorithms.Graph g)
		{
			// The graph has to be stored before pF runs, because pF reads information from it.
			N = g;
			
			pF();
		}

        /// <summary>
        /// Returns a <see cref="Bs"/> for the supplied face.
        /// Must be implemented by derived classes.
        /// </summary>
        internal abstract Bs ne(BI iter);

        /// <summary>
        /// Returns a <see cref="Bs"/>.
        /// Must be implemented by derived classes.
        /// </summary>
		internal abstract Bs px();

        /// <summary>
        /// Set required information about the associated graph.
        /// </summary>
        protected abstract void pF();
	}
}
