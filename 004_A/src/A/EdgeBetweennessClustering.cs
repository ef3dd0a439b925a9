/*
 * Splits a graph into clusters by repeatedly removing the edge with the highest shortest-path
 * betweenness, using EdgeBetweenness to rescore edges. After each removal it checks whether the
 * affected component fell apart, relabels the separated nodes in clusterMap, and scores the new
 * partition by modularity computed over the full original edge array. Betweenness is recomputed
 * only for the component that held the removed edge, and one EdgeScore per component, indexed like
 * the component lists, caches that component's maximum. At the end every removed edge is added
 * back and clusterMap is overwritten with the best partition found within the cluster-count
 * bounds.
 */
namespace A
{
	
	
	internal class EdgeBetweennessClustering{
		
		internal EdgeBetweennessClustering(){
		}
		
		/// <summary>
		/// Zeroes the score of any edge with an endpoint whose NT is 1, so such edges rank no
		/// higher than edges with positive betweenness.
		/// </summary>
		private static void ResetLeafEdges(HD edges,MD betweenness){
			HP it = edges.RT();
			while (it.W){
				TD edge = (TD)it.O();
				if (edge.L.NT == 1 || edge.J.NT == 1){
					betweenness.L(edge,0d);
				}
			}
		}
		
		/// <summary>
		/// Adds back, through graph.AT, each edge from the original array for which graph.IQ is
		/// false.
		/// </summary>
		private void RestoreEdges(zaldaNia.jalsaTro.Algorithms.Graph graph, TD[] edges){
			for (int i = edges.Length - 1; i >= 0; i--){
				if (!graph.IQ(edges[i])){
					graph.AT(edges[i]);
				}
			}
		}
		
		private void CopyNodeMap(zaldaNia.jalsaTro.Algorithms.Graph graph, ZE source, ZE target){
			JD nc = graph.CQ();
			while (true){
				if (!nc.L)
					break;
				target.J(nc.WT, source.P(nc.WT));
				nc.J();
			}
		}
		
		private static GET GetOutEdges(HD nodes){
			GET result = new GET();
			HP it = nodes.RT();
			while (it.W){
				VE node = (VE)it.O();
				TD edge = node.FT;
				while (edge != null){
					result.F(edge);
					edge = edge.QT;
				}
			}
			return result;
		}
		
		private void ResetValues(HD edges, MD values){
			HP it = edges.RT();
			while (it.W == true){
				values.L(it.O(), 0d);
			}
		}
		
		private GET Copy(GET list){
			GET a = new GET();
			HP b = list.RT();
			while (b.W == true){
				a.F(b.O());
			}
			return a;
		}
		
		/// <summary>
		/// Builds one node list per component index; with a single component every node goes into
		/// list 0 without reading the map.
		/// </summary>
		private HD GetComponentNodeLists(zaldaNia.jalsaTro.Algorithms.Graph graph, ZE componentMap, int count){
			HD ares = new GET();
			for (int i = 0; i < count; i++) {
		    	ares.F((object)new GET());
			}
			if (count == 1){
				JD itt2 = graph.CQ();
				while (itt2.L == true){
					((GET)ares.GQ(0)).F(itt2.WT);
					itt2.J();
				}
			}else{
				JD itt = graph.CQ();
				while (itt.L == true){
					((GET)ares.GQ(componentMap.P(itt.WT))).F(itt.WT);
					itt.J();
				}
			}
			return ares;
		}
		
		/// <summary>
		/// Builds a count-by-count matrix of edges between clusters and returns the diagonal
		/// fraction minus the sum over clusters of row sum times column sum, divided by edgeCount
		/// squared. Example, undirected: two edges inside cluster 0 and one between clusters give
		/// [0][0]=2 and [0][1]=[1][0]=0.5, so 2/3 - (6.25+0.25)/9 ≈ -0.056.
		/// </summary>
		private double CalculateModularity(TD[] edges, ZE componentMap, int count, bool directed){
			double[][] matrix = (double[][])HUZ.S(typeof(double), count, count);
			int edgeCount = edges.Length;
			if (directed){
				for (int i = edgeCount - 1; i >= 0; i--){
					int source = componentMap.P(edges[i].L);
					int target = componentMap.P(edges[i].J);
					matrix[source][target] = matrix[source][target] + 1d;
				}
			}else{
				for (int i = edgeCount - 1; i >= 0; i--){
					int source = componentMap.P(edges[i].L);
					int target = componentMap.P(edges[i].J);
					// An intra-cluster edge adds 1 twice to the same cell and the diagonal is
					// halved afterwards, so each edge counts once on the diagonal; a cross edge
					// gives half to each side.
					double share = source == target ? 1d : 0.5d;
					matrix[source][target] = matrix[source][target] + share;
					matrix[target][source] = matrix[target][source] + share;
				}
				for (int i = count - 1; i >= 0; i--){
					matrix[i][i] = matrix[i][i] / 2d;
				}
			}
			double inner = 0d;
			double expected = 0d;
			for (int i = count - 1; i >= 0; i--){
				inner += matrix[i][i];
				double rowSum = 0d;
				double columnSum = 0d;
				for (int j = count - 1; j >= 0; j--){
					rowSum += matrix[i][j];
					columnSum += matrix[j][i];
				}
				expected += rowSum * columnSum;
			}
			// edgeCount is the length of the original edge array, so removed edges still count in
			// the normalisation.
			inner /= edgeCount;
			expected /= edgeCount * edgeCount;
			return inner - expected;
		}
		
		/// <summary>
		/// Searches from the first node of the list; if a node is unreached, all unreached nodes
		/// get the new index count and move from the old list to a new list appended to components,
		/// and count+1 is returned.
		/// </summary>
		private int SplitComponent(zaldaNia.jalsaTro.Algorithms.Graph graph, HD nodes, ZE componentMap, HD components, int count){
			bool[] reached = new bool[graph.VT];
			ED.O(graph, (VE)nodes.GQ(0), false, reached);
			HP it = nodes.RT();
			while (true){
				if (!it.W){
					return count;
				}
				if (!reached[((VE)it.O()).D]){
					break;
				}
			}
			HD newComponent = new GET();
			HD oldComponent = (GET)components.GQ(componentMap.P((VE)nodes.GQ(0)));
			HP nc = nodes.RT();
			while (nc.W){
				VE node = (VE)nc.O();
				if (reached[node.D]){
					continue;
				}
				componentMap.J(node, count);
				newComponent.F((object)node);
				int index = oldComponent.IndexOf(node);
				if (index >= 0){
					oldComponent.ZQ(index);
				}
			}
			components.F((object)newComponent);
			return count + 1;
		}
		
		/// <summary>
		/// A strict greater-than keeps the first edge among equal scores; with no edges the result
		/// has Value -1 and a null Edge.
		/// </summary>
		private EdgeScore FindMaxEdge(HD edges, MD betweenness){
			double maxval = double.MinValue;
			EdgeScore score = new EdgeScore();
			score.Value = -1d;
			HP it = edges.RT();
			while (it.W){
				TD edge = (TD)it.O();
				if (betweenness.M(edge) > maxval){
					maxval = betweenness.M(edge);
					score.Value = betweenness.M(edge);
					score.Edge = edge;
				}
			}
			return score;
		}
		
		private class EdgeScore {
			internal double Value;
			
			internal TD Edge;
		}
		
		/// <summary>
		/// After a split, the freshly scored edges are divided by their source's component: the
		/// best staying in the old component replaces its score entry, and the best in the new one
		/// is appended, keeping score indices aligned with component indices.
		/// </summary>
		private TD SelectEdge(HD scores, HD edges, MD betweenness, ZE componentMap, bool split, int componentIndex){
			TD edge = null;
			if (componentIndex != -1){
				if (split){
					double maxOld = double.MinValue;
					double maxNew = double.MinValue;
					EdgeScore oldScore = new EdgeScore();
					EdgeScore newScore = new EdgeScore();
					oldScore.Value = -1d;
					newScore.Value = -1d;
					HP it = edges.RT();
					while (it.W){
						TD candidate = (TD)it.O();
						if (componentMap.P(candidate.L) != componentIndex){
							if (betweenness.M(candidate) > maxNew){
								maxNew = betweenness.M(candidate);
								newScore.Edge = candidate;
								newScore.Value = maxNew;
							}
						}else if (betweenness.M(candidate) > maxOld){
							maxOld = betweenness.M(candidate);
							oldScore.Edge = candidate;
							oldScore.Value = maxOld;
						}
					}
					scores.QQ(componentIndex, oldScore);
					scores.F((object)newScore);
				}else{
					double maxval = double.MinValue;
					EdgeScore score = new EdgeScore();
					score.Value = -1d;
					HP it = edges.RT();
					while (it.W){
						TD candidate = (TD)it.O();
						if (betweenness.M(candidate) > maxval){
							maxval = betweenness.M(candidate);
							score.Value = maxval;
							score.Edge = candidate;
						}
					}
					scores.QQ(componentIndex, score);
				}
			}
			// The edge to remove is the best cached score across all components, the first of
			// equal scores winning.
			double max = double.MinValue;
			HP sc = scores.RT();
			while (sc.W){
				EdgeScore score = (EdgeScore)sc.O();
				if (score.Value > max){
					max = score.Value;
					edge = score.Edge;
				}
			}
			return edge;
		}
		
		/**
		 * Removes the edges with the highest betweenness one after another and keeps the clustering
		 * with the best modularity whose cluster count lies between minClusters and maxClusters.
		 * @return the number of clusters of the kept clustering
		 */
		internal virtual int Cluster(zaldaNia.jalsaTro.Algorithms.Graph graph, ZE clusterMap, int minClusters, int maxClusters, bool directed, FD weights){
			// With TQ at zero no edge can be removed, so the clustering ED.S produces is returned.
			if (graph.TQ == 0){
				return ED.S(graph, clusterMap);
			}
			TD[] edges = graph.FQ();
			int componentCount = ED.S(graph, clusterMap);
			HD components = GetComponentNodeLists(graph, clusterMap, componentCount);
			HD scores = new GET();
			double bestModularity = double.MinValue;
			ZE bestClusters = EKZ.S(new int[graph.VT]);
			int bestCount = 0;
			// The starting partition is recorded only if it already has at least minClusters
			// clusters.
			if (componentCount >= minClusters){
				bestModularity = CalculateModularity(edges, clusterMap, componentCount, directed);
				CopyNodeMap(graph, clusterMap, bestClusters);
				bestCount = componentCount;
			}
			MD betweenness = graph.SZ();
			HD componentEdges = null;
			int componentIndex = -1;
			bool split = false;
			// Scores every component once so that scores holds one entry per component index.
			HP it = components.RT();
			while (it.W){
				GET component = (GET)it.O();
				componentEdges = GetOutEdges((HD)component);
				if (weights != null){
					EdgeBetweenness.Calculate(graph, (HD)component, componentEdges, betweenness, directed, weights);
				}else{
					EdgeBetweenness.Calculate(graph, (HD)component, componentEdges, betweenness, directed);
				}
				ResetLeafEdges(componentEdges, betweenness);
				scores.F((object)FindMaxEdge(componentEdges, betweenness));
			}
			ZR monitor = ZR.TT(graph);
			while (true){
				TD removed = SelectEdge(scores, componentEdges, betweenness, clusterMap, split, componentIndex);
				graph.ET(removed);
				componentIndex = clusterMap.P(removed.L);
				// Copies the pre-removal node list so that recomputation covers both halves if the
				// component splits.
				GET component = Copy((GET)components.GQ(componentIndex));
				int count = SplitComponent(graph, (HD)component, clusterMap, components, componentCount);
				if (count <= componentCount){
					split = false;
				}else{
					split = true;
					if (count >= minClusters && count <= maxClusters){
						double modularity = CalculateModularity(edges, clusterMap, count, directed);
						if (modularity > bestModularity){
							bestModularity = modularity;
							bestCount = count;
							CopyNodeMap(graph, clusterMap, bestClusters);
						}
					}
					componentCount = count;
				}
				componentEdges = GetOutEdges((HD)component);
				ResetValues(componentEdges, betweenness);
				if (weights != null){
					EdgeBetweenness.Calculate(graph, (HD)component, componentEdges, betweenness, directed, weights);
				}else{
					EdgeBetweenness.Calculate(graph, (HD)component, componentEdges, betweenness, directed);
				}
				ResetLeafEdges(componentEdges, betweenness);
				// Stops when monitor.L() returns true, when maxClusters is reached, or when TQ
				// reaches zero.
				if (monitor.L() || count >= maxClusters || graph.TQ == 0){
					break;
				}
			}
			// Restores the graph's edges before writing the best partition back into clusterMap.
			RestoreEdges(graph, edges);
			CopyNodeMap(graph, bestClusters, clusterMap);
			graph.QZ(betweenness);
			return bestCount;
		}
	}
}
