namespace zaldaNia.Analysis 
{
	using System;
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using zaldaNia.Algorithms;
	using zaldaNia.Annotations;
	using zaldaNia.Graph;
	using zaldaNia.Layout;
	
	///-
	/// Algorithm to determine <em>independent sets</em> of nodes of a graph.
	/// A set of nodes is independent if all its nodes are pairwise non-adjacent.
	///
	/// Example usage:
	/// <code>
	/// IndependentSets algorithm = new IndependentSets();
	/// IndependentSets.Result result = algorithm.Run(graph);
	/// foreach (var nodeSet in result.IndependentSets) {
	///		foreach (var node in nodeSet.Nodes) {
	///			Console.WriteLine("Node {0}", node);
	///		}
	/// }
	/// </code>
	///-
	public class IndependentSets
	{
		/// <summary>
		/// Rejects graphs that are not simple before any work is done, so both Run and RunAsync
		/// fail on the calling thread instead of inside a task.
		/// </summary>
		private static void AssertSimpleGraph(IGraph graph)
		{
			var analyzer = new GraphStructureAnalyzer(graph);
			if (!analyzer.IsSimple())
			{
				throw new InvalidOperationException("The graph must be simple.");
			}
		}

		private static Result DoRun(IGraph graph)
		{
			try
			{
				var adapter = new TelriVanAdapter(graph);
				// Each entry in nodeSets becomes one IndependentSet; its array index becomes the
				// set id that NodeSetIds reports.
				NodeList[] nodeSets = zaldaNia.Algorithms.IndependentSets.GetIndependentSets(adapter.TelriVan);

				var resultIndependentSets = new List<IndependentSet>();
				var dictionary = new DictionaryMapper<INode,IndependentSet>();
				var idDictionary = new DictionaryMapper<INode,int>();
				// A node is written to both maps once per set that holds it, so if it appears in
				// two sets the later index wins.
				for (int i = 0; i < nodeSets.Length; i++) 
				{
					var nodeSet = nodeSets[i];
					var resultNodes = new List<INode>();
					var resultIndependentSet = new IndependentSet();
					// Translates the adapter's nodes back to the diagram's INode instances, so
					// results refer to the caller's items.
					foreach (var node in adapter.CreateNodeEnumerable(nodeSet))
					{
						resultNodes.Add(node);
						idDictionary[node] = i;
						dictionary[node] = resultIndependentSet;
					}
					// Nodes is assigned only after the loop, once resultNodes is complete.
					resultIndependentSet.Nodes = ResultItemCollection<INode>.FromList(resultNodes);
					resultIndependentSets.Add(resultIndependentSet);

				}
				var result = new Result();
				result.IndependentSets = ResultItemCollection<IndependentSet>.FromList(resultIndependentSets);
				result.NodeSets = new ResultItemMapping<INode, IndependentSet>(dictionary);
				result.NodeSetIds = new ResultItemMapping<INode, int>(idDictionary);
				return result;
			}
			catch (Exception e)
			{
				// Any failure, including one from the adapter, surfaces as
				// InvalidOperationException with the original kept as the inner exception.
				throw new InvalidOperationException(e.Message, e);
			}
		}

		///-
		/// Runs this algorithm on the given graph.
		/// <em>Note:</em> The result of this method may not be deterministic as it depends on various underlying
		/// heuristics.
		///-
		[NotNull]
		public Result Run([NotNull] IGraph graph)
		{
			AssertSimpleGraph(graph);
			return DoRun(graph);
		}


		///-
		/// Runs this algorithm on the given graph, asynchronously.
		///-
		[NotNull]
		public Task<Result> RunAsync([NotNull] IGraph graph)
		{
			// The check runs synchronously; only the set search itself moves to the background
			// task.
			AssertSimpleGraph(graph);
			return zaldaNia.Layout.TaskUtilities.TaskFromResult(() => DoRun(graph));
		}


		///-
		/// Contains the sets of independent nodes of a graph.
		///-
		public sealed class Result
		{
			private ResultItemMapping<INode, int> _nodeSetIds;
			private ResultItemMapping<INode, IndependentSet> _nodeSets;
			private ResultItemCollection<IndependentSet> _independentSets;

			internal Result()
			{
					
			}

			///-
			/// Gets the identifiers and related node mapping for the independent node sets.
			///-
			[NotNull]
			public ResultItemMapping<INode, int> NodeSetIds
			{
				get { return _nodeSetIds; }
				internal set { _nodeSetIds = value; }
			}

			///-
			/// Gets an <see cref="IndependentSet"/> mapping for each node of an independent node set.
			///-
			[NotNull]
			public ResultItemMapping<INode, IndependentSet> NodeSets
			{
				get { return _nodeSets; }
				internal set { _nodeSets = value; }
			}


			///-
			/// Gets the list of <see cref="IndependentSet"/>s.
			///-
			[NotNull]
			public ResultItemCollection<IndependentSet> IndependentSets
			{
				get { return _independentSets; }
				internal set { _independentSets = value; }
			}
		}


		///-
		/// Represents a independent node set (a set of nodes that are pairwise non-adjacent).
		///-
		public sealed class IndependentSet
		{
			private ResultItemCollection<INode> _nodes;

			internal IndependentSet()
			{
			}


			///-
			/// Gets the nodes in this independent set.
			///-
			[NotNull]
			public ResultItemCollection<INode> Nodes
			{
				get { return _nodes; }
				internal set { _nodes = value; }
			}
		}
	}
}
