using zaldaNia.Analysis;
using zaldaNia.Annotations;

namespace zaldaNia.Graph
{
    /// <summary>
    /// Provides extension methods for the <see cref="T:IGraph"/>.
    /// </summary>
    public static class AnalysisExtensions
    {
        /// <summary>
        /// Returns an instance of the class <see cref="T:zaldaNia.Analysis.GraphStructureAnalyzer"/>     /// bound to the specified <paramref name="graph"/>.
        /// </summary>
        /// <param name="graph">The graph that is governed by the analyzer.</param>
        /// <returns>An analyzer for structural properties of the given graph.</returns>
        [NotNull]
        public static GraphStructureAnalyzer GetStructureAnalyzer([NotNull] this IGraph graph)
        {
            // A new analyzer is created on every call and bound to this graph; nothing is cached
            // between calls.
            return new GraphStructureAnalyzer(graph);
        }
    }
}
