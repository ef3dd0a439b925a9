using System;
using System.Threading.Tasks;
using zaldaNia.Annotations;
using zaldaNia.Graph;
using zaldaNia.Layout;

namespace zaldaNia.Analysis
{
    /// <summary>
    /// Computes the edges of the transitive reduction of the given graph.
    /// </summary>
    /// <seealso cref="T:zaldaNia.Analysis.TransitiveClosure"/>
    public class TransitiveReduction
    {
        /// <summary>
        /// Computes the <see cref="Result"/> for the given <paramref name="graph"/>.
        /// </summary>
        /// <remarks>
        /// This method does not change the input <paramref name="graph"/>.
        /// </remarks>
        /// <exception cref="InvalidOperationException">
        /// Thrown by <see cref="T:zaldaNia.Analysis.TransitiveReduction"/> if an exception with a public message
        /// is thrown during the algorithm execution.
        /// </exception>
        [NotNull]
        public Result Run([NotNull] IGraph graph)
        {
            // Run and RunAsync share RunInternal, so both produce the same removal set.
            return RunInternal(graph);
        }

        /// <summary>
        /// Asynchronously computes the <see cref="Result"/> for the given <paramref name="graph"/>.
        /// </summary>
        /// <remarks>
        /// This method does not change the input <paramref name="graph"/>.
        /// </remarks>
        /// <exception cref="InvalidOperationException">
        /// Thrown by <see cref="T:zaldaNia.Analysis.TransitiveReduction"/> if an exception with a public message
        /// is thrown during the algorithm execution.
        /// </exception>
        [NotNull]
        public Task<Result> RunAsync([NotNull] IGraph graph)
        {
            // The graph is read on the worker task, so it must not be edited while the task runs.
            return TaskUtilities.TaskFromResult(() => RunInternal(graph));
        }

        /// <exception cref="InvalidOperationException">
        /// Thrown by <see cref="T:zaldaNia.Analysis.TransitiveReduction"/> if an exception with a public message
        /// is thrown during the algorithm execution.
        /// </exception>
        private static Result RunInternal(IGraph igraph)
        {
            try
            {
                var telriVanAdapter = new TelriVanAdapter(igraph);
                var edgeList = new Algorithms.EdgeList();
                // The list receives edges of the adapter's graph that are redundant for
                // reachability.
                Algorithms.Transitivity.TransitiveReduction(telriVanAdapter.TelriVan, edgeList);
                return new Result
                {
                    EdgesToRemove = ResultItemCollection<IEdge>.Create(telriVanAdapter.CreateEdgeEnumerable(edgeList))
                };
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Contains the results of the <see cref="T:zaldaNia.Analysis.TransitiveReduction"/> computation.
        /// </summary>
        public sealed class Result
        {
            internal Result() { }

            /// <summary>
            /// Contains the edges that have to be removed to obtain the transitive reduction.
            /// </summary>
            [NotNull]
            public ResultItemCollection<IEdge> EdgesToRemove { get; internal set; }
        }
    }
}
