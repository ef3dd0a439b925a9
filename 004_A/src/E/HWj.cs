namespace E {
    using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
    /// <summary> Holds the orthogonal representation and its graph for the direction algorithms.
    /// </summary>
    internal sealed class HWj {
        internal Hoj orthRep;
        /// <summary> Original Graph for all Algorithms</summary>
        internal Graph graph;
        public HWj() {
        }
    }
}
