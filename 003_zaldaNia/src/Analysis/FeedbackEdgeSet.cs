using System;
using System.Threading.Tasks;
using Layout = zaldaNia.Layout;
using jalsaTro = zaldaNia.Graph;
using yAlgorithms = zaldaNia.Algorithms;
using yCycles = zaldaNia.Algorithms.Cycles;
using yDataProvider = zaldaNia.Algorithms.IDataProvider;
using yEdgeMap = zaldaNia.Algorithms.IEdgeMap;
using zaldaNia.Annotations;

namespace zaldaNia.Analysis
{
	/// <summary>
	/// Determines an edge subset such that removing these edges renders the input graph acyclic
	/// </summary>
	/// <remarks>
	/// This analysis algorithm determines a <see cref="Result.FeedbackEdgeSet"/> which, when removed from
	/// the graph, results in an acyclic graph.
	/// </remarks>
	public sealed class FeedbackEdgeSet
	{
		/// <summary>
		/// Stays null until the Costs getter runs or Costs is assigned. While it is null, Prepare
		/// passes null to GraphAdapterMaps.EnumerateMapping and the cost-free search is chosen.
		/// </summary>
		private Layout.ItemMapping<jalsaTro.IEdge, double> costs;

		/// <summary>
		/// A mapping from edges to double values
		/// </summary>
		/// <remarks>
		/// The cost of an edge set is the accumulative cost of all edges in the set. When no costs are provided,
		/// a simplified, more efficient algorithm is used to determine the feedback edge set.
		/// </remarks>
		[NotNull]
		public Layout.ItemMapping<jalsaTro.IEdge, double> Costs
		{
			get
			{
                // The getter creates an empty mapping on first read, so reading Costs never yields
                // null. After that read, Prepare passes a mapping instead of null.
                if (costs == null)
                {
                    costs = new Layout.ItemMapping<jalsaTro.IEdge, double>();
                }
                return costs;
			}
            set
            {
                // Null is rejected here. Once set, the field can never go back to null through
                // this property.
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }
                costs = value;
            }
		}

		/// <summary>
		/// Determines the feedback edge set.
		/// </summary>
		/// <param name="graph">The graph to use.</param>
		[NotNull]
		public Result Run([NotNull] jalsaTro.IGraph graph)
		{
			// Each run gets its own state, so concurrent runs on one instance do not share the
			// cost mapper.
			AnalysisState state = new AnalysisState();
            Prepare(graph, state);
            return Compute(graph, state);
		}

		/// <summary>
		/// Determines the feedback edge set asynchronously.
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
			// Prepare runs on the calling thread before the task starts. The costs are read at
			// call time, and later changes to Costs do not reach a run already started.
			Prepare(runner.graph, runner.state);
			return zaldaNia.Layout.TaskUtilities.TaskFromResult<Result>(new Func<Result>(runner.Execute));
		}

		private void Prepare(jalsaTro.IGraph graph, AnalysisState state)
		{
			// Whether costMapper is null decides which cycle search Compute uses.
			state.costMapper = zaldaNia.Layout.GraphAdapterMaps.EnumerateMapping<jalsaTro.IEdge, double>(costs, graph.Edges);
		}

		private Result Compute(jalsaTro.IGraph graph, AnalysisState state)
		{
            // Any failure from the adapter or cycle search is rethrown as
            // InvalidOperationException with the original as inner exception. The message is kept.
            try
            {
                Layout.TelriVanAdapter telriVanAdapter;
                jalsaTro.DictionaryMapper<jalsaTro.IEdge, bool> dictionaryMapper;
                yEdgeMap cycleEdgeMap;
                yEdgeMap costMap;
                Result result;
                telriVanAdapter = new Layout.TelriVanAdapter(graph);
                // FindCycleEdges and FindCycleEdgesDFS fill this dictionary through cycleEdgeMap.
                // The result collection is then built from it.
                dictionaryMapper = new jalsaTro.DictionaryMapper<jalsaTro.IEdge, bool>();
                cycleEdgeMap = telriVanAdapter.CreateEdgeMap(dictionaryMapper);
                // With a cost mapper, the cost-weighted search runs. Without one, the plain
                // depth-first search runs.
                if (state.costMapper != null)
                {
                    costMap = telriVanAdapter.CreateEdgeMap(state.costMapper);
                    yCycles.FindCycleEdges(telriVanAdapter.TelriVan, cycleEdgeMap, costMap);
                }
                else
                {
                    yCycles.FindCycleEdgesDFS(telriVanAdapter.TelriVan, cycleEdgeMap);
                }
                result = new Result();
                result.FeedbackEdgeSet = ResultItemCollection<jalsaTro.IEdge>.FromMapper(dictionaryMapper);
                return result;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(ex.Message, ex);
            }
        }

        /// <summary>
        /// The result of the <see cref="FeedbackEdgeSet.Run">analysis</see>.
        /// </summary>
        public sealed class Result
        {
            private ResultItemCollection<jalsaTro.IEdge> edges;

            internal Result()
            {
            }

            /// <summary>
            /// The determined feedback edge set.
            /// </summary>
            [NotNull]
            public ResultItemCollection<jalsaTro.IEdge> FeedbackEdgeSet
            {
                get
                {
                    return this.edges;
                }
                internal set
                {
                    this.edges = value;
                }
            }
        }

		private sealed class AnalysisState
		{
			public jalsaTro.IMapper<jalsaTro.IEdge, double> costMapper;
		}

		private sealed class AsyncRunner
		{
            public AnalysisState state;
            public FeedbackEdgeSet owner;
            public jalsaTro.IGraph graph;

            public Result Execute()
            {
                // This runs on the task created by RunAsync. It uses the state prepared before the
                // task started.
                return this.owner.Compute(this.graph, this.state);
            }
        }
	}
}
