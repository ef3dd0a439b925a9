using System;
using System.Collections.Generic;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;

namespace zaldaNia.Algorithms
{
  
/// <summary>
/// A class containing methods for the partitioning of nodes into clusters. The algorithms in this
/// class calculate results that are typically stored in a mapper of cluster IDs.
/// </summary>
/// <seealso cref="Graph"/>
/// <seealso cref="INodeMap"/>
public static class Groups {
	private const sbyte METRIC_EUCLIDEAN = 0;
	private const sbyte METRIC_EUCLIDEAN_SQUARED = 1;
	private const sbyte METRIC_MANHATTAN = 2;
	private const sbyte METRIC_MAXIMUM = 3;

	/// <summary>
	/// Partitions the nodes of the input graph into the specified range of clusters by using the minimal
	/// <em>edge betweenness</em>. <br/>
	///
	/// The edge betweenness of an edge
	/// <em>e=(v,w)</em>
	///
	/// is defined as the number of shortest paths between all pairs of nodes containing
	/// <em>e</em>
	///
	/// .
	/// Edges connecting different clusters typically have higher betweenness. <br/>
	/// The algorithm greedily removes the edge with the highest betweenness from the set of edges until the
	/// number of disconnected groups lies within the given range. Finally, the edges removed from the edge
	/// set are added to their respective groups based on the shortest path, thereby generating larger
	/// clusters.
	/// </summary>
	/// <param name="graph">The graph instance the algorithm should perform on.</param>
	/// <param name="clusterIDs">A mapper that will be filled with the generated cluster ids.</param>
	/// <param name="directed">A value indicating whether the graph should be treated as directed or undirected.</param>
	/// <param name="minGroupCount">The minimal number of clusters, must be greater than
	/// <c> 0 </c>
	/// and smaller or equal to <c>maxGroupCount</c>.</param>
	/// <param name="maxGroupCount">The maximal number of clusters, must be greater than or equal to
	/// <c> 1 </c>
	/// and greater or equal to <c>minGroupCount</c>.</param>
	/// <param name="edgeCosts">Optional costs of the edges, may be <c>null</c>.</param>
	/// <returns> The number of clusters generated.</returns>
	public static int EdgeBetweennessClustering(Graph graph, INodeMap clusterIDs, bool directed, int minGroupCount, int maxGroupCount, IDataProvider edgeCosts) {
		if (graph.Empty) {
			return 0;
		}
		if (minGroupCount > maxGroupCount) {
			throw new ArgumentException("minGroupCount (" + minGroupCount + ") must not be greater than maxGroupCount (" + maxGroupCount + ")");
		}
		if (minGroupCount > graph.N) {
			throw new ArgumentException("minGroupCount (" + minGroupCount + ") must not be greater than graph.N() (" + graph.N + ")");
		}
		if (maxGroupCount <= 0) {
			throw new ArgumentException("maxGroupCount (" + maxGroupCount + ") must be greater than 0");
		}

		// The algorithm works on a copy, and the results are pushed back afterwards. The input
		// graph is therefore never modified, even though the clusterer may remove edges.
		var gc = new MappedGraphCopy(graph);
		AbortHandler.CopyHandler(graph, gc);

		IEdgeMap edgeCostsCopy = null;
		if (edgeCosts != null) {
			edgeCostsCopy = gc.CreateEdgeMap();
			gc.PullDoubleData(gc.GetEdgeCursor(), edgeCosts, edgeCostsCopy);
		}

		INodeMap clusterIDsCopy = gc.CreateNodeMap();
		// The ingoing ids are copied across as well, so that the clusterer sees the caller's
		// current values.
		gc.PullIntData(gc.GetNodeCursor(), clusterIDs, clusterIDsCopy);

		var numberOfClusters = new EdgeRemovalClusterer().Cluster(gc, clusterIDsCopy, minGroupCount, maxGroupCount, directed, edgeCostsCopy);

		gc.PushIntData(graph.GetNodeCursor(), clusterIDsCopy, clusterIDs);
		return numberOfClusters;
	}

	/// <summary>
	/// Partitions the nodes of the input graph into dense, i.e., highly connected components using <em>edge
	/// centrality</em>. The edge centrality of an edge <em>e</em> is defined as the ratio the total number
	/// of edges and the number of edges removed from the graph after removing <em>e</em>. Hence, intuitively
	/// speaking, edges connecting different clusters typically have higher centrality than edges connecting
	/// nodes within a cluster. As edge centrality measures the extension of a graph with respect to the edge
	/// cuts it induces, additional metrics need to be used for determining the quality of the obtained
	/// clustering. In particular, we propose using
	/// <code>
	/// connectivity-sparsity
	/// </code>
	///
	/// , where
	/// <i>sparsity</i>
	///
	/// reflects the
	/// <em>average quotient of edge weight and vertex count over all clusters</em>
	///
	/// . The algorithm greedily
	/// repeats removing the edge with the highest centrality as long as the result improves with respect to
	/// the metric. If the algorithm ends up with fewer clusters than allowed, the algorithm then successively
	/// splits up the larger clusters.
	/// </summary>
	/// <param name="graph">The graph instance the algorithm should perform on.</param>
	/// <param name="clusterIDs">The clustering that will be created from running the algorithm. This
	/// map is updated; its ingoing values (interpreted as integer values) are used for optimization.</param>
	/// <param name="qualityTimeRatio">The ratio of quality vs. computation time. A value close to
	/// <c> 0.0 </c>
	/// resembles better computation times but will rather result
	/// in unfavorable output groups; a value close to
	/// <c> 1.0 </c>
	/// resembles groups that serve a higher quality with
	/// respect to the selected metric, however, the algorithm may take much more time for more complex input graphs.
	/// </param>
	/// <param name="minGroupCount">The minimal number of clusters, must be greater than or equal to
	/// <c> 1 </c>
	/// and smaller or equal to <c>maxGroupCount</c>.</param>
	/// <param name="maxGroupCount">The maximal number of clusters, must be greater than or
	/// equal to <c>1</c> and greater or equal to <c>minGroupCount</c>.</param>
	/// <param name="refine">If set to true, edges connecting nodes with different ingoing cluster ids
	/// are not considered by the algorithm.</param>
	/// <returns> The number of clusters generated.</returns>
	public static int EdgeBetweennessClustering(Graph graph, INodeMap clusterIDs, double qualityTimeRatio, int minGroupCount, int maxGroupCount, bool refine) {
		if (graph.Empty) {
			return 0;
		}
		if (minGroupCount > maxGroupCount) {
			throw new ArgumentException("minGroupCount (" + minGroupCount + ") must not be greater than maxGroupCount (" + maxGroupCount + ")");
		}
		if (minGroupCount > graph.N) {
			throw new ArgumentException("minGroupCount (" + minGroupCount + ") must not be greater than graph.N() (" + graph.N + ")");
		}
		if (maxGroupCount <= 0) {
			throw new ArgumentException("maxGroupCount (" + maxGroupCount + ") must be greater than 0");
		}

		var gc = new MappedGraphCopy(graph);
		AbortHandler.CopyHandler(graph, gc);

		INodeMap clusterIDsCopy = gc.CreateNodeMap();
		gc.PullIntData(gc.GetNodeCursor(), clusterIDs, clusterIDsCopy);

		var hider = new LayoutGraphHider(gc);
		// The graph is simplified before clustering. Any edges hidden here, and by the refine step
		// below, stay out of the algorithm's view.
		hider.SimplifyGraph();

		if (refine) {
			IEdgeCursor ec = gc.GetEdgeCursor();
			while (ec.Ok) {
				Edge edge = ec.Edge;
				// With refine set, edges that cross ingoing clusters are hidden. The split can
				// then only subdivide the existing clusters, never merge them.
				if (clusterIDsCopy.GetInt(edge.Source) != clusterIDsCopy.GetInt(edge.Target)) {
					hider.Hide(edge);
				}
				ec.Next();
			}
		}

		var algorithm = new ComponentSplitter();
		// A ratio outside [0, 1] falls back to 0.5 rather than throwing.
		algorithm.ConfigureForRatio((qualityTimeRatio < 0 || qualityTimeRatio > 1) ? 0.5 : qualityTimeRatio);
		algorithm.SetMinParts(minGroupCount);
		// maxGroupCount is passed in as the iteration limit of the splitter.
		algorithm.SetMaxIterations(maxGroupCount);
		var numberOfClusters = algorithm.FindBestCut(gc, clusterIDsCopy);

		gc.PushIntData(graph.GetNodeCursor(), clusterIDsCopy, clusterIDs);
		return numberOfClusters;
	}

	/// <summary>
	/// Clusters the given graph so that every two nodes belonging to the same cluster are still connected even
	/// if any other node of the cluster is removed from the graph (in other words, no cluster contains so-called cutnodes).
	/// This algorithm first searches the input graph for biconnected components, which are the maximal subgraphs
	/// that have this property of being connected even after a node removal. After that, overlapping components are
	/// logically combined using the cut node property: since each cut node will be part of at least two
	/// biconnected components, all these components can be merged into one cluster. <br/>
	/// </summary>
	/// <param name="graph">The graph instance the algorithm should perform on.</param>
	/// <param name="groupIDs">A node map that will be used to store the clustering that is the result of this algorithm.</param>
	/// <returns> The number of clusters generated.</returns>
	public static int BiconnectedComponentGrouping(Graph graph, INodeMap groupIDs) {
		// A connected graph is clustered directly. Otherwise each connected component is clustered
		// on its own, and the local ids are shifted so that ids from different components never
		// collide.
		if (GraphChecker.IsConnected(graph)) {
			return doCluster(graph, groupIDs);
		}

		var gc = new MappedGraphCopy(graph);
		INodeMap clusterIDsCopy = gc.CreateNodeMap();
		INodeMap ccIDs = gc.CreateNodeMap();
		var cnbCC = GraphConnectivity.ConnectedComponents(gc, ccIDs);

		var gphm = new GraphPartitionManager(gc, ccIDs);
		gphm.HideAll();

		var cnbCluster = 0;
		var offset = 0;
		for (var c = 0; c < cnbCC; c++) {
			gphm.DisplayPartition(c);
			var curCluster = doCluster(gc, clusterIDsCopy);
			// A component without edges, such as a single node, yields 0 from doCluster but still
			// counts as one cluster. doCluster has already given its nodes index 0, so with the
			// offset they receive a distinct id.
			if (curCluster == 0) {
				curCluster = 1;
			}
			cnbCluster += curCluster;
			INodeCursor nc = gc.GetNodeCursor();
			while (nc.Ok) {
				Node n = nc.Node;
				// Local ids start at 0 in every component. For example, if the first component
				// produced 3 clusters, the second component's ids 0 and 1 become 3 and 4.
				clusterIDsCopy.SetInt(n, clusterIDsCopy.GetInt(n) + offset);
				nc.Next();
			}
			offset = cnbCluster;
		}
		gphm.UnhideAll();
		gc.PushIntData(graph.GetNodeCursor(), clusterIDsCopy, groupIDs);
		return cnbCluster;
	}

	/// <summary>
	/// Assigns biconnected-component clusters for one connected graph and returns how many clusters
	/// it made. A node whose components all have a single edge, or that has no edges, becomes a
	/// cluster of its own.
	/// </summary>
	private static int doCluster(Graph graph, INodeMap clusterIDs) {
		/*result map from node to comp representative*/
		INodeMap compIDs = Maps.CreateIndexNodeMap(new object[graph.N]);
		IEdgeMap compNumbers = Maps.CreateIndexEdgeMap(new int[graph.E]);
		// number of biconnected components
		var bcCnt = GraphConnectivity.BiconnectedComponents(
		  graph,
		  compNumbers,
		  Maps.CreateIndexNodeMap(new bool[graph.N])
		);
		/* build list of bicomponents => edge list components*/

		if (bcCnt < 1) {
			// A graph with no edges has no biconnected components. Returning 0 lets the caller
			// decide how to count such a part.
			return 0;
		}

		/* Union find would be possible instead	 */
		var bcomps = GraphConnectivity.ToEdgeListArray(graph, compNumbers, bcCnt);
		// sort list of components for ascending size
		ArrayUtilities.SortArrayWithComparer(bcomps, new EdgeCountComparer());
		/* for each component which holds >1 edges create index list */
		for (var c = 0; c < bcomps.Length; c++) {
			// The components are visited in ascending edge count. A cut node shared by several
			// components ends up with the id of the largest of them, because that one is written
			// last.
			var bc = bcomps[c];
			// Components that hold only one edge are bridges. They give no id to their end nodes,
			// so those nodes keep the id of a larger component or none at all.
			if (bc.Count > 1) {
				IEdgeCursor ec = bc.Edges();
				while (ec.Ok) {
					Edge e = ec.Edge;
					// The first edge of the component serves as its id. All nodes written from the
					// same component map to one key, and id2index later turns that key into a
					// dense cluster index.
					var id = bc.FirstEdge();
					compIDs.Set(e.Source, id);
					compIDs.Set(e.Target, id);
					ec.Next();
				}
			}
		}

		/* number of actual clusters*/
		var cClusters = 0;
		var id2index = new HashMap();

		INodeCursor nc = graph.GetNodeCursor();

		while (nc.Ok) {
			Node n = nc.Node;
			var compID = compIDs.Get(n);
			int? clusterIndex;
			// A node with no component id always gets a fresh index. It must not share the null
			// key in id2index with other such nodes.
			if (compID == null) {
				clusterIndex = cClusters++;
			} else {
				clusterIndex = ((int?)id2index[compID]);
			}
			// This is only null the first time a component id is seen. The new index is stored
			// under that id so that later nodes of the same component reuse it.
			if (clusterIndex == null) {
				clusterIndex = cClusters++;
				id2index[compID] = clusterIndex;
			}
			clusterIDs.SetInt(n, (int)clusterIndex);
			nc.Next();
		}
		return cClusters;
	}

	/// <summary>
	/// Builds a <see cref="Dendrogram"/> for the given graph using hierarchical clustering.
	/// </summary>
	/// <param name="graph"> the input <see cref="Graph"/> </param>
	/// <param name="distances"> the distance provider as a measure of dissimilarity of nodes </param>
	/// <param name="linkage"> the linkage type as a measure of dissimilarity between clusters </param>
	/// <returns> the dendrogram of the clustering </returns>
	public static Dendrogram HierarchicalClustering(Graph graph, INodeDistanceProvider distances, Linkage linkage) {
		return HierarchicalClusterer.BuildDendrogram(graph, distances, (sbyte)linkage);
	}

	/// <summary>
	/// Partitions the nodes of the given graph using hierarchical clustering and a dissimilarity cut-off.
	/// </summary>
	/// <param name="graph">  the input <see cref="Graph"/> </param>
	/// <param name="clusterIDs"> a <see cref="zaldaNia.Algorithms.INodeMap"/> the results will be added on </param>
	/// <param name="distances"> the distance provider as a measure of dissimilarity of nodes </param>
	/// <param name="linkage"> the linkage type as a measure of dissimilarity between clusters
	/// </param>
	/// <param name="cutOff"> only clusters with maximum measure of dissimilarity
	/// </param>
	/// <returns> the number of clusters found
	/// </returns>
	public static int HierarchicalClustering(Graph graph, INodeMap clusterIDs, INodeDistanceProvider distances, Linkage linkage, double cutOff) {
		return HierarchicalClusterer.ClusterByCutOff(graph, clusterIDs, distances, cutOff, (sbyte)linkage);
	}

	/// <summary>
	/// Partitions the nodes of the given graph into a given number of clusters using hierarchical clustering.
	/// </summary>
	/// <param name="graph"> the input <see cref="Graph"/> </param>
	/// <param name="clusterIDs"> a <see cref="zaldaNia.Algorithms.INodeMap"/> the results will be added on </param>
	/// <param name="distances"> the distance provider as a measure of dissimilarity of nodes </param>
	/// <param name="linkage">  the linkage type as a measure of dissimilarity between clusters
	/// </param>
	/// <param name="maxCluster">  the maximum number of clusters to be generated
	/// </param>
	/// <returns> the number of clusters found
	/// </returns>
	public static int HierarchicalClustering(Graph graph, int maxCluster, INodeMap clusterIDs, INodeDistanceProvider distances, Linkage linkage) {
		return HierarchicalClusterer.ClusterToMaxCount(graph, maxCluster, clusterIDs, distances, (sbyte)linkage);
	}

	/// <summary>
	/// Creates a clustering based on a graph's nodes using the <em>K-Means algorithm</em>. Given a input parameter <c>k</c>,
	/// this algorithm generates a partition of <c>k</c> clusters for the graph.
	/// </summary>
	/// <param name="graph">the input <see cref="Graph"/></param>
	/// <param name="clusterIDs"> a <see cref="zaldaNia.Algorithms.INodeMap"/> to save the results to</param>
	/// <param name="nodePositions"> a <see cref="IDataProvider"/> carrying pairs of x- and y-coordinates</param>
	/// <param name="distanceMetric"> the <see cref="DistanceMetric"/> to use</param>
	/// <param name="numberOfClusters"> the desired number of clusters to be generated</param>
	/// <param name="iterations"> the maximum number of iterations to optimize the cluster centroids, will early-out if the algorithm converges</param>
	/// <param name="centroids"> an optional array containing initial locations for the cluster centroids
	/// </param>
	public static int KMeansClustering(Graph graph, INodeMap clusterIDs, IDataProvider nodePositions, DistanceMetric distanceMetric, int numberOfClusters, int iterations = 100, YPoint[] centroids = null) {
		if (centroids == null) {
			// Without given centroids, an all-null array is passed in. prepareCentroids then
			// replaces it with random node positions.
			centroids = new YPoint[numberOfClusters];
		}

		var kMeansClustering = new KMeansClusterer(graph, clusterIDs, nodePositions, (sbyte)distanceMetric, numberOfClusters, iterations, centroids);
		return kMeansClustering.Run();
	}

	/// <summary>
	/// The metric codes are the METRIC_* constants. The squared Euclidean metric skips the square
	/// root, so its values grow quadratically with distance; for example, (0,0) to (3,4) gives 25
	/// rather than 5. Any other code throws.
	/// </summary>
	internal static double ComputeDistance(YPoint point1, YPoint point2, sbyte distanceMetric) {
		double distance;
		switch (distanceMetric) {
			case METRIC_EUCLIDEAN: {
				distance = point1.DistanceTo(point2);
				break;
				}
			case METRIC_EUCLIDEAN_SQUARED: {
				distance = Math.Pow((point1.X - point2.X), 2) + Math.Pow((point1.Y - point2.Y), 2);
				break;
				}
			case METRIC_MANHATTAN: {
				distance = Math.Abs(point1.X - point2.X) + Math.Abs(point1.Y - point2.Y);
				break;
				}
			case METRIC_MAXIMUM: {
				distance = Math.Max(Math.Abs(point1.X - point2.X), Math.Abs(point1.Y - point2.Y));
				break;
				}
			default: {
				throw new ArgumentException("Unsupported distance metric: " + distanceMetric);
				}
		}
		return distance;
	}

	/// <summary>
	/// Implements the K-Means clustering algorithm.
	/// </summary>
	private class KMeansClusterer {
		private Graph graph;
		private INodeMap clusterIDs;
		private IDataProvider nodePositions;
		private sbyte distanceMetric;
		private int numberOfClusters;
		private int maxIterations;
		private YPoint[] centroids;

		///<summary>
		/// Creates a new instance of the K-Means clustering algorithm to calculate <c>numberOfClusters</c> in the
		/// graph instance <c>graph</c> by using the node positions provided in <c>nodePositions</c>. The centroid
		/// of each cluster will be taken from the given centroids array if it contains a non-null value for every
		/// cluster. Otherwise the centroids will be initialized with the positions of randomly chosen nodes.
		///</summary>
		/// <param name="graph">The graph to determine the clusters for.</param>
		/// <param name="clusterIDs">The node map to store the cluster's index in that the given node belongs to.</param>
		/// <param name="nodePositions">The provider containing the x-/y-coordinates for each node.</param>
		/// <param name="distanceMetric">The distance metric to use.</param>
		/// <param name="numberOfClusters">The number of clusters to determine.</param>
		/// <param name="iterations">The number of iterations to perform for the centroid re-calculation.</param>
		/// <param name="centroids">The initial centroids. May contain null values.</param>
		public KMeansClusterer(Graph graph, INodeMap clusterIDs, IDataProvider nodePositions, sbyte distanceMetric, int numberOfClusters, int iterations, YPoint[] centroids) {
			this.graph = graph;
			this.clusterIDs = clusterIDs;
			this.nodePositions = nodePositions;
			this.distanceMetric = distanceMetric;
			// When more clusters are requested than there are nodes, the count becomes half the
			// node count, or 2 when there are at most two nodes. For example, a request for 10
			// clusters on 6 nodes gives 3.
			if (numberOfClusters > graph.NodeCount) {
				this.numberOfClusters = graph.NodeCount <= 2 ? 2 : graph.NodeCount / 2;
			} else {
				this.numberOfClusters = numberOfClusters;
			}
			maxIterations = iterations;
			this.centroids = centroids;
		}

		///	<summary>
		///	 Performs the algorithm's run.
		///	</summary>
		public virtual int Run() {
			// Each entry holds the node list of one cluster, and its index matches the index into
			// centroids.
			var clusters = new ObjectArrayList();
			initializeClusterMapWithNoneNodes(clusters);
			// Centroids must be ready before the first assignment, because assignClusters reads
			// centroids[0] without a check.
			prepareCentroids();
			// The first assignment fills the lists that the loop then uses to recompute the
			// centroids.
			assignClusters(clusters);

			// cluster the graph nodes iteratively
			var changed = true;
			var iterations = 0;
			// The loop stops once no node changes its cluster, or after maxIterations rounds. With
			// maxIterations at or below 0, only the initial assignment is kept.
			while (changed) {
				if (iterations >= maxIterations) {
					// stop after the maximum number of iterations
					break;
				}
				for (var i = 0; i < clusters.Count; i++) {
					var cluster = (ObjectArrayList)clusters[i];
					centroids[i] = calculateCentroid(cluster);
				}

				// after assigning the nodes to clusters, we do not need the previous cluster anymore
				clearAndFreeClusterListCapacity(clusters);

				changed = assignClusters(clusters);
				iterations++;
			}

			// remove all clusters without nodes
			clearEmptyClusterLists(clusters);

			// convert the generated clusters into the format that is expected
			// i.e. the cluster id map shall contain the cluster's index for each node
			for (var clusterNumber = 0; clusterNumber < clusters.Count; clusterNumber++) {
				var cluster = (ObjectArrayList)clusters[clusterNumber];
				for (var j = 0; j < cluster.Count; j++) {
					Node node = (Node)cluster[j];
					clusterIDs.SetInt(node, clusterNumber);
				}
			}

			return clusters.Count;
		}

		///<summary>
		/// Clears the node lists of all clusters.
		///</summary>
		private void clearAndFreeClusterListCapacity(ObjectArrayList clusters) {
			IToggleable c = clusters.GetIterator();
			while (c.IsEnabled()) {
				((ObjectArrayList)c.GetValue()).Clear();
			}
		}

		///<summary>
		/// Initializes the list of clusters with the number of clusters required to have empty node lists.
		/// Also initializes all nodes in the given graph to belong to cluster 0.
		///</summary>
		private void initializeClusterMapWithNoneNodes(ObjectArrayList clusters) {
			for (var i = 0; i < numberOfClusters; i++) {
				clusters.Add(new ObjectArrayList());
			}

			// as the cluster IDs don't have to be initialized, we don't write 'null' values but actually 0.
			INodeCursor nc = graph.GetNodeCursor();
			while (nc.Ok) {
				Node node = nc.Node;
				// Every node starts in cluster 0. A node whose first nearest centroid is 0
				// therefore counts as unchanged in the first assignment.
				clusterIDs.SetInt(node, 0);
				nc.Next();
			}
		}

		///<summary>
		/// Initializes the cluster's centroids, either from a given array containing non-null values, or with the positions of random nodes.
		///</summary>
		private void prepareCentroids() {
			int nonNullCentroids = 0;
			for (var i = 0; i < centroids.Length; i++) {
				if (centroids[i] != null) {
					nonNullCentroids++;
				}
			}
			// The given centroids are used only if exactly numberOfClusters of them are non-null.
			// Otherwise all of them are replaced.
			if (nonNullCentroids != numberOfClusters) {
				centroids = new YPoint[numberOfClusters];
				Node[] nodes = graph.GetNodeArray();
				// The fixed seed makes the random choice of start nodes, and with it the
				// clustering, repeat from run to run. Two centroids may land on the same node.
				var rand = new LcgRandom(42L);
				for (var i = 0; i < numberOfClusters; i++) {
					var index = rand.Next(nodes.Length);
					centroids[i] = (YPoint)nodePositions.Get(nodes[index]);
				}
			}
		}

		///<summary>
		/// Calculates a cluster's centroid coordinate.
		///</summary>
		private YPoint calculateCentroid(ObjectArrayList cluster) {
			double totalX = 0;
			double totalY = 0;

			var clusterSize = cluster.Count;
			for (var i = 0; i < clusterSize; i++) {
				Node node = (Node)cluster[i];
				totalX += ((YPoint)nodePositions.Get(node)).X;
				totalY += ((YPoint)nodePositions.Get(node)).Y;
			}
			// An empty cluster gets its centroid at the origin, which avoids dividing by zero.
			if (clusterSize == 0) {
				return new YPoint(0, 0);
			}
			return new YPoint(totalX / clusterSize, totalY / clusterSize);
		}

		///<summary>
		/// Assigns all nodes to a cluster based on which cluster's centroid is the closest to on of the nodes.
		///</summary>
		private bool assignClusters(ObjectArrayList clusters) {
			var changed = false;
			INodeCursor nc = graph.GetNodeCursor();
			while (nc.Ok) {
				Node node = nc.Node;
				var nodeCoords = (YPoint)nodePositions.Get(node);

				var minDistance = ComputeDistance(nodeCoords, centroids[0], distanceMetric);
				var clusterNumber = 0;

				for (var i = 1; i < centroids.Length; i++) {
					var currentDistance = ComputeDistance(nodeCoords, centroids[i], distanceMetric);
					// The >= means that on equal distances the higher cluster index wins.
					if (minDistance >= currentDistance) {
						minDistance = currentDistance;
						clusterNumber = i;
					}
				}

				// assign the node to the determined cluster
				((ObjectArrayList)clusters[clusterNumber]).Add(node);  // always add the node to its cluster even if it is already contained
				// before we must make sure that the node belongs to another cluster than before
				if (clusterNumber != clusterIDs.GetInt(node)) {
					clusterIDs.SetInt(node, clusterNumber);
					changed = true;
				}

				nc.Next();
			}
			return changed;
		}

		///<summary>
		/// Removes all clusters that contain no nodes.
		///</summary>
		private void clearEmptyClusterLists(ObjectArrayList clusters) {
			IToggleable c = clusters.GetIterator();
			while (c.IsEnabled()) {
				if (((ObjectArrayList)c.GetValue()).IsEmpty()) {
					c.Toggle();
				}
			}
		}
	}

	/// <summary>
	/// Implementation of the hierarchical clustering algorithm. The public static methods simply delegate to it.
	/// </summary>
	private class HierarchicalClusterer {
		private const sbyte LINKAGE_COMPLETE = 0;
		private const sbyte LINKAGE_SINGLE = 1;
		private const sbyte LINKAGE_AVERAGE = 2;

		internal static int ClusterToMaxCount(Graph graph, int maxCluster, INodeMap clusterIDs, INodeDistanceProvider distances, sbyte linkage) {
			Dendrogram den = BuildDendrogram(graph, distances, linkage);
			int nCluster;
			// maxCluster must lie between 1 and the node count, or the method throws.
			if (maxCluster > 0 && maxCluster <= graph.N) {
				if (maxCluster == 1) {
					INodeCursor graphNodes = den.GetNodeCursor();
					while (graphNodes.Ok) {
						Node n = den.GetOriginalNode(graphNodes.Node);
						if (n != null) {
							clusterIDs.SetInt(n, 0);
						}
						graphNodes.Next();
					}
					return 1;
				} else {
					nCluster = 1;
					while (nCluster < maxCluster) {
						// The last created dendrogram node is the most recent merge. Removing
						// merges from the top splits the tree into components, one more per
						// removal, until enough clusters exist.
						den.RemoveNode(den.GetLastNode());
						NodeList[] clusters = den.GetConnectedComponents();
						nCluster = clusters.Length;
						// Ids are written only in the round that reaches maxCluster. The leaves of
						// each component get that component's index.
						if (nCluster >= maxCluster) {
							for (var cNr = 0; cNr < nCluster; cNr++) {
								INodeCursor curCluster = clusters[cNr].Nodes();
								while (curCluster.Ok) {
									Node n = den.GetOriginalNode(curCluster.Node);
									if (n != null) {
										clusterIDs.SetInt(n, cNr);
									}
									curCluster.Next();
								}
							}
						}
					}
				}
			} else {
				throw new ArgumentException("Maximum number of clusters must be greater than zero and smaller thanor equal to the number of nodes in the given graph.");
			}
			return nCluster;
		}

		internal static int ClusterByCutOff(Graph graph, INodeMap clusterIDs, INodeDistanceProvider distances, double cutOff, sbyte linkage) {
			Dendrogram den = BuildDendrogram(graph, distances, linkage);
			// A negative cutOff is treated as 0.
			if (cutOff < 0) {
				cutOff = 0;
			}
			INodeCursor nc = den.GetNodeCursor();
			while (nc.Ok) {
				Node n = nc.Node;
				// Removing every merge node above the cut-off leaves subtrees whose merges all lie
				// within it. Each remaining component then becomes one cluster, and leaves, whose
				// dissimilarity is 0, always remain.
				if (den.GetDissimilarityValue(n) > cutOff) {
					den.RemoveNode(n);
				}
				nc.Next();
			}

			NodeList[] clusters = den.GetConnectedComponents();
			for (var i = 0; i < clusters.Length; i++) {
				NodeList nl = clusters[i];
				INodeCursor nlCursor = nl.Nodes();
				while (nlCursor.Ok) {
					Node curNode = nlCursor.Node;
					if (den.GetOriginalNode(curNode) != null) {
						clusterIDs.SetInt(den.GetOriginalNode(curNode), i);
					}

					nlCursor.Next();
				}
			}
			return clusters.Length;
		}

		/// <summary>
		/// The linkage code must be one of the LINKAGE_* constants. The resulting dendrogram has
		/// the n input leaves on level 0 and n-1 merge nodes above them.
		/// </summary>
		internal static Dendrogram BuildDendrogram(Graph graph, INodeDistanceProvider distances, sbyte linkage) {
			if (!(linkage == LINKAGE_AVERAGE || linkage == LINKAGE_SINGLE || linkage == LINKAGE_COMPLETE)) {
				throw new ArgumentException("Unknown linkage");
			}

			var nc = graph.NodeCount;
			// dist is an n by n matrix indexed in node cursor order. Its raw values are kept for
			// average linkage, while distances2 is a working copy that gets updated as clusters
			// merge.
			var dist = (double[][])LangSupport.NewJaggedArray(typeof(double), nc, nc); // matrix of dissimilarities
			var nIt = 0;
			INodeCursor nodes = graph.GetNodeCursor();
			while (nodes.Ok) {
				Node node = nodes.Node;
				var innerIt = 0;
				INodeCursor secondNodes = graph.GetNodeCursor();
				while (secondNodes.Ok) {
					Node secondNode = secondNodes.Node;
					var value = distances.GetDistance(node, secondNode);
					dist[nIt][innerIt] = value >= 0 ? value : 0; // negative values would corrupt the algorithm
					secondNodes.Next();
					innerIt++;
				}
				nodes.Next();
				nIt++;
			}

			// This array has one slot per merge level. The leaves read it before it is filled and
			// so receive a dissimilarity of 0.
			var originalDist = new double[graph.N];

			var distances2 = CopyDistances(dist);
			IDictionary<object, object> index2MyNodelists = new HashMap();
			var dendogram = new Dendrogram();
			var clusterMap = new HashMap();
			var index2Nodes = new HashMap();
			var index = 0;
			// add the original nodes as leafs to the dendrogram
			var graphNodes = graph.GetNodeArray();
			var originalNodeList = new ObjectArrayList();

			for (var i = 0; i < distances2.Length; i++) {
				var nl = new NodeList();
				Node originalNode = graphNodes[i];
				nl.Add(originalNode);

				var mynl = new Cluster(nl, 0);
				mynl.level = index;
				originalNodeList.Add(mynl);

				// Row and column i stand for the cluster that currently contains leaf i. After a
				// merge, the slot minY holds the merged cluster and minX is retired.
				index2MyNodelists[i] = mynl;
				Node den = dendogram.CreateNode();

				dendogram.SetLevel(den, index);
				dendogram.SetDissimilarity(den, originalDist[i]);
				dendogram.SetOriginalNode(den, originalNode);
				NodeList[] clusters = new NodeList[1];
				clusters[0] = new NodeList(originalNode);
				dendogram.SetClusterNodes(den, clusters);
				clusterMap[mynl] = den;
			}
			index2Nodes[index] = originalNodeList;

			// first index is irrelevant
			originalDist[0] = 0;

			var indeciesOfMinimumInRow = FindIndeciesOfMinimumInEachRow(distances2);
			for (var i = 0; i < distances2.Length - 1; i++) {
				//////////////////////////////////
				//	M A I N - M E T H O D
				/////////////////////////////////
				index++;
				var minDistance = new Point2D();
				// This scans only the strict lower triangle for the smallest remaining distance.
				// Retired rows and columns hold PositiveInfinity and are never picked.
				var levelValue = FindMinimumInTriangularMatrix(distances2, minDistance);
				originalDist[index] = levelValue;
				var minX = LangSupport.TruncateToInt(minDistance.X);
				var minY = LangSupport.TruncateToInt(minDistance.Y);

				var MyNodeList1 = (Cluster)index2MyNodelists[minX];
				var MyNodeList2 = (Cluster)index2MyNodelists[minY];
				// s is the list of clusters after this merge: all clusters from the previous level
				// except the two merged ones, plus their union.
				var myNl = (ObjectArrayList)index2Nodes[index - 1];
				var s = new ObjectArrayList();
				for (var c = 0; c < myNl.Count; c++) {
					var myNl_it = (Cluster)myNl[c];
					if (!myNl_it.Equals(MyNodeList1) && !myNl_it.Equals(MyNodeList2)) {
						s.Add(myNl_it);
					}
				}

				var mynl = MyNodeList1.Duplicate();
				mynl.AddAll(MyNodeList2);
				s.Add(mynl);

				index2Nodes[index] = s;
				// The merged cluster takes over slot minY, and clusterMap maps it to the new
				// parent node, so that later merges link to that parent.
				index2MyNodelists[minY] = mynl;
				// represents a cluster

				// dendogram stuff //
				Node dendMin = (Node)clusterMap[MyNodeList1];
				Node dendMin2 = (Node)clusterMap[MyNodeList2];

				Node parent = dendogram.CreateNode();
				dendogram.SetDissimilarity(parent, levelValue);
				// Merge nodes get levels 1 to n-1. Since SetLevel also records the node under
				// that level, the last merge is the highest level.
				dendogram.SetLevel(parent, index);
				dendogram.CreateEdge(parent, dendMin);
				dendogram.CreateEdge(parent, dendMin2);
				NodeList[] clusterNodes = new NodeList[2];
				clusterNodes[0] = MyNodeList1.nodes;
				clusterNodes[1] = MyNodeList2.nodes;
				clusterMap[mynl] = parent;
				dendogram.SetClusterNodes(parent, clusterNodes);

				// update dist
				for (var col = 0; col < distances2.Length; col++) {
					var firstCluster = ((Cluster)index2MyNodelists[col]).nodes;
					var secondCluster = MyNodeList2.nodes;
					var thirdCluster = MyNodeList1.nodes;
					double updatedMinDistances;
					if (linkage == LINKAGE_AVERAGE) {
						// Average linkage sums the raw pairwise distances from dist and then
						// divides by the number of pairs. For example, with a cluster of 2 against
						// merged clusters of 1 and 3, the sum is divided by 2·4 = 8.
						updatedMinDistances = CalculateUpdatedDistance(dist, firstCluster, secondCluster, thirdCluster, linkage);
					} else {
						updatedMinDistances = CalculateUpdatedDistance(distances2, firstCluster, secondCluster, thirdCluster, linkage);
					}
					// Slots already set to PositiveInfinity belong to retired clusters and stay
					// that way.
					if (distances2[col][minY] != double.PositiveInfinity) {
						if (linkage == LINKAGE_AVERAGE) {
							distances2[col][minY] = updatedMinDistances / (firstCluster.Count * (thirdCluster.Count + secondCluster.Count));
						} else {
							distances2[col][minY] = updatedMinDistances;
						}
						distances2[minY][col] = distances2[col][minY];
					}
				}
				// The diagonal of the merged slot is set to infinity so the cluster can never be
				// paired with itself.
				distances2[minY][minY] = double.PositiveInfinity;

				// Set distance double.PositiveInfinity so that minX column will never be used again
				for (var allRow = 0; allRow < distances2.Length; allRow++) {
					distances2[allRow][minX] = double.PositiveInfinity;
					distances2[minX][allRow] = double.PositiveInfinity;
				}

				// UPDATE INDECIES OF MIN


				for (var row = 0; row < distances2.Length; row++) {
					if (indeciesOfMinimumInRow[row] == minX) {
						indeciesOfMinimumInRow[row] = minY;
					}
					var index1 = indeciesOfMinimumInRow[minY];
					if (distances2[minY][row] < distances2[minY][index1]) {
						indeciesOfMinimumInRow[minY] = row;
					}
				}
			}

			// The node created last is the final merge, which joins everything into one tree, so
			// it becomes the root.
			dendogram.SetRoot(dendogram.GetNodeArray()[dendogram.NodeCount - 1]);
			return dendogram;
		}

		private static double[][] CopyDistances(double[][] distances2) {
			var copydist = new double[distances2.Length][];
			for (var i = 0; i < distances2.Length; i++) {
				copydist[i] = new double[distances2[i].Length];
				for (var j = 0; j < distances2[i].Length; j++) {
					copydist[i][j] = distances2[i][j];
				}
			}
			return copydist;
		}

		/// <summary>
		/// This combines the linkage value of firstCluster against each of the two merged clusters.
		/// It returns the pairwise minimum for single linkage, the maximum for complete linkage,
		/// and the sum for average linkage.
		/// </summary>
		private static double CalculateUpdatedDistance(double[][] distance, NodeList firstCluster, NodeList secondCluster, NodeList thirdCluster, sbyte linkage) {
			double membershipDistance;
			if (linkage == LINKAGE_SINGLE) {
				membershipDistance = double.MaxValue;
			} else if (linkage == LINKAGE_COMPLETE) {
				// double.Epsilon is the smallest positive double, which serves here as the start
				// value for taking a maximum.
				membershipDistance = double.Epsilon;
			} else {
				membershipDistance = 0;
			}

			var membershipOfLowClusterNumber = GetMembershipValues(distance, firstCluster, thirdCluster, linkage, membershipDistance);
			var membershipOfHighClusterNumber = GetMembershipValues(distance, firstCluster, secondCluster, linkage, membershipDistance);

			if (linkage == LINKAGE_SINGLE) {
				membershipDistance = Math.Min(membershipOfLowClusterNumber, membershipOfHighClusterNumber);
			} else if (linkage == LINKAGE_COMPLETE) {
				membershipDistance = Math.Max(membershipOfLowClusterNumber, membershipOfHighClusterNumber);
			} else {
				membershipDistance = membershipOfLowClusterNumber + membershipOfHighClusterNumber;
			}

			return membershipDistance;
		}

		private static double GetMembershipValues(double[][] distance, NodeList firstCluster, NodeList secondCluster, sbyte linkage, double membershipDistance) {
			// for all n1 in c1
			var nodeIterator = firstCluster.Nodes();
			while (nodeIterator.Ok) {
				Node n = nodeIterator.Node;
				// for all n2 in c2
				var innerNodeIterator = secondCluster.Nodes();
				while (innerNodeIterator.Ok) {
					Node m = innerNodeIterator.Node;
					var current = distance[n.Index][m.Index];
					if (linkage == LINKAGE_SINGLE) {
						membershipDistance = Math.Min(current, membershipDistance);
					} else if (linkage == LINKAGE_COMPLETE) {
						// For complete linkage, infinite entries are skipped, so retired slots do
						// not take over the maximum.
						membershipDistance = distance[n.Index][m.Index] != double.PositiveInfinity ? Math.Max(current, membershipDistance) : membershipDistance;
					} else {
						membershipDistance += current;
					}
					innerNodeIterator.Next();
				}
				nodeIterator.Next();
			}
			return membershipDistance;
		}

		private static int[] FindIndeciesOfMinimumInEachRow(double[][] a) {
			var output = new int[a.Length];
			for (var i = 0; i < a.Length; i++) {
				var index = 0;
				for (var j = 0; j < a[i].Length; j++) {
					if (a[i][j] < a[i][index]) {
						index = j;
					}
				}
				output[i] = index;
			}
			return output;
		}

		/// <summary>
		/// The row and column of the minimum are written into minimumIndex, with row &gt; col, so X
		/// is always the larger slot. If no entry is below int.MaxValue, the indices stay at their
		/// initial values.
		/// </summary>
		private static double FindMinimumInTriangularMatrix(double[][] matrix, Point2D minimumIndex /* OUT PARAMETER */) {
			double min = int.MaxValue;
			for (var row = 0; row < matrix.Length; row++) {
				for (var col = 0; col <= row; col++) {
					if (row != col && matrix[row][col] < min) {
						min = matrix[row][col];
						minimumIndex.SetLocation(row, col);
					}
				}
			}
			return min;
		}
	}

	/* helper class that sorts edge lists by ascending size */

	private sealed class EdgeCountComparer : IComparer<object> {
		public int Compare(object edge1, object edge2) {
			// Subtracting the counts is safe from overflow because edge counts are non-negative
			// ints.
			return ((EdgeList)edge1).Count - ((EdgeList)edge2).Count;
		}
	}

	/// <summary>
	/// Used only internally in <see cref="HierarchicalClusterer"/>
	/// </summary>
	private class Cluster {
		internal NodeList nodes;
		internal int level;

		private Cluster() {
			nodes = new NodeList();
			level = 0;
		}

		internal Cluster(NodeList nl, int level) {
			nodes = nl;
			this.level = level;
		}

		/// <summary>
		/// This copies into a fresh NodeList, so adding the other cluster's nodes afterwards does
		/// not change the original.
		/// </summary>
		internal Cluster Duplicate() {
			var myNodeList = new Cluster();
			myNodeList.level = level;
			INodeCursor snc = Members.Nodes();
			while (snc.Ok) {
				Node n = snc.Node;
				myNodeList.AddSingle(n);
				snc.Next();
			}
			return myNodeList;
		}

		internal void AddAll(Cluster aList) {
			INodeCursor thirdCluster = aList.nodes.Nodes();
			while (thirdCluster.Ok) {
				Node n = thirdCluster.Node;
				nodes.Add(n);
				thirdCluster.Next();
			}
		}

		public virtual NodeList Members {
			get {
				return nodes;
			}
		}

		private void AddSingle(Node n) {
			nodes.Add(n);
		}
	}

	/// <summary>
	/// A <see cref="Dendrogram"/> is a mapping of all the
	/// <c> original nodes </c>
	/// of a given
	/// <see cref="Graph"/> onto an output structure. A dendrogram is
	/// a graph of <i>Nodes</i> that form a binary tree. <p>
	/// Every node in this tree can mapped back via <see cref="Dendrogram.GetOriginalNode"/> to a node in the graph. If there is no
	/// mapping possible a null is returned for this call. In particular only leafs of the dendrogram possibly have an original node.
	/// </p><p>
	/// Typically this structure is generated during Clustering calls in the <see cref="Groups"/>
	/// e.g. in a call to <see cref="Groups.HierarchicalClustering(Graph,INodeDistanceProvider,Linkage)"/>
	/// </p>
	/// </summary>
	public class Dendrogram {
		readonly Graph graph;
		private Node rootNode;
		private INodeMap node2Level;
		private HashMap level2Node;
		private INodeMap node2OriginalNode;
		private INodeMap node2DissimilarityValues;
		private INodeMap node2Cluster;
		private int maxLevel;

		internal Dendrogram() {
			graph = new Graph();
			node2Level = Maps.CreateHashedNodeMap();
			level2Node = new HashMap();
			node2OriginalNode = Maps.CreateHashedNodeMap();
			node2DissimilarityValues = Maps.CreateHashedNodeMap();
			node2Cluster = Maps.CreateHashedNodeMap();
		}

		/// <summary>
		/// Returns the root node of the dendrogram.
		/// </summary>
		/// <returns> the root node of the dendrogram </returns>
		/// <seealso cref="Root"/>
		public virtual Node Root {
			get {
				return rootNode;
			}
		}

		internal void RemoveNode(Node node) {
			graph.RemoveNode(node);
		}

		internal void SetRoot(Node value) {
			rootNode = value;
		}

		/// <summary>
		/// Returns the children of the given <c> Node </c>.
		/// </summary>
		/// <param name="parent"> the <see cref="Node"/> that should be returned the children of </param>
		/// <returns> the children of the <see cref="Node"/> that was given as a
		///                             parameter </returns>
		/// <seealso cref="GetChildren"/>
		public virtual NodeList GetChildren(Node parent) {
			return new NodeList(parent.GetSuccessorCursor());
		}

		internal void SetLevel(Node node, int level) {
			maxLevel = Math.Max(maxLevel, level);
			node2Level.SetInt(node, level);
			// Each level maps to one node, and a later node with the same level replaces the
			// earlier entry.
			level2Node[level] = node;
		}

		/// <summary> Returns the level of the given
		/// <see cref="zaldaNia.Algorithms.Node"/>, where leafs of the
		/// <see cref="Dendrogram"/> are on level
		/// <c> 0 </c>
		/// and the root is on the
		/// maximum level. <p> Every node of the
		/// <see cref="Dendrogram"/> will be on a level between
		/// <c> 0 </c>
		/// and the maximum level. </p><p> Two different nodes can have the same level.
		/// </p></summary>
		/// <param name="node"> a node in this <see cref="Dendrogram"/>
		/// </param>
		/// <returns> the level of the node in the <see cref="Dendrogram"/>
		/// </returns>
		/// <seealso cref="GetLevel"/>
		public virtual int GetLevel(Node node) {
			return node2Level.GetInt(node);
		}

		/// <summary>
		/// Returns the <see cref="zaldaNia.Algorithms.Node"/> at the
		/// particular level of the <see cref="Dendrogram"/>.
		/// </summary> <param name="level">
		/// <c> level </c>
		/// must be a value within the range
		/// <c> 0 &lt;= level &lt;= n - 1 </c>
		/// where
		/// <c> n </c>
		/// is the number of nodes of this
		/// <see cref="Dendrogram"/>.
		/// </param>
		/// <returns> the <see cref="zaldaNia.Algorithms.Node"/> at the
		///                             given level
		/// </returns>
		/// <seealso cref="GetLevel"/>
		public virtual Node GetNodeAtLevel(int level) {
			if (level < 0 || level > NodeCount - 1) {
				throw new ArgumentException("Invalid level input");
			}
			return (Node)level2Node[level];
		}

		internal void SetOriginalNode(Node node, Node originalNode) {
			node2OriginalNode.Set(node, originalNode);
		}

		/// <summary>
		/// Returns the associated <see cref="Node"/> of the
		/// <see cref="Graph"/> that the
		/// <see cref="Dendrogram"/> was built from. This node may be
		/// <c> null </c>
		/// if the given node is not a
		/// leaf of the <see cref="Dendrogram"/>.
		/// </summary> <param name="node">
		/// a <see cref="Node"/> of the <see cref="Dendrogram"/>
		/// </param>
		/// <returns> the original input <see cref="Node"/> or
		/// <c> null </c>
		/// if is not available
		/// </returns>
		/// <seealso cref="GetOriginalNode"/>
		public virtual Node GetOriginalNode(Node node) {
			return (Node)node2OriginalNode.Get(node);
		}

		internal void SetDissimilarity(Node node, double value) {
			node2DissimilarityValues.SetDouble(node, value);
		}

		/// <summary>
		/// Returns the corresponding measure of dissimilarity for the
		/// given node. <p>
		/// This value is calculated at the node's construction.
		/// </p></summary>
		/// <param name="node"> a <see cref="zaldaNia.Algorithms.Node"/> of the
		///                       <see cref="Dendrogram"/>
		/// </param>
		/// <returns> the measure of dissimilarity value for the specified node.
		/// </returns>
		/// <seealso cref="GetDissimilarityValue"/>
		public virtual double GetDissimilarityValue(Node node) {
			return node2DissimilarityValues.GetDouble(node);
		}

		internal void SetClusterNodes(Node node, NodeList[] clusters) {
			node2Cluster.Set(node, clusters);
		}

		/// <summary>
		/// Returns the corresponding <see cref="NodeList"/> groups/clusters that reside under the
		/// given node of the <see cref="Dendrogram"/>.
		/// </summary> <param name="node">
		///                       a <see cref="Node"/> of the
		///                       <see cref="Dendrogram">Dendrogram dendrogram</see>
		/// </param>
		/// <returns> the <see cref="NodeList"/> cluster-array.
		/// </returns>
		/// <seealso cref="GetClusterNodes"/>
		public virtual NodeList[] GetClusterNodes(Node node) {
			return (NodeList[])node2Cluster.Get(node);
		}

		/// <summary>
		/// Determines whether the given node is a leaf in this <see cref="Dendrogram"/>.
		/// </summary>
		/// <param name="node"> the <see cref="Node"/> to test </param>
		/// <returns> <c> true </c> if the node is a leaf node and <c> false </c> otherwise
		/// </returns>
		/// <seealso cref="IsLeaf"/>
		public virtual bool IsLeaf(Node node) {
			// Only leaves carry an original node, and the leaf test depends on exactly that.
			return GetOriginalNode(node) != null;
		}

		/// <summary>
		/// Returns the number of Nodes of the <see cref="Dendrogram"/>.
		/// </summary>
		/// <returns> the number of Nodes of the Dendrogram
		/// </returns>
		/// <seealso cref="NodeCount"/>
		public virtual int NodeCount {
			get {
				return graph.NodeCount;
			}
		}

		/// <summary>
		/// Retrieves the number of different levels this <see cref="Dendrogram"/> has. The number of levels may be different from the
		/// number of clusters determined in <see cref="NodeCount"/> and can vary whether the root node of the graph is
		/// counted as a level or not.
		/// </summary>
		public virtual int LevelCount {
			get {
				return maxLevel + 1;
			}
		}

		internal Node GetLastNode() {
			return graph.LastNode;
		}

		internal Node CreateNode() {
			return graph.CreateNode();
		}

		internal Edge CreateEdge(Node node, Node node2) {
			return graph.CreateEdge(node, node2);
		}

		internal INodeCursor GetNodeCursor() {
			return graph.GetNodeCursor();
		}

		internal virtual Node[] GetNodeArray() {
			return graph.GetNodeArray();
		}

		internal NodeList[] GetConnectedComponents() {
			return GraphConnectivity.ConnectedComponents(graph);
		}
	}

	 /// <summary>
 /// <p>
 /// An interface for calculating distances between arbitrary nodes of a graph.
 /// </p>
 /// </summary>
 /// <seealso cref="Groups"/>
 public interface INodeDistanceProvider {
    /// <summary>
    /// Return the distance/costs between two graph nodes.
    /// </summary>
    /// <param name="n0">The first node.</param>
    /// <param name="n1">The second node.</param>
    /// <returns> Any <c>double</c> value representing the costs for two given graph nodes,
    /// <c>double.PositiveInfinity</c> denotes a huge distance.</returns>
    double GetDistance(Node n0, Node n1);
 }
}

}
