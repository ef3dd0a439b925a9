using System;
using System.Threading.Tasks;
using zaldaNia.Algorithms;
using zaldaNia.Annotations;
using zaldaNia.Graph;
using zaldaNia.Layout;

namespace zaldaNia.Analysis
{
    /// <summary>
    /// Computes the weight centrality of nodes.
    /// </summary>
    public class WeightCentrality
    {
        private ItemMapping<IEdge, double> weights;
        /// <summary>
        /// Only outgoing edges count by default; both flags set to false is rejected when a run is
        /// prepared.
        /// </summary>
        private bool considerOutgoingEdges = true;
        private bool considerIncomingEdges;

        /// <summary>
        /// Gets or sets a mapping that maps edges to their weights.
        /// </summary>
        /// <remarks>
        /// The centrality of a node is the sum of the incoming and/or outgoing edge weights.
        /// Edge weights should be positive.
        /// </remarks>
        [NotNull]
        public ItemMapping<IEdge, double> Weights
        {
            // The getter lazily creates an empty mapping, so a weights object always exists once
            // this getter has been read.
            get { return weights ?? (weights = new ItemMapping<IEdge, double>()); }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                weights = value;
            }
        }

        /// <summary>
        /// Gets or sets whether incoming edges are considered for the calculation.
        /// </summary>
        /// <remarks>
        ///	At least one of <see cref="ConsiderIncomingEdges"/> and 
        /// <see cref="ConsiderOutgoingEdges"/> must be <c>true</c>.
        /// </remarks>
        public bool ConsiderIncomingEdges
        {
            get { return considerIncomingEdges; }
            set { considerIncomingEdges = value; }
        }

        /// <summary>
        /// Gets or sets whether outgoing edges are considered for calculations.
        /// </summary>
        /// <remarks>
        ///	At least one of <see cref="ConsiderIncomingEdges"/> and 
        /// <see cref="ConsiderOutgoingEdges"/> must be <c>true</c>.
        /// </remarks>
        public bool ConsiderOutgoingEdges
        {
            get { return considerOutgoingEdges; }
            set { considerOutgoingEdges = value; }
        }

        /// <summary>
        /// Computes the <see cref="Result"/> for the given <paramref name="graph"/>.
        /// </summary>
        /// <remarks>
        /// This method does not change the input <paramref name="graph"/>.
        /// </remarks>
        /// <exception cref="InvalidOperationException">
        /// Thrown by <see cref="T:WeightCentrality"/> if an exception with a public message is thrown during 
        /// the algorithm execution.
        /// </exception>
        [NotNull]
        public Result Run([NotNull] IGraph graph)
        {
            var state = new State();
            // Preparation and validation run on the calling thread, so a bad flag combination
            // throws before any task exists.
            this.PrepareRun(graph, state);
            return this.RunInternal(graph, state);
        }

        /// <summary>
        /// Computes the <see cref="Result"/> for the given <paramref name="graph"/>.
        /// </summary>
        /// <remarks>
        /// This method does not change the input <paramref name="graph"/>.
        /// </remarks>
        /// <exception cref="InvalidOperationException">
        /// Thrown by <see cref="T:WeightCentrality"/> if an exception with a public message is thrown during
        /// the algorithm execution.
        /// </exception>
        [NotNull]
        public Task<Result> RunAsync([NotNull] IGraph graph)
        {
            var state = new State();
            this.PrepareRun(graph, state);
            // The weights are copied into the state before the task starts, so the worker reads
            // that copy rather than the live Weights property.
            return TaskUtilities.TaskFromResult(() => this.RunInternal(graph, state));
        }

        /// <exception cref="InvalidOperationException">
        /// Thrown if <see cref="ConsiderIncomingEdges"/> and <see cref="ConsiderOutgoingEdges"/>
        /// are both false.
        /// </exception>
        private void PrepareRun(IGraph igraph, State state)
        {
            if (!ConsiderIncomingEdges && !ConsiderOutgoingEdges)
            {
                throw new InvalidOperationException(
                    "ConsiderIncomingEdges and ConsiderOutgoingEdges may not both be false.");
            }
            // The copied weights live in a per-run State object, so concurrent runs on one
            // instance do not share the mapping.
            state.Weights = GraphAdapterMaps.EnumerateMapping(
                this.weights, igraph.Edges);
        }

        /// <exception cref="InvalidOperationException">
        /// Thrown if an edge weight is not positive.
        /// </exception>
        private Result RunInternal(IGraph graph, State state)
        {
            GraphAdapterMaps.EnumerateMapping(
                this.weights, graph.Edges);
            var nodeCentrality = new DictionaryMapper<INode, double>();
            var min = double.PositiveInfinity;
            var max = double.NegativeInfinity;
            foreach (var node in graph.Nodes)
            {
                double weightSum = 0;
                // A null state weight mapping means each edge counts 1, so the sum becomes the
                // in-degree and/or out-degree.
                if (state.Weights == null)
                {
                    // unweighted centrality
                    weightSum = (ConsiderIncomingEdges ? graph.InDegree(node) : 0) +
                        (ConsiderOutgoingEdges ? graph.OutDegree(node) : 0);
                }
                else
                {
                    // weighted centrality
                    var edges = (ConsiderIncomingEdges
                        ? (ConsiderOutgoingEdges
                            ? graph.EdgesAt(node, AdjacencyTypes.All)
                            : graph.InEdgesAt(node))
                        : graph.OutEdgesAt(node));
                    foreach (var edge in edges)
                    {
                        var weight = state.Weights[edge];
                        // Written as !(weight > 0) so that NaN is rejected together with zero and
                        // negative values.
                        if (!(weight > 0))
                        {
                            throw new InvalidOperationException(
                                "Edge weights for weight centrality must be positive.");
                        }
                        weightSum += weight;
                    }
                }
                nodeCentrality[node] = weightSum;
                if (max < weightSum)
                {
                    max = weightSum;
                }
                if (min > weightSum)
                {
                    min = weightSum;
                }
            }

            var normCentrality = new DictionaryMapper<INode, double>();
            foreach (var entry in nodeCentrality.Entries)
            {
                // Dividing by the largest value puts the maximum at 1. Example: sums 2, 4 and 8
                // give 0.25, 0.5 and 1. A maximum of 0 gives 0 for every node instead of dividing
                // by zero.
                normCentrality[entry.Key] = max != 0 ? entry.Value / max : 0;
            }

            return new Result
            {
                NodeCentrality = new ResultItemMapping<INode, double>(nodeCentrality),
                NormalizedNodeCentrality = new ResultItemMapping<INode, double>(normCentrality),
                MinimumNodeCentrality = min,
                MaximumNodeCentrality = max,
            };
        }
        /// <summary>
        /// Holds the per-run copy of the weights so that RunInternal does not depend on property
        /// values that change after the run starts.
        /// </summary>
        private class State
        {
            public IMapper<IEdge, double> Weights;
        }


        /// <summary>
        /// Contains the results for the <see cref="T:WeightCentrality"/> algorithm.
        /// </summary>
        public sealed class Result
        {
            internal Result() { }

            /// <summary>
            /// Gets the centrality for each node.
            /// </summary>
            [NotNull]
            public ResultItemMapping<INode, double> NodeCentrality { get; internal set; }

            /// <summary>
            /// Gets all nodes with normalized centrality values (in range <c>[0, 1]</c>) for each node.
            /// </summary>
            /// <remarks>
            /// The values are divided by the largest value, which will thus equal <c>1</c>.
            /// If the centrality cannot be normalized (i.e., all nodes have centrality <c>0</c>, 
            /// then <c>0</c> is returned for each node.
            /// </remarks>
            [NotNull]
            public ResultItemMapping<INode, double> NormalizedNodeCentrality { get; internal set; }

            /// <summary>
            /// Gets the minimum centrality of all considered nodes in the graph.
            /// </summary>
            public double MinimumNodeCentrality { get; internal set; }

            /// <summary>
            /// Gets the maximum centrality of all considered nodes in the graph.
            /// </summary>
            public double MaximumNodeCentrality { get; internal set; }
        }
    }
}
