namespace zaldaNia.Analysis 
{
	using System;
	using System.Linq;
	using System.Threading.Tasks;
	using zaldaNia.Graph;
	using zaldaNia.Layout;
	using zaldaNia.Algorithms;
	using zaldaNia.Annotations;
	
	///-
	/// Run the algorithm to find a longest path.
	///
	/// The path can be based on multiple cost measures: The default implementation uses
	/// the topological distance, i.e. the number of edges in the path,
	/// but any other measure defined by the <see cref="LongestPath.Costs"/> property can be
	/// defined manually.
	/// <see cref="LongestPath.Costs"/> defines a value for each edge of the graph.
	///-
	public sealed class LongestPath 
	{
		/// <summary>
		/// Stays null until read or assigned; PrepareCosts passes the field, not the property, so
		/// unset costs stay null.
		/// </summary>
		private ItemMapping<IEdge, int> _Costs;

		///-
		/// Gets or sets a map of cost values ints defined per edge.
		///-
		[NotNull]
		public ItemMapping<IEdge, int> Costs 
		{
			// Creates an empty mapping on first read so callers can fill it in place.
			get 
			{
				if (_Costs == null) 
				{
					_Costs = new ItemMapping<IEdge, int>();
				}
				return _Costs;
			}
			set 
			{
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				_Costs = value;
			}
		}

		///-
		/// Runs the path algorithm with the settings defined in this instance.
		///
		/// The path can be based on multiple cost measures:
		/// The default implementation uses the topological distance, i.e. the number of edges in the path,
		/// but any other measure defined by the  <see cref="LongestPath.Costs"/>  property can be
		/// defined manually.
		/// <see cref="LongestPath.Costs"/> defines a value for each edge of the graph.
		///-
		[NotNull]
		public Result Run([NotNull] IGraph graph)
		{
			var context = new RunContext();
			// Costs are resolved before the run, so later changes to Costs do not affect this
			// result.
			PrepareCosts(graph, context);
			return DoRun(graph, context);
		}

		///-
		/// Runs the path algorithm with the settings defined in this instance.
		///
		/// The path can be based on multiple cost measures:
		/// The default implementation uses the topological distance, i.e. the number of edges in the path,
		/// but any other measure defined by the  <see cref="LongestPath.Costs"/>  property can be
		/// defined manually.
		/// <see cref="LongestPath.Costs"/> defines a value for each edge of the graph.
		///-
		[NotNull]
		public Task<Result> RunAsync([NotNull] IGraph graph)
		{
			var context = new RunContext();
			// this is not time critical and should not run in our task
			PrepareCosts(graph, context);
			// The context is captured by the task, so the costs read on the calling thread travel
			// with it.
			return zaldaNia.Layout.TaskUtilities.TaskFromResult(() => DoRun(graph, context));
		}

		private void PrepareCosts(IGraph graph, RunContext context)
		{
			// Snapshots per-edge cost values for the graph's edges into the context.
			context.costs = zaldaNia.Layout.GraphAdapterMaps.EnumerateMapping(_Costs, graph.Edges);
		}

		private Result DoRun(IGraph graph, RunContext context)
		{
			try
			{
				var adapter = new TelriVanAdapter(graph);
				// May be null when no costs are defined, which the distance calculation below
				// checks.
				var edgeDataProvider = zaldaNia.Layout.GraphAdapterMaps.CreateEdgeMap(adapter, context.costs);

				var edgeList = zaldaNia.Algorithms.Paths.FindLongestPath(adapter.TelriVan, edgeDataProvider);
				// An empty edge list gives a Result with a null Path, Distance 0 and empty node
				// and edge collections.
				if (edgeList.IsEmpty())
				{
					// no path found
					return new Result();
				}

				var nodeList = adapter.CreateNodeEnumerable(zaldaNia.Algorithms.Paths.ConstructNodePath(edgeList));
				var edges = adapter.CreateEdgeEnumerable(edgeList);

				// calculate distance of this path
				int distance = 0;
				// With costs, distance is the sum of edge costs, e.g. 3 + 5 = 8; without, it
				// counts edges, so the same path gives 2.
				if (edgeDataProvider != null)
				{
					// costs defined: sum the edge costs
					foreach (Edge edge in edgeList)
					{
						distance += edgeDataProvider.GetInt(edge);
					}
				}
				else
				{
					// otherwise: use default (topological/distance independent) distance metric
					distance = edgeList.Count;
				}

				// Start and end are the first and last nodes of the reconstructed node path.
				return new Result()
				{
					Path = new Path(distance, ResultItemCollection<IEdge>.FromListEnumerable(edges), ResultItemCollection<INode>.FromListEnumerable(nodeList), nodeList.FirstOrDefault(), nodeList.LastOrDefault())
				};

			}catch(Exception e)
			{
				throw new InvalidOperationException(e.Message, e);
			}
		}

		// helper class to hold together related temporary variables for one run on the algorithm
		// we can't pass these variables around in the same way in the async and synchronous case
		private sealed class RunContext 
		{
			public IMapper<IEdge, int> costs;
		}

		///-
		/// Contains the result of a <see cref="LongestPath.Run"/>.
		///-
		public sealed class Result
		{
			[CanBeNull]
			private Path path;
			
			internal Result()
			{
			}


			///-
			/// Gets the path representing the longest path.
			///-
			[CanBeNull]
			public Path Path 
			{
				get { return path; }
				internal set { path = value; }
			}


			///-
			/// Gets the nodes of the path.
			///-
			[NotNull]
			public ResultItemCollection<INode> Nodes
			{
				get { return Path == null ? ResultItemCollection<INode>.Empty : Path.Nodes; }
			}


			///-
			/// Gets the edges of the path.
			///-
			[NotNull]
			public ResultItemCollection<IEdge> Edges
			{
				get { return Path == null ? ResultItemCollection<IEdge>.Empty : Path.Edges; }
			}


			///-
			/// Gets the distance.
			///-
			public double Distance
			{
				// A missing path reports 0 rather than null.
				get { return Path?.Distance ?? 0; }
			}
		}
	}
}
