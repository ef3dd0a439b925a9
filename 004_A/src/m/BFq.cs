/*
 * Computes two edge paths for a ranked node list and splits the graph's edges around them. R
 * numbers the list's nodes and calls PartitionEdges, which splits each node's incident edges by
 * rank and sorts them with the rank comparers. R then runs UpdatePaths over positions lastVertex-1
 * down to 1, filling edgePaths per edge, and the path stored for the edge joining a.e() and a.f()
 * becomes firstPath. Those edges are hidden and the pass repeats to give secondPath. Every edge
 * left after that goes into ces.
 */
namespace M
{
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

	sealed partial class BFq
	{
		/// <summary>
		/// Orders edges by the rank of the endpoint that e(node) returns, highest first. SetNode
		/// and SetRanks must be called before sorting. For example, ranks 3 and 1 give the order 3,
		/// 1.
		/// </summary>
		internal sealed class DescendingRankEdgeComparer : System.Collections.IComparer
		{
			private rF node;
			private int[] ranks;

			public void SetNode(rF value)
			{
				node = value;
			}

			public void SetRanks(int[] value)
			{
				ranks = value;
			}
			
			public int Compare(object x, object y)
			{
				Bz firstEdge = (Bz)x;
				Bz secondEdge = (Bz)y;
				int i = ranks[firstEdge.e(node).a];
				int j = ranks[secondEdge.e(node).a];
				
				if (i < j)
					return 1;
				
				if (i > j)
					return - 1;

				return 0;
			}
		}

		/// <summary>
		/// Same key as the descending comparer but lowest rank first, so the last element has the
		/// highest rank.
		/// </summary>
		internal sealed class AscendingRankEdgeComparer : System.Collections.IComparer
		{
			private rF node;
			private int[] ranks;

			public void SetNode(rF value)
			{
				node = value;
			}

			public void SetRanks(int[] value)
			{
				ranks = value;
			}
			
			public int Compare(object x, object y)
			{
				Bz firstEdge = (Bz)x;
				Bz secondEdge = (Bz)y;
				int p = ranks[firstEdge.e(node).a];
				int q = ranks[secondEdge.e(node).a];
				
				if (p < q)
					return - 1;
				
				if (p > q)
					return 1;

				return 0;
			}
		}
		
		/// <summary>
		/// Compares nodes by ranks[node.a], with the result decided by Bj.Y. SetRanks must be
		/// called first.
		/// </summary>
		internal sealed class NodeRankComparer : System.Collections.IComparer
		{
			private int[] ranks;

			public void SetRanks(int[] value)
			{
				ranks = value;
			}
			
			public int Compare(object x, object y)
			{
				int s = ranks[((rF)x).a];
				int t = ranks[((rF)y).a];
				
				return Bj.Y(s, t);
			}
		}
		
		private DescendingRankEdgeComparer lowerEdgeComparer;
		private AscendingRankEdgeComparer higherEdgeComparer;
		private NodeRankComparer nodeRankComparer;
		private Graph graph;
		/// <summary>
		/// Indexed by edge index x: the path found so far that ends with that edge, and its total
		/// length from edgeLengths.
		/// </summary>
		private rv[] edgePaths;
		private double[] edgePathLengths;
		/// <summary>
		/// Per-edge tentative paths and lengths that UpdatePaths offers to nodes later in its rank
		/// order. They are cleared on every UpdatePaths call.
		/// </summary>
		private rv[] candidatePaths;
        private double[] candidateLengths;
        /// <summary>
        /// Filled from index 1 by R, so index 0 is never used.
        /// </summary>
        private rF[] nodesByRank;
		/// <summary>
		/// Per node index: incident edges whose other end ranks at or below the node (descending)
		/// and above it (ascending), rebuilt by PartitionEdges.
		/// </summary>
		private rv[] lowerEdges;
		private rv[] higherEdges;
		private rv firstPath;
		private rv secondPath;
		private ra edgeLengths;

		public rI d()
		{
			return firstPath;
		}

		public rI b()
		{
			return secondPath;
		}

		public rK c()
		{
			return ces;
		}


        /// <summary>
        /// a supplies the nodes in order, and e maps node.a to its rank. UpdatePaths reads
        /// nodesByRank by rank value, so e must give each node its 1-based position in a.
        /// </summary>
        public void R(rr a, int[] e)
        {
            int lastVertex = a.l;
            rK removedEdges = new rK();
            int currentVertex = 0;
            rG expandedNodes = a.R();

            while (expandedNodes.I)
            {
                // Pre-increment stores the first node at index 1, matching the 1-based ranks.
                nodesByRank[++currentVertex] = expandedNodes.a;

                expandedNodes.X();
            }

            ces.Clear();
            rF sourceNode = a.e();
            rF targetNode = a.f();

            bool created = false;
            // The end nodes may be joined in either direction, so both lookups are tried before a
            // temporary edge is created.
            Bz currentEdge = sourceNode.j(targetNode);

            if (currentEdge == null)
            {
                currentEdge = targetNode.j(sourceNode);
            }

            if (currentEdge == null)
            {
                created = true;
                currentEdge = graph.W(sourceNode, targetNode);
            }

            // graph.S bounds the edge indexes used by edgePaths. Stale paths from an earlier call
            // would otherwise leak into the new result.
            for (int i = 0; i < graph.S; i++)
            {
                edgePaths[i].Clear();
                edgePathLengths[i] = 0.0D;
            }

            PartitionEdges(e);

            // The position lastVertex is skipped. Nodes without higher edges have nothing to
            // extend and are left alone.
            for (int i = lastVertex - 1; i > 0; i--)
            {
                rF current = nodesByRank[i];
                if (!higherEdges[current.a].Empty)
                {
                    UpdatePaths(current, nodesByRank, edgePaths, edgePathLengths, e);
                }
            }

            // The stored path is copied before the joining edge is dropped, so edgePaths itself is
            // left intact.
            firstPath = new rv((rW)edgePaths[currentEdge.x]);
            int position = firstPath.IndexOf(currentEdge);
            if (position >= 0)
            {
                firstPath.Remove(position);
            }

            // Hiding the first path's edges forces the second pass to route around them.
            for (int i = 0; i < firstPath.Count; i++)
            {
                Bz edge = (Bz)firstPath.B(i);
                removedEdges.Add(edge);
                graph.c(edge);
            }

            for (int i = 0; i < graph.S; i++)
            {
                edgePaths[i].Clear();
                edgePathLengths[i] = 0.0D;
            }

            // The edge set has changed, so the partition and every path are rebuilt before the
            // second pass.
            PartitionEdges(e);

            for (int i = lastVertex - 1; i > 0; i--)
            {
                rF current = nodesByRank[i];
                if (!higherEdges[current.a].Empty)
                {
                    UpdatePaths(current, nodesByRank, edgePaths, edgePathLengths, e);
                }
            }

            secondPath = new rv((rW)edgePaths[currentEdge.x]);
            // A pre-existing joining edge stays in secondPath. A created one is dropped here and
            // passed to graph.V below.
            if (created)
            {
                position = secondPath.IndexOf(currentEdge);
                if (position >= 0)
                {
                    secondPath.Remove(position);
                }
            }

            for (int i = 0; i < secondPath.Count; i++)
            {
                Bz edge = (Bz)secondPath.B(i);
                removedEdges.Add(edge);
                graph.c(edge);
            }

            if (created)
            {
                graph.V(currentEdge);
            }

            // Leftover edges are passed to graph.c and are not added to removedEdges, so only the
            // two paths' edges are restored at the end.
            for (rB remaining = graph.Me(); remaining.I; remaining.X())
            {
                Bz edge = remaining.x;
                ces.Add(edge);
                graph.c(edge);
            }

            for (rB removed = removedEdges.m(); removed.I; removed.X())
            {
                graph.gs(removed.x);
            }
        }

        /// <summary>
        /// Works on the window of ranks from level (the node's rank) to backedgeLevel. It visits
        /// the reached nodes in rank order, carrying the longest path and its length forward. Each
        /// lower edge ending at level gets a stored path. Each higher edge inside the window gets a
        /// candidate formed by appending that edge's stored path to the running one.
        /// </summary>
        private void UpdatePaths(rF node, rF[] nodesAtRank, rv[] paths, double[] pathLengths, int[] ranks)
        {
            int source = node.a;
            rv edges = higherEdges[source];
            // higherEdges is sorted ascending, so its last edge reaches the highest rank. For
            // example, neighbours ranked 6 and 9 give backedgeLevel 9.
            Bz lastEdge = (Bz)edges.B(edges.Count - 1);
            int backedgeLevel = ranks[lastEdge.e(node).a];
            int level = ranks[source];
            rv path = new rv();
            double length = 0.0D;
            rr reachedNodes = new rr();

            for (rB it = graph.Me(); it.I; it.X())
            {
                int edgeIndex = it.x.x;
                candidatePaths[edgeIndex].Clear();
                candidateLengths[edgeIndex] = 0.0;
            }

            for (int rank = level; rank <= backedgeLevel; rank++)
            {
                rF rankNode = nodesAtRank[rank];
                for (rB incidentEdges = rankNode.h(); incidentEdges.I; incidentEdges.X())
                {
                    rF incidentNode = incidentEdges.x.e(rankNode);
                    int incidentRank = ranks[incidentNode.a];
                    if (incidentRank > backedgeLevel || incidentRank < level)
                    {
                        continue;
                    }

                    // The K lookup keeps a node from being added twice when several window nodes
                    // touch it.
                    if (reachedNodes.K(incidentNode) == null)
                    {
                        reachedNodes.Add(incidentNode);
                    }
                }
            }

            nodeRankComparer.SetRanks(ranks);
            reachedNodes.E(nodeRankComparer);

            for (rG nodes = reachedNodes.R(); nodes.I; nodes.X())
            {
                rF current = nodes.a;
                rv bestPath = null;
                double bestLength = 0.0;
                rv lower = lowerEdges[current.a];
                int index = 0;

                // Lower edges are sorted by descending rank, so the scan stops at the first one
                // ranking at or below level. For example, with level 4 and ranks 7, 5, 4, 2, it
                // checks 7 and 5 and stops at 4.
                for (; index < lower.Count; index++)
                {
                    Bz edge = (Bz)lower.B(index);
                    if (ranks[edge.e(current).a] <= level)
                    {
                        break;
                    }

                    int edgeIndex = edge.x;
                    // The strict comparison keeps the higher-ranked edge on ties. Because
                    // bestLength starts at 0, candidates of length 0 are never chosen.
                    if (bestLength < candidateLengths[edgeIndex])
                    {
                        bestPath = candidatePaths[edgeIndex];
                        bestLength = candidateLengths[edgeIndex];
                    }
                }

                if (bestLength > length)
                {
                    path = bestPath;
                    length = bestLength;
                }

                if (index < lower.Count)
                {
                    Bz edge = (Bz)lower.B(index);
                    // Only an edge whose other end has exactly rank level receives the accumulated
                    // path, stored as a copy in paths.
                    if (ranks[edge.e(current).a] == level)
                    {
                        int edgeIndex = edge.x;
                        path.Add(edge);
                        rv edgeList = paths[edgeIndex];
                        edgeList.Clear();
                        edgeList.s(path);
                        length += edgeLengths.r(edge);
                        pathLengths[edgeIndex] = length;
                    }
                }

                rv higher = higherEdges[current.a];
                for (int j = 0; j < higher.Count; j++)
                {
                    Bz edge = (Bz)higher.B(j);
                    // higher is sorted ascending, so every edge after the first one past
                    // backedgeLevel is also outside the window.
                    if (ranks[edge.e(current).a] > backedgeLevel)
                    {
                        break;
                    }

                    // The node that reachedNodes.e() returns does not seed candidates.
                    if (current != reachedNodes.e())
                    {
                        int edgeIndex = edge.x;
                        rv newPath = new rv((rW)path);
                        newPath.s(paths[edgeIndex]);
                        candidatePaths[edgeIndex] = newPath;
                        candidateLengths[edgeIndex] = length + pathLengths[edgeIndex];
                    }
                }
            }
        }

        /// <summary>
        /// Ties go to lower, so with ranks 4 for the node and 1, 4 and 6 for the other ends, lower
        /// holds the 4 and 1 edges, sorted as 4, 1, and higher holds the 6 edge.
        /// </summary>
        private void PartitionEdges(int[] ranks)
        {
            lowerEdgeComparer.SetRanks(ranks);
            higherEdgeComparer.SetRanks(ranks);
            for (rG nodes = graph.Mg(); nodes.I; nodes.X())
            {
                rF node = nodes.a;
                int index = node.a;
                rv lower = lowerEdges[index];
                lower.Clear();
                rv higher = higherEdges[index];
                higher.Clear();
                for (rB incidentEdges = node.h(); incidentEdges.I; incidentEdges.X())
                {
                    Bz edge = incidentEdges.x;
                    int ownRank = ranks[node.a];
                    int otherRank = ranks[edge.e(node).a];
                    if (ownRank >= otherRank)
                    {
                        lower.Add(edge);
                    }
                    else
                    {
                        higher.Add(edge);
                    }
                }

                lowerEdgeComparer.SetNode(node);
                Bj.V(lower, lowerEdgeComparer);
                higherEdgeComparer.SetNode(node);
                Bj.V(higher, higherEdgeComparer);
            }
        }

        public void O()
        { }
    }
}
