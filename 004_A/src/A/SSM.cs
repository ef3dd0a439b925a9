/*
 * Splits a graph into clusters by repeatedly taking out the edge with the highest betweenness from
 * YLG and keeping the partition with the best modularity seen. S keeps one node list and one
 * best-edge candidate per cluster, both in cluster-index order. After each removal, only the
 * cluster that held the edge is checked for a split, rescored and given a fresh candidate. Removed
 * edges are put back and the best partition written into clusters before S returns.
 */
using System;

namespace A
{
	internal class SSM
	{
		/// <summary>
		/// A Value of -1 with a null Edge stands for a cluster with no candidate edge.
		/// </summary>
		private class ClusterEdge
		{
			internal double Value;
			internal OSG Edge;
		}

		internal SSM()
		{
		}

		private static void ClearPendantEdges(ASG edges, SGG values)
		{
			AY cursor = edges.CG();
			while (cursor.F)
			{
				OSG edge = (OSG)cursor.V();
				// Edges with an endpoint whose FG is 1 are set to 0, so any edge with a positive
				// value outranks them.
				if (edge.Z.FG == 1 || edge.R.FG == 1)
				{
					values.Z(edge, 0.0);
				}
			}
		}

		private void RestoreEdges(zaldaNia.jalsaTro.Algorithms.Graph graph, OSG[] edges)
		{
			for (int i = edges.Length - 1; i >= 0; i--)
			{
				if (!graph.WM(edges[i]))
				{
					graph.NG(edges[i]);
				}
			}
		}

		private void CopyClusters(zaldaNia.jalsaTro.Algorithms.Graph graph, BGG source, BGG target)
		{
			FGG nodeCursor = graph.OM();
			while (nodeCursor.Z)
			{
				target.R(nodeCursor.HG, source.P(nodeCursor.HG));
				nodeCursor.R();
			}
		}

		private static BGM CollectOutEdges(ASG nodes)
		{
			BGM edges = new BGM();
			AY cursor = nodes.CG();
			while (cursor.F)
			{
				VMG node = (VMG)cursor.V();
				for (OSG edge = node.QG; edge != null; edge = edge.MG)
				{
					edges.Q(edge);
				}
			}
			return edges;
		}

		private void ResetValues(ASG items, SGG values)
		{
			AY cursor = items.CG();
			while (cursor.F)
			{
				values.Z(cursor.V(), 0.0);
			}
		}

		private BGM CopyList(BGM list)
		{
			BGM copy = new BGM();
			AY cursor = list.CG();
			while (cursor.F)
			{
				copy.Q(cursor.V());
			}
			return copy;
		}

		private ASG CreateClusterLists(zaldaNia.jalsaTro.Algorithms.Graph graph, BGG clusters, int clusterCount)
		{
			ASG lists = new BGM();
			for (int i = 0; i < clusterCount; i++)
			{
				lists.Q(new BGM());
			}
			// With one cluster every node goes to list 0 without reading clusters; otherwise each
			// node's cluster value must lie in 0..clusterCount-1 to pick its list.
			if (clusterCount == 1)
			{
				FGG allNodes = graph.OM();
				while (allNodes.Z)
				{
					((BGM)lists.IM(0)).Q(allNodes.HG);
					allNodes.R();
				}
				return lists;
			}
			FGG nodeCursor = graph.OM();
			while (nodeCursor.Z)
			{
				((BGM)lists.IM(clusters.P(nodeCursor.HG))).Q(nodeCursor.HG);
				nodeCursor.R();
			}
			return lists;
		}

		/// <summary>
		/// Counts edges between each pair of clusters, then returns the diagonal share minus the
		/// sum over clusters of row sum times column sum over m squared. Undirected example: A-B in
		/// cluster 0, C-D in 1 and B-C across give diagonals 1 and 1 and off-diagonals 0.5; within
		/// is 2/3, expected is (2.25+2.25)/9 = 0.5, and the result is about 0.167.
		/// </summary>
		private double Modularity(OSG[] edges, BGG clusters, int clusterCount, bool directed)
		{
			double[][] matrix = (double[][])AQT.S(typeof(double), clusterCount, clusterCount);
			int edgeCount = edges.Length;
			if (directed)
			{
				for (int i = edgeCount - 1; i >= 0; i--)
				{
					int sourceCluster = clusters.P(edges[i].Z);
					int targetCluster = clusters.P(edges[i].R);
					matrix[sourceCluster][targetCluster] = matrix[sourceCluster][targetCluster] + 1.0;
				}
			}
			else
			{
				for (int i = edgeCount - 1; i >= 0; i--)
				{
					int sourceCluster = clusters.P(edges[i].Z);
					int targetCluster = clusters.P(edges[i].R);
					// An undirected edge adds a half in each direction: an intra-cluster edge counts
					// once on the diagonal, a cross-cluster edge a half to each of its two clusters.
					matrix[sourceCluster][targetCluster] = matrix[sourceCluster][targetCluster] + 0.5;
					matrix[targetCluster][sourceCluster] = matrix[targetCluster][sourceCluster] + 0.5;
				}
			}
			double within = 0.0;
			double expected = 0.0;
			for (int i = clusterCount - 1; i >= 0; i--)
			{
				within += matrix[i][i];
				double rowSum = 0.0;
				double columnSum = 0.0;
				for (int j = clusterCount - 1; j >= 0; j--)
				{
					rowSum += matrix[i][j];
					columnSum += matrix[j][i];
				}
				expected += rowSum * columnSum;
			}
			within /= edgeCount;
			expected /= (double)edgeCount * edgeCount;
			return within - expected;
		}

		/// <summary>
		/// Marks nodes reached via EGG.V from the first node. If any node is unmarked, every
		/// unmarked one gets index clusterCount, leaves the first node's old list and joins a new
		/// list appended to clusterLists, and clusterCount + 1 is returned. For a,b,c,d with c,d
		/// unmarked and clusterCount 3, c and d get 3 and the result is 4.
		/// </summary>
		private int SplitComponent(zaldaNia.jalsaTro.Algorithms.Graph graph, ASG nodes, BGG clusters, ASG clusterLists, int clusterCount)
		{
			bool[] reached = new bool[graph.LG];
			EGG.V(graph, (VMG)nodes.IM(0), false, reached);
			AY cursor = nodes.CG();
			while (cursor.F)
			{
				if (!reached[((VMG)cursor.V()).K])
				{
					ASG newCluster = new BGM();
					BGM oldCluster = (BGM)clusterLists.IM(clusters.P((VMG)nodes.IM(0)));
					AY nodeCursor = nodes.CG();
					while (nodeCursor.F)
					{
						VMG node = (VMG)nodeCursor.V();
						if (reached[node.K])
						{
							continue;
						}
						clusters.R(node, clusterCount);
						newCluster.Q(node);
						int index = oldCluster.IndexOf(node);
						if (index >= 0)
						{
							oldCluster.TM(index);
						}
					}
					clusterLists.Q(newCluster);
					return clusterCount + 1;
				}
			}
			return clusterCount;
		}

		/// <summary>
		/// Strict comparison keeps the first of equal maxima; an empty list yields Value -1 and a
		/// null Edge.
		/// </summary>
		private ClusterEdge FindBestEdge(ASG edges, SGG values)
		{
			double max = double.MinValue;
			ClusterEdge best = new ClusterEdge();
			best.Value = -1.0;
			AY cursor = edges.CG();
			while (cursor.F)
			{
				OSG edge = (OSG)cursor.V();
				if (values.O(edge) > max)
				{
					max = values.O(edge);
					best.Value = values.O(edge);
					best.Edge = edge;
				}
			}
			return best;
		}

		/// <summary>
		/// On the first call clusterIndex is -1 and the stored candidates are compared as they are.
		/// After a split, the old cluster's candidate is rebuilt from edges whose Z end still
		/// carries clusterIndex, and the rest give the new cluster's candidate, appended last to
		/// match its new index. Without a split only the old cluster's candidate is rebuilt. The
		/// highest-valued candidate's edge is returned.
		/// </summary>
		private OSG SelectEdge(ASG bestEdges, ASG edges, SGG values, BGG clusters, bool split, int clusterIndex)
		{
			OSG result = null;
			if (clusterIndex != -1)
			{
				if (split)
				{
					double oldClusterMax = double.MinValue;
					double newClusterMax = double.MinValue;
					ClusterEdge oldClusterBest = new ClusterEdge();
					ClusterEdge newClusterBest = new ClusterEdge();
					oldClusterBest.Value = -1.0;
					newClusterBest.Value = -1.0;
					AY cursor = edges.CG();
					while (cursor.F)
					{
						OSG edge = (OSG)cursor.V();
						if (clusters.P(edge.Z) != clusterIndex)
						{
							if (values.O(edge) > newClusterMax)
							{
								newClusterMax = values.O(edge);
								newClusterBest.Edge = edge;
								newClusterBest.Value = newClusterMax;
							}
						}
						else if (values.O(edge) > oldClusterMax)
						{
							oldClusterMax = values.O(edge);
							oldClusterBest.Edge = edge;
							oldClusterBest.Value = oldClusterMax;
						}
					}
					bestEdges.MM(clusterIndex, oldClusterBest);
					bestEdges.Q(newClusterBest);
				}
				else
				{
					double max = double.MinValue;
					ClusterEdge best = new ClusterEdge();
					best.Value = -1.0;
					AY cursor = edges.CG();
					while (cursor.F)
					{
						OSG edge = (OSG)cursor.V();
						if (values.O(edge) > max)
						{
							max = values.O(edge);
							best.Value = max;
							best.Edge = edge;
						}
					}
					bestEdges.MM(clusterIndex, best);
				}
			}
			double bestValue = double.MinValue;
			AY bestCursor = bestEdges.CG();
			while (bestCursor.F)
			{
				ClusterEdge candidate = (ClusterEdge)bestCursor.V();
				if (candidate.Value > bestValue)
				{
					bestValue = candidate.Value;
					result = candidate.Edge;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the cluster count of the best partition scored, or 0 if none was.
		/// </summary>
		internal virtual int S(zaldaNia.jalsaTro.Algorithms.Graph graph, BGG clusters, int minClusterCount, int maxClusterCount, bool directed, YSG weights)
		{
			if (graph.GM == 0)
			{
				return EGG.S(graph, clusters);
			}
			// edges is captured before any removal, so Modularity always scores the full edge set
			// and RestoreEdges knows what to put back.
			OSG[] edges = graph.QM();
			int clusterCount = EGG.S(graph, clusters);
			ASG clusterLists = CreateClusterLists(graph, clusters, clusterCount);
			ASG bestEdges = new BGM();
			double bestModularity = double.MinValue;
			BGG bestClusters = EAT.S(new int[graph.LG]);
			int bestClusterCount = 0;
			if (clusterCount >= minClusterCount)
			{
				bestModularity = Modularity(edges, clusters, clusterCount, directed);
				CopyClusters(graph, clusters, bestClusters);
				bestClusterCount = clusterCount;
			}
			SGG betweenness = graph.ST();
			ASG clusterEdges = null;
			OSG removedEdge = null;
			int clusterIndex = -1;
			bool split = false;
			AY clusterCursor = clusterLists.CG();
			// Seeds candidates in list order, so bestEdges position i belongs to cluster i.
			while (clusterCursor.F)
			{
				BGM cluster = (BGM)clusterCursor.V();
				clusterEdges = CollectOutEdges(cluster);
				if (weights != null)
				{
					YLG.S(graph, cluster, clusterEdges, betweenness, directed, weights);
				}
				else
				{
					YLG.S(graph, cluster, clusterEdges, betweenness, directed);
				}
				ClearPendantEdges(clusterEdges, betweenness);
				bestEdges.Q(FindBestEdge(clusterEdges, betweenness));
			}
			PL progress = PL.GG(graph);
			while (true)
			{
				removedEdge = SelectEdge(bestEdges, clusterEdges, betweenness, clusters, split, clusterIndex);
				graph.XG(removedEdge);
				clusterIndex = clusters.P(removedEdge.Z);
				// affected is a copy so SplitComponent can remove nodes from the cluster's own
				// list while walking it; it still holds both halves after a split, so one
				// recomputation below covers both.
				BGM affected = CopyList((BGM)clusterLists.IM(clusterIndex));
				int newClusterCount = SplitComponent(graph, affected, clusters, clusterLists, clusterCount);
				if (newClusterCount <= clusterCount)
				{
					split = false;
				}
				else
				{
					split = true;
					if (newClusterCount >= minClusterCount && newClusterCount <= maxClusterCount)
					{
						double modularity = Modularity(edges, clusters, newClusterCount, directed);
						// Only a strictly higher score replaces the best, so the earliest of equal
						// scores is kept.
						if (modularity > bestModularity)
						{
							bestModularity = modularity;
							bestClusterCount = newClusterCount;
							CopyClusters(graph, clusters, bestClusters);
						}
					}
					clusterCount = newClusterCount;
				}
				clusterEdges = CollectOutEdges(affected);
				// Only edges leaving the affected nodes are zeroed and recomputed; other clusters
				// keep their values.
				ResetValues(clusterEdges, betweenness);
				if (weights != null)
				{
					YLG.S(graph, affected, clusterEdges, betweenness, directed, weights);
				}
				else
				{
					YLG.S(graph, affected, clusterEdges, betweenness, directed);
				}
				ClearPendantEdges(clusterEdges, betweenness);
				if (progress.Z() || newClusterCount >= maxClusterCount || graph.GM == 0)
				{
					break;
				}
			}
			RestoreEdges(graph, edges);
			CopyClusters(graph, bestClusters, clusters);
			graph.MT(betweenness);
			return bestClusterCount;
		}
	}
}
