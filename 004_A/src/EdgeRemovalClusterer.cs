/*
 * Splits a graph into clusters by repeatedly hiding the edge with the highest edge betweenness,
 * starting from the connected components. Cluster keeps three structures in step: the per-node
 * cluster ids, a list of node lists indexed by cluster id, and a list of best-edge entries indexed
 * the same way. After each hidden edge it checks whether that edge's cluster fell apart and
 * recomputes betweenness only for that cluster's nodes. It scores each partition in the requested
 * range by modularity over the original edges. At the end it shows every edge again and writes
 * back the best ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;

internal class EdgeRemovalClusterer
{
	internal EdgeRemovalClusterer()
	{
	}

	/// <summary>
	/// An edge with a degree-1 endpoint only cuts off one node; scoring it 0 makes it lose to any
	/// edge with positive betweenness.
	/// </summary>
	private static void ZeroLeafEdges(IList<object> edges, IEdgeMap betweenness)
	{
		IToggleable iterator = CollectionExtensions.AsIterator<object>(edges);
		while (iterator.IsEnabled())
		{
			zaldaNia.Algorithms.Edge edge = (zaldaNia.Algorithms.Edge)iterator.GetValue();
			if (edge.Source.Degree == 1 || edge.Target.Degree == 1)
			{
				betweenness.SetDouble(edge, 0d);
			}
		}
	}

	/// <summary>
	/// Shows again each edge of the array that the graph no longer contains, undoing the hides made
	/// during clustering.
	/// </summary>
	private void RestoreEdges(zaldaNia.Algorithms.Graph graph, zaldaNia.Algorithms.Edge[] edges)
	{
		for (int i = edges.Length - 1; i >= 0; i--)
		{
			if (!graph.Contains(edges[i]))
			{
				graph.Unhide(edges[i]);
			}
		}
	}

	private void CopyClusterIds(zaldaNia.Algorithms.Graph graph, INodeMap source, INodeMap target)
	{
		INodeCursor cursor = graph.GetNodeCursor();
		while (cursor.Ok)
		{
			target.SetInt(cursor.Node, source.GetInt(cursor.Node));
			cursor.Next();
		}
	}

	/// <summary>
	/// Each edge has one source, so an edge between two listed nodes is collected only once.
	/// </summary>
	private static ObjectArrayList CollectOutEdges(IList<object> nodes)
	{
		ObjectArrayList result = new ObjectArrayList();
		IToggleable iterator = CollectionExtensions.AsIterator<object>(nodes);
		while (iterator.IsEnabled())
		{
			for (zaldaNia.Algorithms.Edge edge = ((zaldaNia.Algorithms.Node)iterator.GetValue()).FirstOutEdge; edge != null; edge = edge.NextOutEdge)
			{
				result.Add(edge);
			}
		}
		return result;
	}

	private void ResetEdgeValues(IList<object> edges, IEdgeMap betweenness)
	{
		IToggleable iterator = CollectionExtensions.AsIterator<object>(edges);
		while (iterator.IsEnabled())
		{
			betweenness.SetDouble(iterator.GetValue(), 0d);
		}
	}

	private ObjectArrayList CopyList(ObjectArrayList list)
	{
		ObjectArrayList result = new ObjectArrayList();
		IToggleable iterator = list.GetIterator();
		while (iterator.IsEnabled())
		{
			result.Add(iterator.GetValue());
		}
		return result;
	}

	/// <summary>
	/// List index equals cluster id. With a single cluster, every node goes into list 0 without its
	/// id being read.
	/// </summary>
	private IList<object> GroupNodesByCluster(zaldaNia.Algorithms.Graph graph, INodeMap clusterIds, int clusterCount)
	{
		IList<object> clusters = new ObjectArrayList();
		int i;
		for (i = 0; i < clusterCount; i++)
		{
			clusters.Add(new ObjectArrayList());
		}
		if (clusterCount == 1)
		{
			INodeCursor allNodes = graph.GetNodeCursor();
			while (allNodes.Ok)
			{
				((ObjectArrayList)clusters[0]).Add(allNodes.Node);
				allNodes.Next();
			}
			return clusters;
		}
		INodeCursor cursor = graph.GetNodeCursor();
		while (cursor.Ok)
		{
			((ObjectArrayList)clusters[clusterIds.GetInt(cursor.Node)]).Add(cursor.Node);
			cursor.Next();
		}
		return clusters;
	}

	/// <summary>
	/// counts[a][b] holds edge weight from cluster a to cluster b. The diagonal sum over m is the
	/// share of edges inside clusters, and the sum of row total times column total over m squared
	/// is the share expected at random.
	/// </summary>
	private double ComputeModularity(zaldaNia.Algorithms.Edge[] edges, INodeMap clusterIds, int clusterCount, bool directed)
	{
		double[][] counts = (double[][])LangSupport.NewJaggedArray(typeof(double), clusterCount, clusterCount);
		int edgeCount = edges.Length;
		double inner;
		double expected;
		if (directed)
		{
			for (int i = edgeCount - 1; i >= 0; i--)
			{
				int sourceCluster = clusterIds.GetInt(edges[i].Source);
				int targetCluster = clusterIds.GetInt(edges[i].Target);
				counts[sourceCluster][targetCluster] = counts[sourceCluster][targetCluster] + 1d;
			}
		}
		else
		{
			for (int i = edgeCount - 1; i >= 0; i--)
			{
				int sourceCluster = clusterIds.GetInt(edges[i].Source);
				int targetCluster = clusterIds.GetInt(edges[i].Target);
				// An undirected edge adds a half in each direction: an intra-cluster edge counts
				// once on the diagonal, a cross-cluster edge a half to each of its two clusters.
				counts[sourceCluster][targetCluster] = counts[sourceCluster][targetCluster] + 0.5d;
				counts[targetCluster][sourceCluster] = counts[targetCluster][sourceCluster] + 0.5d;
			}
		}
		inner = 0d;
		expected = 0d;
		// Example, undirected, three edges, one inside each of two clusters and one between:
		// counts are [[1,0.5],[0.5,1]], inner is 2/3, expected is (1.5*1.5 + 1.5*1.5)/9 = 0.5, and
		// the result is 1/6.
		for (int i = clusterCount - 1; i >= 0; i--)
		{
			inner += counts[i][i];
			double rowSum = 0d;
			double columnSum = 0d;
			for (int j = clusterCount - 1; j >= 0; j--)
			{
				rowSum += counts[i][j];
				columnSum += counts[j][i];
			}
			expected += rowSum * columnSum;
		}
		inner /= edgeCount;
		expected /= edgeCount * edgeCount;
		return inner - expected;
	}

	/// <summary>
	/// Searches from the cluster's first node over the visible edges. Unreached cluster nodes get
	/// the new id clusterCount and move into a new list appended to clusters. A cluster is a
	/// connected part, and one hidden edge cuts it into at most two, so one new cluster per call is
	/// enough.
	/// </summary>
	private int SplitDisconnectedCluster(zaldaNia.Algorithms.Graph graph, IList<object> nodes, INodeMap clusterIds, IList<object> clusters, int clusterCount)
	{
		// Indexed by node Index, so sized to the whole graph.
		bool[] reached = new bool[graph.N];
		GraphConnectivity.Reachable(graph, (zaldaNia.Algorithms.Node)nodes[0], false, reached, null);
		bool disconnected = false;
		IToggleable iterator = CollectionExtensions.AsIterator<object>(nodes);
		while (iterator.IsEnabled())
		{
			if (!reached[((zaldaNia.Algorithms.Node)iterator.GetValue()).Index])
			{
				disconnected = true;
				break;
			}
		}
		if (!disconnected)
		{
			return clusterCount;
		}
		IList<object> newCluster = new ObjectArrayList();
		IList<object> oldCluster = (ObjectArrayList)clusters[clusterIds.GetInt((zaldaNia.Algorithms.Node)nodes[0])];
		IToggleable nodeIterator = CollectionExtensions.AsIterator<object>(nodes);
		while (nodeIterator.IsEnabled())
		{
			zaldaNia.Algorithms.Node node = (zaldaNia.Algorithms.Node)nodeIterator.GetValue();
			if (!reached[node.Index])
			{
				clusterIds.SetInt(node, clusterCount);
				newCluster.Add(node);
				// nodes is a copy of the cluster's list, so removing from the live list does not
				// disturb this loop.
				int index = oldCluster.IndexOf(node);
				if (index >= 0)
				{
					CollectionExtensions.TakeAt<object>(oldCluster, index);
				}
			}
		}
		clusters.Add(newCluster);
		return clusterCount + 1;
	}

	/// <summary>
	/// Strict comparison makes the first of equal scores win; an empty list returns Score -1 with
	/// no edge.
	/// </summary>
	private EdgeRemovalClusterer.ScoredEdge FindMaxEdge(IList<object> edges, IEdgeMap betweenness)
	{
		double max = double.MinValue;
		EdgeRemovalClusterer.ScoredEdge result = new EdgeRemovalClusterer.ScoredEdge();
		result.Score = -1d;
		IToggleable iterator = CollectionExtensions.AsIterator<object>(edges);
		while (iterator.IsEnabled())
		{
			zaldaNia.Algorithms.Edge edge = (zaldaNia.Algorithms.Edge)iterator.GetValue();
			if (betweenness.GetDouble(edge) > max)
			{
				max = betweenness.GetDouble(edge);
				result.Score = betweenness.GetDouble(edge);
				result.Edge = edge;
			}
		}
		return result;
	}

	/// <summary>
	/// Refreshes the bestEdges entry of the cluster just changed, then returns the edge of the
	/// highest entry overall. After a split, edges whose source kept the old id refresh that entry,
	/// and the rest form an entry appended at the end. That index is the new id, because clusters
	/// and bestEdges grow together. With affectedCluster -1, only the final scan runs.
	/// </summary>
	private zaldaNia.Algorithms.Edge SelectEdgeToRemove(IList<object> bestEdges, IList<object> affectedEdges, IEdgeMap betweenness, INodeMap clusterIds, bool split, int affectedCluster)
	{
		zaldaNia.Algorithms.Edge result = null;
		if (affectedCluster != -1)
		{
			if (!split)
			{
				double max = double.MinValue;
				EdgeRemovalClusterer.ScoredEdge best = new EdgeRemovalClusterer.ScoredEdge();
				best.Score = -1d;
				IToggleable iterator = CollectionExtensions.AsIterator<object>(affectedEdges);
				while (iterator.IsEnabled())
				{
					zaldaNia.Algorithms.Edge edge = (zaldaNia.Algorithms.Edge)iterator.GetValue();
					if (betweenness.GetDouble(edge) > max)
					{
						max = betweenness.GetDouble(edge);
						best.Score = max;
						best.Edge = edge;
					}
				}
				bestEdges[affectedCluster] = best;
			}
			else
			{
				double maxOld = double.MinValue;
				double maxNew = double.MinValue;
				EdgeRemovalClusterer.ScoredEdge bestOld = new EdgeRemovalClusterer.ScoredEdge();
				EdgeRemovalClusterer.ScoredEdge bestNew = new EdgeRemovalClusterer.ScoredEdge();
				bestOld.Score = -1d;
				bestNew.Score = -1d;
				IToggleable iterator = CollectionExtensions.AsIterator<object>(affectedEdges);
				while (iterator.IsEnabled())
				{
					zaldaNia.Algorithms.Edge edge = (zaldaNia.Algorithms.Edge)iterator.GetValue();
					if (clusterIds.GetInt(edge.Source) == affectedCluster)
					{
						if (betweenness.GetDouble(edge) > maxOld)
						{
							maxOld = betweenness.GetDouble(edge);
							bestOld.Edge = edge;
							bestOld.Score = maxOld;
						}
					}
					else if (betweenness.GetDouble(edge) > maxNew)
					{
						maxNew = betweenness.GetDouble(edge);
						bestNew.Edge = edge;
						bestNew.Score = maxNew;
					}
				}
				bestEdges[affectedCluster] = bestOld;
				bestEdges.Add(bestNew);
			}
		}
		double maxScore = double.MinValue;
		IToggleable candidates = CollectionExtensions.AsIterator<object>(bestEdges);
		while (candidates.IsEnabled())
		{
			EdgeRemovalClusterer.ScoredEdge candidate = (EdgeRemovalClusterer.ScoredEdge)candidates.GetValue();
			if (candidate.Score > maxScore)
			{
				maxScore = candidate.Score;
				result = candidate.Edge;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the cluster count of the best partition and writes its ids into clusterIds. The
	/// starting components are kept if they number at least minClusters; later splits only if the
	/// count is within minClusters..maxClusters. A partition must beat the best modularity so far.
	/// If none qualifies, every id is set to 0 and 0 is returned.
	/// </summary>
	internal virtual int Cluster(zaldaNia.Algorithms.Graph graph, INodeMap clusterIds, int minClusters, int maxClusters, bool directed, IDataProvider edgeWeights)
	{
		if (graph.E == 0)
		{
			return GraphConnectivity.ConnectedComponents(graph, clusterIds);
		}
		// Taken before any hide, so modularity always uses the full edge set and RestoreEdges
		// reaches every hidden edge.
		zaldaNia.Algorithms.Edge[] edges = graph.GetEdgeArray();
		int clusterCount = GraphConnectivity.ConnectedComponents(graph, clusterIds);
		int newClusterCount;
		IList<object> clusters = GroupNodesByCluster(graph, clusterIds, clusterCount);
		IList<object> bestEdges = new ObjectArrayList();
		double bestModularity = double.MinValue;
		INodeMap bestClusterIds = Maps.CreateIndexNodeMap(new int[graph.N]);
		int bestClusterCount = 0;
		if (clusterCount >= minClusters)
		{
			bestModularity = ComputeModularity(edges, clusterIds, clusterCount, directed);
			CopyClusterIds(graph, clusterIds, bestClusterIds);
			bestClusterCount = clusterCount;
		}
		IEdgeMap betweenness = graph.CreateEdgeMap();
		ObjectArrayList affectedNodes;
		IList<object> affectedEdges = null;
		zaldaNia.Algorithms.Edge removedEdge = null;
		int affectedCluster = -1;
		bool split = false;
		zaldaNia.Algorithms.AbortHandler abortHandler;
		// Initial betweenness for each component, adding one best-edge entry per component in id
		// order.
		IToggleable clusterIterator = CollectionExtensions.AsIterator<object>(clusters);
		while (clusterIterator.IsEnabled())
		{
			ObjectArrayList cluster = (ObjectArrayList)clusterIterator.GetValue();
			affectedEdges = CollectOutEdges(cluster);
			if (edgeWeights == null)
			{
				EdgeBetweennessCentrality.ComputeUnweighted(graph, cluster, affectedEdges, betweenness, directed);
			}
			else
			{
				EdgeBetweennessCentrality.ComputeWeighted(graph, cluster, affectedEdges, betweenness, directed, edgeWeights);
			}
			ZeroLeafEdges(affectedEdges, betweenness);
			bestEdges.Add(FindMaxEdge(affectedEdges, betweenness));
		}
		abortHandler = zaldaNia.Algorithms.AbortHandler.GetFromGraph(graph);
		while (true)
		{
			// affectedEdges, split and affectedCluster come from the previous pass, so the choice
			// uses betweenness recomputed after the last hide.
			removedEdge = SelectEdgeToRemove(bestEdges, affectedEdges, betweenness, clusterIds, split, affectedCluster);
			graph.Hide(removedEdge);
			affectedCluster = clusterIds.GetInt(removedEdge.Source);
			// Copied so that the split can edit the live list while the copy still holds the whole
			// former cluster for the recomputation below.
			affectedNodes = CopyList((ObjectArrayList)clusters[affectedCluster]);
			newClusterCount = SplitDisconnectedCluster(graph, affectedNodes, clusterIds, clusters, clusterCount);
			if (newClusterCount <= clusterCount)
			{
				split = false;
			}
			else
			{
				split = true;
				if (newClusterCount >= minClusters && newClusterCount <= maxClusters)
				{
					double modularity = ComputeModularity(edges, clusterIds, newClusterCount, directed);
					// Strict comparison keeps the earlier, smaller partition on ties.
					if (modularity > bestModularity)
					{
						bestModularity = modularity;
						bestClusterCount = newClusterCount;
						CopyClusterIds(graph, clusterIds, bestClusterIds);
					}
				}
				clusterCount = newClusterCount;
			}
			// Clusters are connected parts of the visible graph, so no path runs between them and
			// only the former cluster's edges need new scores.
			affectedEdges = CollectOutEdges(affectedNodes);
			ResetEdgeValues(affectedEdges, betweenness);
			if (edgeWeights == null)
			{
				EdgeBetweennessCentrality.ComputeUnweighted(graph, affectedNodes, affectedEdges, betweenness, directed);
			}
			else
			{
				EdgeBetweennessCentrality.ComputeWeighted(graph, affectedNodes, affectedEdges, betweenness, directed, edgeWeights);
			}
			ZeroLeafEdges(affectedEdges, betweenness);
			// Stops on abort, on reaching maxClusters, or once every edge is hidden.
			if (abortHandler.Check() || newClusterCount >= maxClusters || graph.E == 0)
			{
				break;
			}
		}
		RestoreEdges(graph, edges);
		// Runs after RestoreEdges, so the caller gets all edges back along with the best ids.
		CopyClusterIds(graph, bestClusterIds, clusterIds);
		graph.DisposeEdgeMap(betweenness);
		return bestClusterCount;
	}

	/// <summary>
	/// Score -1 with a null Edge marks a cluster that has no candidate edge.
	/// </summary>
	private sealed class ScoredEdge
	{
		internal double Score;

		internal zaldaNia.Algorithms.Edge Edge;

		public ScoredEdge()
		{
		}
	}
}
