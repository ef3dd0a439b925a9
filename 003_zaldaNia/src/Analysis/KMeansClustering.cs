namespace zaldaNia.Analysis 
{
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Threading.Tasks;
	using zaldaNia.Annotations;
	using zaldaNia.Algorithms;
	using zaldaNia.Algorithms.Geometry;
	using zaldaNia.Geometry;
	using zaldaNia.Graph;
	using zaldaNia.Layout;
	
	///-
	/// Implementation of <em><A Href="http://en.wikipedia.org/wiki/K-means_clustering_algorithm">k-means clustering</A></em> algorithm.
	///
	/// In order to run the algorithm just instantiate <see cref="KMeansClustering"/>, adjust the parameters,
	/// such as the value of <see cref="K"/>, and use <see cref="KMeansClustering.Run"/> to get
	/// the cluster of each node and the overall clustering quality.
	///
	/// Example usage:
	/// <code>
	/// KMeansClustering clustering = new KMeansClustering();
	/// clustering.K = 5;
	/// clustering.MaximumIterations = 50;
	/// KMeansClustering.Result result = clustering.Run(graph);
	/// foreach (var cluster in result.Clusters) {
	///		Console.WriteLine("Cluster Centroids: {0}", result.GetCentroid(cluster));
	///		foreach (var node in cluster.Nodes) {
	///			Console.WriteLine("Node {0}", node);
	///		}
	/// }
	/// </code>
	///-
	public class KMeansClustering 
	{
		/// <summary>
		/// Mean of the node layout centers; for centers (0,0) and (4,2) the centroid is (2,1). An
		/// empty cluster yields the origin rather than dividing by zero.
		/// </summary>
		private static PointD Centroid(Cluster cluster) 
		{
			int size = cluster.Nodes.Count;
if (size == 0) 
			{
				return PointD.Origin;
			} 
			double totalX = 0;
			double totalY = 0;
			cluster.Nodes.ForEach(ParticipantDelegate);
			return new PointD(totalX / size, totalY / size);

			void ParticipantDelegate(INode node) 
			{
				RectD r = node.Layout.ToRectD();
				PointD c = r.GetCenter();
				totalX += c.X;
				totalY += c.Y;
			}
		}

		/// <summary>
		/// Maps the public metric onto the algorithms enum, whose Euclidean member is spelled
		/// Euclidian; an unlisted value throws.
		/// </summary>
		private static zaldaNia.Algorithms.DistanceMetric ToAlgorithmsDistanceMetric(DistanceMetric metric) 
		{
			switch (metric) 
			{
				case DistanceMetric.Euclidean:
					return zaldaNia.Algorithms.DistanceMetric.Euclidian;
				case DistanceMetric.Manhattan:
					return zaldaNia.Algorithms.DistanceMetric.Manhattan;
				case DistanceMetric.Chebychev:
					return zaldaNia.Algorithms.DistanceMetric.Chebychev;
				default:
	throw new ArgumentException("Unknown metric", nameof(metric));
			}
		}

		private int _MaximumIterations = 100;

		private DistanceMetric _Metric;

		[DefaultValue(DistanceMetric.Euclidean)]
		public DistanceMetric Metric 
		{
			get { return _Metric; }
			set
			{
				// Rejects values cast from integers outside the enum, so DoRun's switch normally
				// never reaches its default branch.
				if (value != DistanceMetric.Euclidean
					&& value != DistanceMetric.Manhattan
					&& value != DistanceMetric.Chebychev)
				{
					throw new ArgumentException("Metric must be a valid DistanceMetric", "value");
				}
				_Metric = value;
			}
		}

		private int _K = 1;

		[DefaultValue(1)]
		public int K
		{
			get { return _K; }
			set
			{
				// Zero or negative is rejected here; a K larger than the node count is reduced
				// later in DoRun.
				if (value <= 0)
				{
					throw new ArgumentException("Number of clusters may not be 0 or negative.");
				}
				_K = value;
			}
		}


		[DefaultValue(100)]
		public int MaximumIterations 
		{
			get { return _MaximumIterations; }
			set { _MaximumIterations = value; }
		}


		/// <summary>
		/// Optional starting centroids; null leaves the algorithm to pick its own start, which
		/// makes results vary between runs.
		/// </summary>
		[CanBeNull]
		public IEnumerable<PointD> Centroids { get; set; }

		///-
		/// Runs the k-means algorithm on the given <see cref="IGraph"/>.
		/// <em>Note:</em> The result of this method may not be deterministic as it depends on the algorithm's random initialization.
		///-
		[NotNull]
		public Result Run([NotNull] IGraph graph) 
		{
			// Unlike IndependentSets, nothing is validated before the run, so invalid input fails
			// inside DoRun.
			return DoRun(graph);
		}

		///-
		/// Runs this algorithm on the given graph, asynchronously.
		///-
		[NotNull]
		public Task<Result> RunAsync([NotNull] IGraph graph)
		{
			return zaldaNia.Layout.TaskUtilities.TaskFromResult(() => DoRun(graph));
		}

		private Result DoRun(IGraph graph) 
		{
			try 
			{
				TelriVanAdapter adapter = new TelriVanAdapter(graph);
				
				var clusterIds = new DictionaryMapper<INode,int>();
				// The algorithm writes each node's cluster index through this map into clusterIds,
				// which is read back after the call.
				var cIdsMapping = adapter.CreateNodeMap(clusterIds);
				// Clustering is by the center of each node's layout rectangle, not its corner.
				var coordsMapping = adapter.CreateNodeMap(node => node.Layout.GetCenter().ToYPoint());
				var distance = ToAlgorithmsDistanceMetric(Metric);
				
				// Caps k at the node count, so 5 clusters requested on 3 nodes become 3; an empty
				// graph gives k = 0.
				int k = Math.Min(K, graph.Nodes.Count);
				
				YPoint[] groupingCentroids = Centroids?.Select(point => point.ToYPoint()).ToArray();
				
				int numberOfClusters = zaldaNia.Algorithms.Groups.KMeansClustering(
					adapter.TelriVan, cIdsMapping, coordsMapping, distance, k, MaximumIterations, groupingCentroids
				);
				
				// Sized by the count the algorithm returns, which may differ from k; every stored
				// index must be below it or the lookup below throws.
				var clusterNodes = new List<List<INode>>(numberOfClusters);
				var clusters = new List<Cluster>(numberOfClusters);
				for (var i = 0; i < numberOfClusters; i++) 
				{
					var nodes = new List<INode>();
					clusterNodes.Add(nodes);
					// The Cluster wraps the same list that is filled below, so nodes must be added
					// before its Nodes are read.
					clusters.Add(new Cluster() 
					{
						Nodes = ResultItemCollection<INode>.FromList(nodes)
					});
				}
				var nodeClusters = new DictionaryMapper<INode, Cluster>();
				foreach (var item in clusterIds.Entries)
				{
					clusterNodes[item.Value].Add(item.Key);
					nodeClusters[item.Key] = clusters[item.Value];
				}
				
				// Centroids are recomputed from final node positions and kept in cluster order, so
				// Centroids[i] belongs to Clusters[i].
				var centroidPoints = new List<PointD>(numberOfClusters);
				var centroidsMapping = new DictionaryMapper<Cluster,PointD>();
				foreach (var cluster in clusters)
				{
					var centroid = Centroid(cluster);
					centroidPoints.Add(centroid);
					centroidsMapping[cluster] = centroid;
				}
				
				var result = new Result(centroidsMapping);
				result.NodeClusterIds = new ResultItemMapping<INode, int>(clusterIds);
				result.NodeClusters = new ResultItemMapping<INode, Cluster>(nodeClusters);
				result.Clusters = ResultItemCollection<Cluster>.FromList(clusters);
				result.Centroids = ResultItemCollection<PointD>.FromList(centroidPoints);
				return result;
			} 
			catch (Exception e) 
			{
				throw new InvalidOperationException(e.Message, e);
			}
		}

		///-
		/// Contains the results of the k-means clustering algorithm applied to a graph.
		///-
		public sealed class Result 
		{
			[NotNull]
			private readonly DictionaryMapper<Cluster, PointD> clusterCentroids;

			internal Result([NotNull] DictionaryMapper<Cluster, PointD> clusterCentroids) 
			{
				this.clusterCentroids = clusterCentroids;
			}


			///-
			/// Gets the cluster index of nodes in the graph.
			///-
			[NotNull]
			public ResultItemMapping<INode, int> NodeClusterIds { get; internal set; }


			///-
			/// Gets a Cluster mapping for nodes in the graph.
			///-
			[NotNull]
			public ResultItemMapping<INode,Cluster> NodeClusters { get; internal set; }


			///-
			/// Gets all the clusters and their corresponding nodes.
			///-
			[NotNull]
			public ResultItemCollection<Cluster> Clusters { get; internal set; }


			///-
			/// Gets all the centroids of clusters.
			///-
			[NotNull]
			public ResultItemCollection<PointD> Centroids { get; internal set; }

			///-
			/// Returns the centroid of the given cluster.
			///-
			[NotNull]
			public PointD GetCentroid([NotNull] Cluster cluster)
			{
				// Throws for a cluster that did not come from this result.
				return clusterCentroids[cluster];
			}
		}


		///-
		/// The distance metric to use.
		///-
		public enum DistanceMetric 
		{
			///-
			/// The euclidean distance between points.
			///-
			Euclidean,
	
			///-
			/// The manhattan distance between points.
			///-
			Manhattan,
	
			///-
			/// The chebychev distance between points.
			///-
			Chebychev
		}
	}
}
