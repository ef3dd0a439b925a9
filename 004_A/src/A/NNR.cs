/*
 * Divides a graph into clusters by repeatedly removing the edge with the highest betweenness.
 * After each removal, betweenness is recomputed only over the nodes of the cluster that lost the
 * edge, and each split is scored by modularity. clusterIds starts from the ids and count that
 * URR.R returns. The clusters list is kept so that position i holds the nodes with id i. The
 * best-scoring partition whose cluster count lies within the given bounds is copied back into
 * clusterIds, and its count is returned. RestoreEdges runs before that, and a null weights map
 * selects the unweighted BNR pass.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	internal class NNR
	{
		/// <summary>
		/// Pairs an edge with its betweenness; a Score of -1 with no edge is what a search over no
		/// edges returns.
		/// </summary>
		private class EdgeScore
		{
			internal double Score;
			internal OXR Edge;
			public EdgeScore()
			{
			}
		}
		internal NNR()
		{
		}
		/// <summary>
		/// Edges with a Q or P end whose VR is 1 are set to zero, so they can't be picked over any
		/// edge with a positive score.
		/// </summary>
		private static void ResetLeafEdges(DXR edges, NXR betweenness)
		{
			QE cursor = edges.YR();
			while (cursor.J)
			{
				OXR edge = (OXR)cursor.T();
				if (edge.Q.VR == 1 || edge.P.VR == 1)
				{
					betweenness.Q(edge, 0.0);
				}
			}
		}
		/// <summary>
		/// Walks allEdges from the end and passes each edge for which graph.WA is false to
		/// graph.ER.
		/// </summary>
		private void RestoreEdges(Graph graph, OXR[] edges)
		{
			for (int i = edges.Length - 1; i >= 0; i--)
			{
				if (!graph.WA(edges[i]))
				{
					graph.ER(edges[i]);
				}
			}
		}
		private void CopyNodeValues(Graph graph, KRR source, KRR target)
		{
			IRR cursor = graph.CA();
			while (cursor.Q)
			{
				VAR node = cursor.IR;
				target.P(node, source.F(node));
				cursor.P();
			}
		}
		/// <summary>
		/// Gathers edges in the same way as the helper in BNR.
		/// </summary>
		private static KRA CollectOutEdges(DXR nodes)
		{
			KRA edges = new KRA();
			QE cursor = nodes.YR();
			while (cursor.J)
			{
				VAR node = (VAR)cursor.T();
				for (OXR edge = node.OR; edge != null; edge = edge.AR)
				{
					edges.K(edge);
				}
			}
			return edges;
		}
		/// <summary>
		/// BNR adds onto existing values, so edges must be zeroed here before their betweenness is
		/// recomputed.
		/// </summary>
		private void ResetValues(DXR edges, NXR values)
		{
			QE cursor = edges.YR();
			while (cursor.J)
			{
				values.Q(cursor.T(), 0.0);
			}
		}
		/// <summary>
		/// Shallow copy, so the caller can iterate over it while SplitCluster changes the original
		/// list.
		/// </summary>
		private KRA CopyList(KRA list)
		{
			KRA copy = new KRA();
			QE cursor = list.YR();
			while (cursor.J)
			{
				copy.K(cursor.T());
			}
			return copy;
		}
		/// <summary>
		/// With a single cluster, every node goes into list 0 and clusterIds is not read. Otherwise
		/// each node goes into the list at its id, so ids must lie in 0..clusterCount-1.
		/// </summary>
		private DXR CreateClusters(Graph graph, KRR clusterIds, int clusterCount)
		{
			DXR clusters = new KRA();
			for (int i = 0; i < clusterCount; i++)
			{
				clusters.K(new KRA());
			}
			if (clusterCount == 1)
			{
				IRR allNodes = graph.CA();
				while (allNodes.Q)
				{
					((KRA)clusters.UA(0)).K(allNodes.IR);
					allNodes.P();
				}
				return clusters;
			}
			IRR nodeCursor = graph.CA();
			while (nodeCursor.Q)
			{
				((KRA)clusters.UA(clusterIds.F(nodeCursor.IR))).K(nodeCursor.IR);
				nodeCursor.P();
			}
			return clusters;
		}
		/// <summary>
		/// Modularity is the fraction of edges inside clusters minus the expected fraction.
		/// Directed example: edges 0→0, 1→1 and 0→1 give 2/3 − (2·1 + 1·2)/9 ≈ 0.22. Undirected, an
		/// edge adds a half in each direction, so an inner edge counts once on the diagonal.
		/// </summary>
		private double ComputeModularity(OXR[] edges, KRR clusterIds, int clusterCount, bool directed)
		{
			double[][] matrix = (double[][])DOL.R(typeof(double), clusterCount, clusterCount);
			int edgeCount = edges.Length;
			if (directed)
			{
				for (int i = edgeCount - 1; i >= 0; i--)
				{
					int source = clusterIds.F(edges[i].Q);
					int target = clusterIds.F(edges[i].P);
					matrix[source][target] = matrix[source][target] + 1.0;
				}
			}
			else
			{
				for (int i = edgeCount - 1; i >= 0; i--)
				{
					int source = clusterIds.F(edges[i].Q);
					int target = clusterIds.F(edges[i].P);
					matrix[source][target] = matrix[source][target] + 0.5;
					matrix[target][source] = matrix[target][source] + 0.5;
				}
			}
			double inside = 0.0;
			double expected = 0.0;
			// The diagonal counts edges that stay inside a cluster. The product of a cluster's row
			// sum and column sum is the count expected there by chance.
			for (int i = clusterCount - 1; i >= 0; i--)
			{
				inside += matrix[i][i];
				double rowSum = 0.0;
				double columnSum = 0.0;
				for (int j = clusterCount - 1; j >= 0; j--)
				{
					rowSum += matrix[i][j];
					columnSum += matrix[j][i];
				}
				expected += rowSum * columnSum;
			}
			inside /= edgeCount;
			expected /= (double)edgeCount * edgeCount;
			return inside - expected;
		}
		/// <summary>
		/// Marks the nodes reachable from the first node. If some node in nodes is not reached, all
		/// the unreached ones move to a new cluster. nodes must be non-empty and must belong to a
		/// single cluster; the count is returned unchanged when nothing splits off.
		/// </summary>
		private int SplitCluster(Graph graph, DXR nodes, KRR clusterIds, DXR clusters, int clusterCount)
		{
			bool[] reached = new bool[graph.XA];
			URR.T(graph, (VAR)nodes.UA(0), false, reached);
			QE cursor = nodes.YR();
			bool allReached = true;
			while (cursor.J)
			{
				if (!reached[((VAR)cursor.T()).Z])
				{
					allReached = false;
					break;
				}
			}
			if (allReached)
			{
				return clusterCount;
			}
			DXR newCluster = new KRA();
			// The old cluster is found through the id of the first node, which always stays behind
			// because the search starts from it.
			KRA oldCluster = (KRA)clusters.UA(clusterIds.F((VAR)nodes.UA(0)));
			QE nodeCursor = nodes.YR();
			while (nodeCursor.J)
			{
				VAR node = (VAR)nodeCursor.T();
				if (reached[node.Z])
				{
					continue;
				}
				// Unreached nodes take the id clusterCount, which is the position the new list
				// gets when appended, so ids and list positions stay aligned.
				clusterIds.P(node, clusterCount);
				newCluster.K(node);
				int index = oldCluster.IndexOf(node);
				if (index >= 0)
				{
					oldCluster.SA(index);
				}
			}
			clusters.K(newCluster);
			return clusterCount + 1;
		}
		/// <summary>
		/// Only a strictly higher score replaces the best one, so the first edge wins a tie. With
		/// no edges, the result keeps Score -1 and a null edge.
		/// </summary>
		private NNR.EdgeScore FindMaxEdge(DXR edges, NXR betweenness)
		{
			double max = double.MinValue;
			NNR.EdgeScore best = new NNR.EdgeScore();
			best.Score = -1.0;
			QE cursor = edges.YR();
			while (cursor.J)
			{
				OXR edge = (OXR)cursor.T();
				if (betweenness.G(edge) > max)
				{
					max = betweenness.G(edge);
					best.Score = betweenness.G(edge);
					best.Edge = edge;
				}
			}
			return best;
		}
		/// <summary>
		/// candidates holds one best edge per cluster, at the cluster's id. After a removal, the
		/// entry for cluster is rebuilt from edges; on a split, edges whose Q end now has a
		/// different id form the new cluster's entry. The edge with the highest score across all
		/// entries is returned.
		/// </summary>
		private OXR SelectEdge(DXR candidates, DXR edges, NXR betweenness, KRR clusterIds, bool split, int cluster)
		{
			OXR result = null;
			if (cluster != -1)
			{
				if (split)
				{
					double bestInCluster = double.MinValue;
					double bestOutside = double.MinValue;
					NNR.EdgeScore clusterBest = new NNR.EdgeScore();
					NNR.EdgeScore otherBest = new NNR.EdgeScore();
					clusterBest.Score = -1.0;
					otherBest.Score = -1.0;
					QE cursor = edges.YR();
					while (cursor.J)
					{
						OXR edge = (OXR)cursor.T();
						// edges covers both halves of a split, because the affected nodes were
						// copied before SplitCluster ran, so each edge is sorted by the current id
						// of its Q end.
						if (clusterIds.F(edge.Q) != cluster)
						{
							if (betweenness.G(edge) > bestOutside)
							{
								bestOutside = betweenness.G(edge);
								otherBest.Edge = edge;
								otherBest.Score = bestOutside;
							}
						}
						else if (betweenness.G(edge) > bestInCluster)
						{
							bestInCluster = betweenness.G(edge);
							clusterBest.Edge = edge;
							clusterBest.Score = bestInCluster;
						}
					}
					candidates.LA(cluster, clusterBest);
					// Appending puts this entry at the new cluster's id, the last one.
					candidates.K(otherBest);
				}
				else
				{
					double best = double.MinValue;
					NNR.EdgeScore clusterBest = new NNR.EdgeScore();
					clusterBest.Score = -1.0;
					QE cursor = edges.YR();
					while (cursor.J)
					{
						OXR edge = (OXR)cursor.T();
						if (betweenness.G(edge) > best)
						{
							best = betweenness.G(edge);
							clusterBest.Score = best;
							clusterBest.Edge = edge;
						}
					}
					candidates.LA(cluster, clusterBest);
				}
			}
			double maxScore = double.MinValue;
			QE candidateCursor = candidates.YR();
			while (candidateCursor.J)
			{
				NNR.EdgeScore candidate = (NNR.EdgeScore)candidateCursor.T();
				if (candidate.Score > maxScore)
				{
					maxScore = candidate.Score;
					result = candidate.Edge;
				}
			}
			return result;
		}
		internal virtual int R(Graph graph, KRR clusterIds, int minClusterCount, int maxClusterCount, bool directed, BXR weights)
		{
			if (graph.AA == 0)
			{
				return URR.R(graph, clusterIds);
			}
			OXR[] allEdges = graph.KA();
			int clusterCount = URR.R(graph, clusterIds);
			DXR clusters = this.CreateClusters(graph, clusterIds, clusterCount);
			DXR candidates = new KRA();
			double bestQuality = double.MinValue;
			KRR bestClusterIds = UZL.R(new int[graph.XA]);
			int bestClusterCount = 0;
			// The starting partition is recorded only if it already has enough clusters; otherwise
			// bestClusterCount stays 0 until a split lands in range.
			if (clusterCount >= minClusterCount)
			{
				bestQuality = this.ComputeModularity(allEdges, clusterIds, clusterCount, directed);
				this.CopyNodeValues(graph, clusterIds, bestClusterIds);
				bestClusterCount = clusterCount;
			}
			NXR betweenness = graph.RL();
			DXR clusterEdges = null;
			int changedCluster = -1;
			bool split = false;
			QE clusterCursor = clusters.YR();
			// One candidate is added per cluster, in list order, so each candidate's position
			// matches its cluster id.
			while (clusterCursor.J)
			{
				KRA cluster = (KRA)clusterCursor.T();
				clusterEdges = NNR.CollectOutEdges(cluster);
				if (weights != null)
				{
					BNR.R(graph, cluster, clusterEdges, betweenness, directed, weights);
				}
				else
				{
					BNR.R(graph, cluster, clusterEdges, betweenness, directed);
				}
				NNR.ResetLeafEdges(clusterEdges, betweenness);
				candidates.K(this.FindMaxEdge(clusterEdges, betweenness));
			}
			GN monitor = GN.RR(graph);
			int newCount;
			do
			{
				// On the first pass, changedCluster is -1, so SelectEdge only compares the initial
				// candidates.
				OXR removedEdge = this.SelectEdge(candidates, clusterEdges, betweenness, clusterIds, split, changedCluster);
				graph.BR(removedEdge);
				changedCluster = clusterIds.F(removedEdge.Q);
				// The copy still lists every node of the cluster as it was before this removal, so
				// the betweenness recomputed below covers both halves of a split.
				KRA affectedNodes = this.CopyList((KRA)clusters.UA(changedCluster));
				newCount = this.SplitCluster(graph, affectedNodes, clusterIds, clusters, clusterCount);
				// Example: with bounds 2 and 4 and one starting cluster, the first split gives 2
				// clusters and is scored; a removal that splits nothing leaves the count and the
				// best result unchanged.
				if (newCount > clusterCount)
				{
					split = true;
					if (newCount >= minClusterCount && newCount <= maxClusterCount)
					{
						double quality = this.ComputeModularity(allEdges, clusterIds, newCount, directed);
						if (quality > bestQuality)
						{
							bestQuality = quality;
							bestClusterCount = newCount;
							this.CopyNodeValues(graph, clusterIds, bestClusterIds);
						}
					}
					clusterCount = newCount;
				}
				else
				{
					split = false;
				}
				clusterEdges = NNR.CollectOutEdges(affectedNodes);
				this.ResetValues(clusterEdges, betweenness);
				if (weights != null)
				{
					BNR.R(graph, affectedNodes, clusterEdges, betweenness, directed, weights);
				}
				else
				{
					BNR.R(graph, affectedNodes, clusterEdges, betweenness, directed);
				}
				NNR.ResetLeafEdges(clusterEdges, betweenness);
			}
			while (!monitor.Q() && newCount < maxClusterCount && graph.AA != 0);
			this.RestoreEdges(graph, allEdges);
			// clusterIds ends up holding the best recorded partition, not the last one; if none
			// was recorded, it holds whatever bestClusterIds held.
			this.CopyNodeValues(graph, bestClusterIds, clusterIds);
			graph.LL(betweenness);
			return bestClusterCount;
		}
	}
}
