/*
 * Takes a node sequence and an order array and splits each node's edges by order. It then twice
 * runs a pass that keeps, per edge, the highest-cost path found, and from each pass takes the edge
 * list stored for the edge joining the first and last node. Edges of the first list (reversePath)
 * are passed to graph.YE before the second pass, and then those of the second (backwardPath).
 * Every edge graph.ZS still yields afterwards goes into path and also to YE, and finally all edges
 * of both lists go to graph.OE. Results stay until the next S call.
 */
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	internal class SCC
	{
		private SCC.XSC inComparer;
		private SCC.BCC outComparer;
		private SCC.ECC orderComparer;

		private zaldaNia.jalsaTro.Algorithms.Graph graph;

		private IES[] inEdgesOfNode;
		private double[] distancesInEdgesOfNode;
		private IES[] outEdgesOfNode;
		private double[] pathLengths;

		private KSE[] visited;

		private IES[] inEdgesOfNodeClone;
		private IES[] outEdgesOfNodeClone;

		private IES reversePath;
		private IES backwardPath;
		private UBE path;

		private XBE edgeCosts;

		public SCC(zaldaNia.jalsaTro.Algorithms.Graph graph, XBE costs)
		{
			this.graph = graph;
			edgeCosts = costs;
			// Edge-indexed arrays get graph.ES + 1 slots and node-indexed ones graph.XE; visited
			// is 1-based with graph.BS + 1 slots.
			int size = graph.XE; // |V|
			int numEdges = graph.ES + 1; // |E|+1
			inEdgesOfNode = new IES[numEdges];
			distancesInEdgesOfNode = new double[numEdges];
			outEdgesOfNode = new IES[numEdges];
			outEdgesOfNodeClone = new IES[size];
			inEdgesOfNodeClone = new IES[size];
	

			for (int i = 0; i < numEdges; i++)
			{
				inEdgesOfNode[i] = new IES(size);
				outEdgesOfNode[i] = new IES(size);
			}

			for (int i = 0; i < graph.XE; i++)
			{
				outEdgesOfNodeClone[i] = new IES(size);
				inEdgesOfNodeClone[i] = new IES(size);
			}

			pathLengths = new double[numEdges];

			path = new UBE();

			visited = new KSE[graph.BS + 1];

			inComparer = new SCC.XSC();
			outComparer = new SCC.BCC();
			orderComparer = new SCC.ECC();
		}

		/// <summary>
		/// T, P and L return the results of the last S(nodes, order) call; T and P give null before
		/// any call.
		/// </summary>
		public virtual DBE T()
		{
			return reversePath;
		}

		public virtual DBE P()
		{
			return backwardPath;
		}

		public virtual UBE L()
		{
			return path;
		}

		public virtual void S(VSE nodes, int[] order)
		{
			int cycleSize = nodes.Count;
			UBE hiddenEdges = new UBE();

			int count = 0;
			for (REE n = nodes.OS(); n.O; n.G())
			{
				KSE node = n.RE;
				// Positions start at 1, and the helper reads nodesByOrder[k] for order values k,
				// so order must give each node its position in nodes.
				visited[++count] = node;
			}

			path.Clear();

			// the edge that connects the first and the last node
			KSE first = nodes.GS();
			KSE last = nodes.WS();
			bool edgeCreated = false;
			// The joining edge is looked up in both directions; if neither exists, one is made
			// here and removed with graph.ME once both lists are taken.
			ABE connection = first.GE(last);
			if (connection == null)
			{
				connection = last.GE(first);
			}
			if (connection == null)
			{
				edgeCreated = true;
				connection = graph.ZE(first, last);
			}

			for (int z = 0; z < graph.ES; z++)
			{
				inEdgesOfNode[z].Clear();
				distancesInEdgesOfNode[z] = 0.0;
			}

			QX monitor = QX.EE(graph);
			this.S(order);
			// Positions run from cycleSize - 1 down to 1, so the last node of the sequence is
			// never processed as a start node.
			for (int i = cycleSize - 1; i > 0; i--)
			{
				monitor.O();
				KSE o = visited[i];
				if (!outEdgesOfNodeClone[o.U].get_G())
				{
					S(o, visited, inEdgesOfNode, distancesInEdgesOfNode, order);
				}
			}

			reversePath = new IES((DES) inEdgesOfNode[connection.U]);
			// The joining edge is removed from reversePath whenever present, but from backwardPath
			// only when it was created here.
			int e1 = reversePath.IndexOf(connection);
			if (e1 >= 0)
			{
				reversePath.CS(e1);
			}

			for (int it = 0; it < reversePath.get_Count(); it++)
			{
				ABE e = (ABE) reversePath.NS(it);
				hiddenEdges.M(e);
				// The second pass runs after these YE calls, and hiddenEdges records every edge
				// handled this way for the closing OE loop.
				graph.YE(e);
			}

			for (int z = 0; z < graph.ES; z++)
			{
				inEdgesOfNode[z].Clear();
				distancesInEdgesOfNode[z] = 0.0;
			}

			this.S(order);
			for (int i = cycleSize - 1; i > 0; i--)
			{
				monitor.O();
				KSE o = visited[i];
				if (!outEdgesOfNodeClone[o.U].get_G())
				{
					S(o, visited, inEdgesOfNode, distancesInEdgesOfNode, order);
				}
			}

			backwardPath = new IES((DES) inEdgesOfNode[connection.U]);
			if (edgeCreated)
			{
				int e2 = backwardPath.IndexOf(connection);
				if (e2 >= 0)
				{
					backwardPath.CS(e2);
				}
			}

			for (int it = 0; it < backwardPath.get_Count(); it++)
			{
				ABE e = (ABE) backwardPath.NS(it);
				hiddenEdges.M(e);
				graph.YE(e);
			}

			if (edgeCreated)
			{
				graph.ME(connection);
			}

			// Whatever graph.ZS yields after both passes becomes path and is passed to YE before
			// the hiddenEdges loop.
			for (YBE es2 = graph.ZS(); es2.O; es2.G())
			{
				ABE edge = es2.PE;
				path.M(edge);
				graph.YE(edge);
			}

			for (YBE re = hiddenEdges.DS(); re.O; re.G())
			{
				graph.OE(re.PE);
			}
		}

		private void S(KSE node, KSE[] nodesByOrder, IES[] bestPaths, double[] bestLengths, int[] order) 
		{
			// maxOrder is the order of the node's highest out-neighbour: out lists are sorted
			// ascending, so it is the last entry, and the list must not be empty.
			int y = node.U;

			IES q3 = outEdgesOfNodeClone[y];
			ABE q2 = (ABE) q3.NS(q3.get_Count() - 1);
			int maxOrder = order[q2.W(node).U];
			int nodeOrder = order[y];
			IES currentPath = new IES();
			double currentLength = 0.0;
			VSE candidates = new VSE();
			// Resets outEdgesOfNode and pathLengths for every edge, so values from the previously
			// processed node do not carry over.
			YBE edges = graph.ZS();
			while (edges.O)
			{
				ABE v = edges.PE;
				int start = v.U;
				outEdgesOfNode[start].Clear();
				pathLengths[start] = 0.0;
				edges.G();
			}

			// collect the neighbors of the nodes between this node and its highest neighbor
			for (int k = nodeOrder; k <= maxOrder; k++)
			{
				KSE n = nodesByOrder[k];
				for (YBE adj = n.ME(); adj.O; adj.G())
				{
					KSE neighbor = adj.PE.W(n);
					int neighborOrder = order[neighbor.U];
					// Only neighbours whose order lies between nodeOrder and maxOrder are taken,
					// and the OE lookup keeps each one once.
					if (neighborOrder <= maxOrder && neighborOrder >= nodeOrder && candidates.OE(neighbor) == null)
					{
						candidates.M(neighbor);
					}
				}
			}

			orderComparer.S(order);
			candidates.XE((IComparer) orderComparer);

			for (REE ci = candidates.OS(); ci.O; ci.G())
			{
				KSE current = ci.RE;
				IES bestIn = null;
				double bestInLength = 0.0;
				IES inEdges = inEdgesOfNodeClone[current.U];
				int j = 0;
				// In-edges are sorted by descending far-node order, so the scan stops at the first
				// edge reaching nodeOrder or below. Among the higher ones it keeps the largest
				// pathLengths; because the test is strict starting from 0, entries of length 0 are
				// never chosen.
				for (; j < inEdges.get_Count(); j++)
				{
					ABE e = (ABE) inEdges.NS(j);
					if (order[e.W(current).U] <= nodeOrder)
					{
						break;
					}
					int index = e.U;
					if (bestInLength < pathLengths[index])
					{
						bestIn = outEdgesOfNode[index];
						bestInLength = pathLengths[index];
					}
				}

				if (bestInLength > currentLength)
				{
					// currentPath then refers to the same IES as outEdgesOfNode[index], and the M
					// call below adds to that list.
					currentPath = bestIn;
					currentLength = bestInLength;
				}

				if (j < inEdges.get_Count())
				{
					ABE e = (ABE) inEdges.NS(j);
					// An in-edge whose far node has exactly nodeOrder gets currentPath plus itself
					// stored in bestPaths, with its cost added; e.g. currentLength 3 and cost 2
					// give bestLengths 5.
					if (order[e.W(current).U] == nodeOrder)
					{
						int index = e.U;
						currentPath.M(e);
						IES best = bestPaths[index];
						best.Clear();
						best.D(currentPath);
						currentLength += edgeCosts.J(e);
						bestLengths[index] = currentLength;
					}
				}

				IES outEdges = outEdgesOfNodeClone[current.U];
				for (int m = 0; m < outEdges.get_Count(); m++)
				{
					ABE e = (ABE) outEdges.NS(m);
					if (order[e.W(current).U] > maxOrder)
					{
						break;
					}
					if (current != candidates.GS())
					{
						int index = e.U;
						IES extended = new IES((DES) currentPath);
						extended.D(bestPaths[index]);
						outEdgesOfNode[index] = extended;
						pathLengths[index] = currentLength + bestLengths[index];
					}
				}
			}
		}

		private void S(int[] order) 
		{
			// An edge goes to inList when the node's order is at least the far node's, so a tie
			// counts as in; e.g. order 4 against 7 goes to outList. Each comparer gets the node
			// before its sort: inList is sorted descending and outList ascending by far-node
			// order.
			inComparer.S(order);
			outComparer.S(order);
			for (REE resetForNextCycle = graph.IS(); resetForNextCycle.O; resetForNextCycle.G())
			{
				KSE l = resetForNextCycle.RE;
				int idU = l.U;
				IES inList = inEdgesOfNodeClone[idU];
				inList.Clear();
				IES outList = outEdgesOfNodeClone[idU];
				outList.Clear();
				for (YBE adj = l.ME(); adj.O; adj.G())
				{
					ABE d = adj.PE;
					int parent = order[l.U];
					int child = order[d.W(l).U];
					if (parent >= child)
					{
						inList.M(d);
					}
					else
					{
						outList.M(d);
					}
				}
				inComparer.S(l);
				TLE.Z((DBE) inList, (IComparer) inComparer);
				outComparer.S(l);
				TLE.Z((DBE) outList, (IComparer) outComparer);
			}
		}

		public virtual void S() 
		{

		}

		// sorts edges by the descending order of their opposite node
		internal class XSC : IComparer
		{
			private KSE node;
			private int[] order;

			public XSC()
			{
			}

			public virtual void S(KSE node)
			{
				this.node = node;
			}

			public virtual void S(int[] order)
			{
				this.order = order;
			}

			/// <summary>
			/// node and order must both be set through S before sorting. The reversed result gives
			/// descending order: o1 3 and o2 5 return 1, so the edge to order 5 comes first.
			/// </summary>
			public virtual int Compare(object e1, object e2)
			{
				int o1 = order[((ABE) e1).W(node).U];
				int o2 = order[((ABE) e2).W(node).U];
				if (o1 < o2)
				{
					return 1;
				}
				if (o1 > o2)
				{
					return -1;
				}
				return 0;
			}
		}

		// sorts edges by the ascending order of their opposite node
		internal class BCC : IComparer
		{
			private KSE node;
			private int[] order;

			public BCC()
			{
			}

			public virtual void S(KSE node)
			{
				this.node = node;
			}

			public virtual void S(int[] order)
			{
				this.order = order;
			}

			/// <summary>
			/// o1 3 and o2 5 return -1, so edges to lower far-node orders come first.
			/// </summary>
			public virtual int Compare(object e1, object e2)
			{
				int o1 = order[((ABE) e1).W(node).U];
				int o2 = order[((ABE) e2).W(node).U];
				if (o1 < o2)
				{
					return -1;
				}
				if (o1 > o2)
				{
					return 1;
				}
				return 0;
			}
		}

		// sorts nodes by their order
		internal class ECC : IComparer
		{
			private int[] order;

			public ECC()
			{
			}

			public virtual void S(int[] order)
			{
				this.order = order;
			}

			/// <summary>
			/// order must be set through S before sorting; both nodes are looked up by U.
			/// </summary>
			public virtual int Compare(object n1, object n2)
			{
				int o1 = order[((KSE) n1).U];
				int o2 = order[((KSE) n2).U];
				return TLE.I(o1, o2);
			}
		}
	}
}
