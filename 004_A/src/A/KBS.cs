/*
 * Computes one value per edge over a chosen node set and writes it into the given edge map. By
 * default it searches breadth-first from each source, counting shortest paths forward and then
 * passing dependencies back along predecessor edges, as in edge betweenness. Mode 1 samples the
 * sources, mode 2 stops the search at a maximum distance, and mode 3 writes seeded random values
 * instead. The node mask is set only for the span of the masked entry point.
 */
using System;

using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
namespace A
{
	internal class KBS
	{
		private const long RandomSeed = 1234L;
		private int maxPathLength;
		private IEE nodeMask;
		private int mode;
		private bool accumulatePathCounts;
		
		internal KBS()
		{
			P(0);
			S(10);
			S(false);
		}
		
		/// <summary>
		/// Mode 3 only: each edge with both ends in the set gets a value from a generator seeded
		/// with 1234, so runs repeat; such an edge is reached from both ends and keeps the last
		/// value drawn.
		/// </summary>
		private void AssignRandomWeights(Graph graph, VSE nodes, XBE edgeValues)
		{
			KIC random = new KIC(1234L);
			IEE marked = TJC.S(new bool[graph.XE]);
			
			REE nodeCursor = nodes.OS();
			while (nodeCursor.O)
			{
				marked.U(nodeCursor.RE, true);
				nodeCursor.G();
			}
			nodeCursor = nodes.OS();
			while (nodeCursor.O)
			{
				KSE node = nodeCursor.RE;
				for (ABE edge = node.IE; edge != null; edge = edge.CE)
				{
					if (marked.M(edge.O))
					{
						edgeValues.O(edge, random.T());
					}
				}
				for (ABE edge = node.AE; edge != null; edge = edge.SE)
				{
					if (marked.M(edge.G))
					{
						edgeValues.O(edge, random.T());
					}
				}
				nodeCursor.G();
			}
		}
		
		private void ComputeBetweenness(Graph graph, VSE nodes, XBE edgeValues)
		{
			// Indexed by node U; entries stay null for nodes outside the set, and the search skips
			// those nodes.
			NodeInfo[] infos = new NodeInfo[graph.XE];
			S(nodes, edgeValues, 0.0);
			QX qX = QX.EE(graph);
			REE sourceCursor = S(nodes).OS();
			while (sourceCursor.O)
			{
				qX.O();
				KSE source = sourceCursor.RE;
				if (S(source))
				{
					VSE stack = new VSE();
					REE nodeCursor = nodes.OS();
					while (nodeCursor.O)
					{
						KSE node = nodeCursor.RE;
						infos[node.U] = new NodeInfo(node);
						nodeCursor.G();
					}
					VSE queue = new VSE();
					queue.M(source);
					NodeInfo sourceInfo = infos[source.U];
					sourceInfo.PathCount = 1.0;
					sourceInfo.Distance = 0;
					while (!queue.G)
					{
						KSE current = queue.XS();
						stack.V(current);
						NodeInfo currentInfo = infos[current.U];
						YBE edgeCursor = current.ME();
						while (edgeCursor.O)
						{
							ABE edge = edgeCursor.PE;
							KSE neighbor = edge.W(current);
							if (S(neighbor) && infos[neighbor.U] != null)
							{
								NodeInfo neighborInfo = infos[neighbor.U];
								// Distance starts at int.MinValue, so a negative value means not
								// yet reached.
								if (neighborInfo.Distance < 0)
								{
									neighborInfo.Distance = currentInfo.Distance + 1;
									// In mode 2 a neighbor past the limit keeps its distance and
									// path count but is never queued or stacked, so its
									// predecessor edges get no dependency.
									if (L() != 2 || neighborInfo.Distance <= P())
									{
										queue.M(neighborInfo.GetNode());
									}
								}
								// Only next-level edges lie on shortest paths; e.g. a node reached
								// from two level-1 nodes with one path each gets PathCount 2.
								if (neighborInfo.Distance == currentInfo.Distance + 1)
								{
									neighborInfo.PathCount += currentInfo.PathCount;
									neighborInfo.PredecessorEdges.M(edge);
								}
							}
							edgeCursor.G();
						}
					}
					while (!stack.G)
					{
						KSE current = stack.XS();
						NodeInfo currentInfo = infos[current.U];
						YBE edgeCursor = currentInfo.PredecessorEdges.DS();
						while (edgeCursor.O)
						{
							ABE edge = edgeCursor.PE;
							NodeInfo predecessorInfo = infos[edge.W(current).U];
							// Accumulating variant: no division, and the edge is weighted by the
							// predecessor's count, e.g. a leaf whose predecessor has PathCount 3
							// adds 3 to the edge.
							if (S())
							{
								double increment = currentInfo.Dependency + 1.0;
								predecessorInfo.Dependency += increment;
								edgeValues.O(edge, edgeValues.D(edge) + increment * predecessorInfo.PathCount);
							}
							else
							{
								double increment = 0.0;
								// The node's share is split by predecessor path counts, e.g.
								// counts 1 and 2 with dependency 0 give 0.5; a zero count leaves
								// the increment at zero.
								if (currentInfo.PathCount > 0.0)
								{
									increment = (currentInfo.Dependency + 1.0) * predecessorInfo.PathCount / currentInfo.PathCount;
								}
								predecessorInfo.Dependency += increment;
								edgeValues.O(edge, edgeValues.D(edge) + increment);
							}
							edgeCursor.G();
						}
					}
				}
				sourceCursor.G();
			}
		}
		
		protected virtual bool S(KSE node)
		{
			return nodeMask == null || nodeMask.J(node) > 0;
		}

		/// <summary>
		/// Mode 1 draws sources with seed 1234: ten times log2 of the count, rounded by MAC.T and
		/// capped at the count, so 1024 nodes give 100.
		/// </summary>
		protected virtual VSE S(VSE nodes)
		{
			if (L() == 1)
			{
				KIC random = new KIC(1234L);
				VSE sample = new VSE();
				IES candidates = new IES((DES)nodes);
				int num = Math.Min(nodes.Count, (int)MAC.T(Math.Log((double)nodes.Count) / Math.Log(2.0) * 10.0));
				for (int i = 0; i < num; i++)
				{
					int index = random.L(candidates.get_Count());
					sample.M(candidates.NS(index));
					// The last candidate fills the chosen slot and the list shrinks, so no node is
					// drawn twice.
					if (index != candidates.get_Count() - 1)
					{
						candidates.SS(index, candidates.CS(candidates.get_Count() - 1));
					}
					else
					{
						candidates.CS(candidates.get_Count() - 1);
					}
				}
				return sample;
			}
			return nodes;
		}

		internal virtual void S(Graph graph, XBE edgeValues)
		{
			L(graph, new VSE(graph.IS()), edgeValues);
		}

		internal virtual void L(Graph graph, VSE nodes, XBE edgeValues)
		{
			if (graph.SS == 0)
				return;
			if (nodes.G)
				return;
			if (L() == 3)
				AssignRandomWeights(graph, nodes, edgeValues);
			else
				ComputeBetweenness(graph, nodes, edgeValues);
		}

		internal virtual void S(Graph graph, VSE nodes, IEE mask, XBE edgeValues)
		{
			if (graph.ES == 0)
				return;
			if (nodes.G)
				return;
			// The mask holds only during this call and is cleared after it.
			nodeMask = mask;
			L(graph, nodes, edgeValues);
			nodeMask = null;
		}

		internal virtual void P(int newMode)
		{
			mode = newMode;
		}

		internal virtual int L()
		{
			return mode;
		}

		internal virtual int P()
		{
			return maxPathLength;
		}

		internal virtual void S(int length)
		{
			if (length > 1)
			{
				maxPathLength = length;
			}
			else
			{
				throw new ArgumentException("Maximum path length must be greater than 1.");
			}
		}

		internal virtual bool S()
		{
			return accumulatePathCounts;
		}

		internal virtual void S(bool value)
		{
			accumulatePathCounts = value;
		}

		protected virtual void S(VSE nodes, XBE edgeValues, double value)
		{
			REE nodeCursor = nodes.OS();
			while (nodeCursor.O)
			{
				KSE node = nodeCursor.RE;
				if (S(node))
				{
					for (ABE edge = node.AE; edge != null; edge = edge.SE)
					{
						if (S(edge.W(node)))
							edgeValues.O(edge, value);
					}
					for (ABE edge = node.IE; edge != null; edge = edge.CE)
					{
						if (S(edge.W(node)))
							edgeValues.O(edge, value);
					}
				}
				nodeCursor.G();
			}
		}

		private class NodeInfo
		{
			private readonly KSE node;
			internal double Dependency;
			internal double PathCount;
			internal int Distance;
			internal readonly UBE PredecessorEdges;
			internal NodeInfo(KSE node)
			{
				this.node = node;
				Dependency = 0.0;
				PathCount = 0.0;
				Distance = int.MinValue;
				PredecessorEdges = new UBE();
			}
			internal virtual KSE GetNode()
			{
				return node;
			}
		}
	}
}
