using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using zaldaNia.Annotations;
using zaldaNia.Graph;
using zaldaNia.Layout;
using YEdge = zaldaNia.Algorithms.Edge;

namespace zaldaNia.Analysis
{
    /// <summary>
    /// Computes the edges of the transitive closure of the given graph.
    /// </summary>
    /// <seealso cref="T:zaldaNia.Analysis.TransitiveReduction"/>
    public class TransitiveClosure
    {
        /// <summary>
        /// Computes the <see cref="Result"/> for the given <paramref name="graph"/>.
        /// </summary>
        /// <remarks>
        /// This method does not change the input <paramref name="graph"/>.
        /// </remarks>
        /// <exception cref="InvalidOperationException">
        /// Thrown by <see cref="T:zaldaNia.Analysis.TransitiveClosure"/> if an exception with a public message
        /// is thrown during the algorithm execution.
        /// </exception>
        [NotNull]
        public Result Run([NotNull] IGraph graph)
        {
            // Run and RunAsync share one implementation, so they return identical edge sets and
            // wrap failures the same way.
            return RunInternal(graph);
        }

        /// <summary>
        /// Computes the <see cref="Result"/> for the given <paramref name="graph"/> asynchronously.
        /// </summary>
        /// <remarks>
        /// This method does not change the input <paramref name="graph"/>.
        /// </remarks>
        /// <exception cref="InvalidOperationException">
        /// Thrown by <see cref="T:zaldaNia.Analysis.TransitiveClosure"/> if an exception with a public message
        /// is thrown during the algorithm execution.
        /// </exception>
        [NotNull]
        public Task<Result> RunAsync([NotNull] IGraph graph)
        {
            // RunInternal runs on a worker task and reads the graph there, so the graph should
            // stay unchanged until the task finishes.
            return TaskUtilities.TaskFromResult(() => RunInternal(graph));
        }

        /// <exception cref="InvalidOperationException">
        /// Thrown by <see cref="T:zaldaNia.Analysis.TransitiveClosure"/> if an exception with a public message
        /// is thrown during the algorithm execution.
        /// </exception>
        private static Result RunInternal(IGraph igraph)
        {
            try
            {
                var telriVanAdapter = new TelriVanAdapter(igraph);
                // The closure call fills this list with the edges that are missing from the input,
                // not the whole closure.
                var edgeList = new Algorithms.EdgeList();
                Algorithms.Transitivity.TransitiveClosure(telriVanAdapter.TelriVan, edgeList);
                var edgesToAdd = new List<Edge>(edgeList.Count);
                // Each missing edge exists only in the adapter's graph, so its endpoints are
                // mapped back to the caller's nodes; no IEdge of the input graph exists for them.
                foreach (YEdge edge in edgeList)
                {
                    var source = telriVanAdapter.GetOriginalNode(edge.Source);
                    var target = telriVanAdapter.GetOriginalNode(edge.Target);
                    // The result holds plain source and target pairs, and the caller decides
                    // whether to insert real edges.
                    edgesToAdd.Add(new Edge(source, target));
                }
                return new Result
                {
                    EdgesToAdd = ResultItemCollection<Edge>.Create(edgesToAdd)
                };
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception so its stack trace is not
                // lost.
                throw new InvalidOperationException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Contains the result of the <see cref="T:zaldaNia.Analysis.TransitiveClosure"/> computation.
        /// </summary>
        public sealed class Result
        {
            internal Result() { }

            /// <summary>
            /// Contains the edges that have to be added to obtain the transitive closure.
            /// </summary>
            [NotNull]
            public ResultItemCollection<Edge> EdgesToAdd { get; internal set; }
        }

        /// <summary>
        /// This is a supporting class for the <see cref="T:zaldaNia.Analysis.TransitiveClosure"/>
        /// calculations used as the items of collections of the <see cref="T:zaldaNia.Analysis.TransitiveClosure.Result"/>.
        /// </summary>
        public sealed class Edge
        {
            /// <summary>
            /// Only this class creates these pairs, and each one refers to nodes of the input
            /// graph.
            /// </summary>
            internal Edge([NotNull] INode source, [NotNull] INode target)
            {
                Source = source;
                Target = target;
            }

            /// <summary>
            /// Gets the original source node of this edge.
            /// </summary>
            [NotNull]
            public INode Source { get; internal set; }

            /// <summary>
            /// Gets the original target node of this edge.
            /// </summary>
            [NotNull]
            public INode Target { get; internal set; }
        }
    }
}
