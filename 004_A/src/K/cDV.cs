using zaldaNia.jalsaTro.Algorithms;

namespace k
{
    /// <summary> This class provides a means to iterate a <code>Graph</code>.</summary>
    abstract class cDV
	{
        internal Graph A;  //universe
		
        protected abstract void AE();

        internal abstract Tk EA(Mi cptp);

        internal abstract Tk As();

        /// <summary>For subclasses only.</summary>
        internal cDV()
        {
        }

        internal cDV(Graph graph)
        {
            // J calls the virtual AE, so AE runs from this base constructor before any derived
            // constructor body.
            J(graph);
        }

        internal virtual void J(Graph graph)
        {
            // A is assigned before AE so that the hook sees the new graph.
            A = graph;
            AE();
        }
    }
}
