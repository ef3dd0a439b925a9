using System.Collections.Generic;
using System.Threading.Tasks;
using zaldaNia.Graph;
using zaldaNia.Layout;
using Layout = zaldaNia.Layout;
using jalsaTro = zaldaNia.Graph;
using yAlgorithms = zaldaNia.Algorithms;
using yDataProvider = zaldaNia.Algorithms.IDataProvider;
using yEdgeMap = zaldaNia.Algorithms.IEdgeMap;
using yNodeMap = zaldaNia.Algorithms.INodeMap;
using yCentrality = zaldaNia.Algorithms.Centrality;
using System;
using System.ComponentModel;
using zaldaNia.Annotations;

namespace zaldaNia.Analysis
{
	/// <summary>
	/// Determines the node centrality for a graph
	/// </summary>
	public class GraphCentrality
	{
		/// <summary>
		/// Directed is the default, which matches the DefaultValue attribute on Directed.
		/// </summary>
		private bool directed = true;
		private Layout.ItemMapping<jalsaTro.IEdge, double> weights;

        /// <summary>
        /// A mapping from edges to weight values
        /// </summary>
        /// <remarks>
        /// The weight values are used when determining the centrality; they must be positive.
        /// </remarks>
        [NotNull]
        public Layout.ItemMapping<jalsaTro.IEdge, double> Weights
        {
            get
            {
                // The getter creates an empty mapping on first read, so reading Weights never
                // yields null. After that read, Prepare passes a mapping instead of null.
                if (this.weights == null)
                {
                    this.weights = new Layout.ItemMapping<jalsaTro.IEdge, double>();
                }
                return this.weights;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }
                this.weights = value;
            }
        }

		/// <summary>
		/// Whether to view the graph as directed or undirected
		/// </summary>
		/// <remarks>
		/// The default is directed
		/// </remarks>
		[DefaultValue(true)]
		public bool Directed
		{
			get { return this.directed; }
			set { this.directed = value; }
		}

		/// <summary>
		/// Determines the centrality values for the given graph.
		/// </summary>
		/// <param name="graph">The graph to use.</param>
		[NotNull]
		public Result Run([NotNull] jalsaTro.IGraph graph)
		{
			var state = new AnalysisState();
			// Validation happens in Prepare, before Compute. An invalid weight therefore throws
			// outside Compute's try block and is not wrapped a second time.
			Prepare(graph, state);
            return Compute(graph, state);
		}

		/// <summary>
		/// Determines the centrality values for the given graph asynchronously.
		/// </summary>
		/// <param name="graph">The graph to use.</param>
		/// <returns>A task representing the asynchronous operation.</returns>
		[NotNull]
		public Task<Result> RunAsync([NotNull] jalsaTro.IGraph graph)
		{
			var runner = new AsyncRunner();
			runner.graph = graph;
			runner.owner = this;
			runner.state = new AnalysisState();
			// Weights are checked on the calling thread. A non-positive weight throws from
			// RunAsync itself and never reaches the returned task.
			Prepare(runner.graph, runner.state);
			return TaskUtilities.TaskFromResult<Result>(new Func<Result>(runner.Execute));
		}

		private void Prepare(jalsaTro.IGraph graph, AnalysisState state)
		{
			// The result is null when no weights apply. In that case the validation loop is
			// skipped.
			state.weightMapper = GraphAdapterMaps.EnumerateMapping<jalsaTro.IEdge, double>(this.weights, graph.Edges);
            if (state.weightMapper != null)
            {
                foreach (jalsaTro.IEdge edge in graph.Edges)
                {
                    double weight = state.weightMapper[edge];
                    // The negated form also rejects NaN, because NaN > 0 is false. Zero and
                    // negative weights are rejected as well, while positive infinity passes.
                    if (!(weight > 0.0))
                    {
                        throw new InvalidOperationException("Edge weights for graph centrality must be positive.");
                    }
                }
            }
		}

		private Result Compute(jalsaTro.IGraph graph, AnalysisState state)
		{
            try
            {
                var telriVanAdapter = new Layout.TelriVanAdapter(graph);
                var dictionaryMapper = new jalsaTro.DictionaryMapper<jalsaTro.INode, double>();
                yNodeMap nodeMap = telriVanAdapter.CreateNodeMap(dictionaryMapper);
                // weightMapper may be null at this point. Whatever GraphAdapterMaps.CreateEdgeMap returns for
                // null is passed to the centrality call as is.
                yEdgeMap weightMap = GraphAdapterMaps.CreateEdgeMap(telriVanAdapter, state.weightMapper);
                yCentrality.GraphCentrality(telriVanAdapter.TelriVan, nodeMap, this.Directed, weightMap);
                var centralities = new jalsaTro.DictionaryMapper<jalsaTro.INode, double>();
                var normalizedCentralities = new jalsaTro.DictionaryMapper<jalsaTro.INode, double>();
                // These start at the opposite infinities so the first entry sets both. On a graph
                // with no nodes they stay at +Infinity and -Infinity, and both mappings are empty.
                double min = double.PositiveInfinity;
                double max = double.NegativeInfinity;
                foreach (KeyValuePair<jalsaTro.INode, double> entry in dictionaryMapper.Entries)
                {
                    centralities[entry.Key] = entry.Value;
                    // Both bounds are tracked in a single pass. Each entry is also copied into the
                    // raw mapping, so the adapter's mapper is not exposed.
                    if (max < entry.Value)
                    {
                        max = entry.Value;
                    }
                    if (min > entry.Value)
                    {
                        min = entry.Value;
                    }
                }
                // Normalizing takes a second pass because max is only known after the first one
                // finishes.
                foreach (KeyValuePair<jalsaTro.INode, double> entry in dictionaryMapper.Entries)
                {
                    // Values are divided by the maximum, not rescaled from min to max. For
                    // example, values 2, 5 and 10 map to 0.2, 0.5 and 1.0. The minimum maps to 0
                    // only if it is 0 itself. When max is 0, every node gets 0 so that nothing is
                    // divided by zero.
                    normalizedCentralities[entry.Key] = (max != 0.0) ? (entry.Value / max) : 0.0;
                }
                return new Result
                {
                    NodeCentrality = new ResultItemMapping<jalsaTro.INode, double>(centralities),
                    NormalizedNodeCentrality = new ResultItemMapping<jalsaTro.INode, double>(normalizedCentralities),
                    MinimumNodeCentrality = min,
                    MaximumNodeCentrality = max,
                };
            }
            catch (Exception ex)
            {
                // Failures from the adapter or the centrality call are wrapped with their message
                // kept. Weight validation errors are raised earlier, in Prepare.
                throw new InvalidOperationException(ex.Message, ex);
            }
        }

        /// <summary>
        /// The result of the <see cref="GraphCentrality.Run">analysis</see>.
        /// </summary>
        public sealed class Result
		{
			private ResultItemMapping<jalsaTro.INode, double> nodeCentrality;

			private ResultItemMapping<jalsaTro.INode, double> normalizedNodeCentrality;

			private double minimumNodeCentrality;

			private double maximumNodeCentrality;

			internal Result()
			{
			}

            /// <summary>
            /// A mapping of the determined centrality values.
            /// </summary>
            [NotNull]
			public ResultItemMapping<jalsaTro.INode, double> NodeCentrality
			{
				get
				{
					return this.nodeCentrality;
				}
				internal set
				{
					this.nodeCentrality = value;
				}
			}

			/// <summary>
            /// A mapping of the determined centrality values normalized to the range [0, 1].
			/// </summary>
			[NotNull]
			public ResultItemMapping<jalsaTro.INode, double> NormalizedNodeCentrality
			{
				get
				{
					return this.normalizedNodeCentrality;
				}
				internal set
				{
					this.normalizedNodeCentrality = value;
				}
			}

            /// <summary>
            /// The minimum centrality value of all nodes.
            /// </summary>
			public double MinimumNodeCentrality
			{
				get
				{
					return this.minimumNodeCentrality;
				}
				internal set
				{
					this.minimumNodeCentrality = value;
				}
			}

            /// <summary>
            /// The maximum centrality value of all nodes.
            /// </summary>
			public double MaximumNodeCentrality
			{
				get
				{
					return this.maximumNodeCentrality;
				}
				internal set
				{
					this.maximumNodeCentrality = value;
				}
			}
		}

		private sealed class AnalysisState
		{
			public jalsaTro.IMapper<jalsaTro.IEdge, double> weightMapper;
		}

		private sealed class AsyncRunner
		{
            public AnalysisState state;
            public GraphCentrality owner;
            public jalsaTro.IGraph graph;

            public Result Execute()
            {
                // This runs on the task created by RunAsync, using weights that were validated
                // before the task began.
                return this.owner.Compute(this.graph, this.state);
            }
        }
	}
}
