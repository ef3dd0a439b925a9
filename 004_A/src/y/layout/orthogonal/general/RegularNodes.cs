/*
 * Holds a representation and a graph in internal fields and has no behavior of its own.
 */
namespace y.layout.orthogonal.general {
    sealed class RegularNodes
    {
        internal OrthogonalRepresentation representation;
        internal zaldaNia.jalsaTro.Algorithms.Graph g;

        public RegularNodes()
        {
        }
    }
}
