using ZB;
using YB;
using Y;
namespace A
{
    /// <summary>
    /// Combinatorial embedder that inserts the reversed twin of every edge
    /// of the planarized graph.
    /// </summary>
    internal class SSC : UX, VUS
    {
        private UBE newEdges;
        private zaldaNia.jalsaTro.Algorithms.Graph graph;
        public SSC()
        {
            newEdges = new UBE();
            graph = null;
        }
        public virtual void KE(AGS planarInformation)
        {
            graph = planarInformation.Q();
            // The graph is prepared through the base class before edges are walked.
            NE(graph);

            HDC.T(0, "  Create reversed edges ...");
            YBE edges = graph.ZS();
            // The edge cursor is reset so that every edge gets a reversed twin.
            edges.EE();
            for (; edges.O; edges.W())
            {
                planarInformation.D(edges.PE);
            }
            // After the twins exist, the cursor is reset and the outer face is set from the face
            // at its position.
            planarInformation.H();
            edges.EE();
            planarInformation.T(planarInformation.G(edges.PE));
        }
        /// <summary>
        /// Returns all new edges that have been created by the embedder.
        /// </summary>
        /// <returns>the list of edges created during the combinatorial embedding step</returns>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual UBE Q()
        {
            return newEdges;
        }
        protected override void EE(ABE edge, KSE source, bool isReversed)
        {
            // Only edges not created as reversed twins are recorded as new and linked to the
            // source.
            if (!isReversed)
            {
                newEdges.M(edge);
                source.H.YE(edge);
            }
        }
    }
}
