namespace A
{
	using System;

	/// TightTree
	/// Calculates a tight tree for a graph, given the ranks of the nodes and the
	/// minimum lengths of the edges, as used for layering in "A Technique for
	/// Drawing Directed Graphs", IEEE Transactions on Software Engineering 19(3),
	/// pages 214-230.
	/// The ranks are shifted such that the edges of the tree have no slack.
	internal class ICS
	{
		/// nodes of the tree that may still have edges to nodes outside the tree
		private VSE treeNodes;

		/// list cell in treeNodes for each node that joined the tree
		private QEE[] cells;

		/// finished nodes and the rank shifts that happened after them
		private DBE shifts;

		/// number of nodes that have no more edges leaving the tree
		private int finishedCount;

		/// The rank of each node
		private int[] nodeRanks;

		/// The minimum length of each edge
		private int[] minLengths;

		/// stamps of the nodes already queued in the current round
		private int[] stamps;

		/// the current stamp
		private int stamp;

		/// work queue of nodes
		private JCS queue;

		public ICS()
		{
		}

		/// Finds a tight tree and shifts the ranks accordingly. Stops growing the tree
		/// when the time limit in milliseconds is reached.
		/// Returns the difference between the highest and the lowest rank plus one.
		public virtual int S(zaldaNia.jalsaTro.Algorithms.Graph graph, int[] ranks, int[] lengths, long timeLimit)
		{
			long startTime = MAC.T();
			QX monitor = QX.EE(graph);
			cells = new QEE[graph.XE];
			treeNodes = new VSE();
			nodeRanks = ranks;
			minLengths = lengths;
			stamps = new int[graph.XE];
			stamp = 0;
			queue = new JCS(cells.Length);
			shifts = new IES(graph.XE * 2);
			finishedCount = 0;
			KSE start = graph.TS;
			int index = start.U;
			queue.P((object) start);
			cells[index] = treeNodes.V(start);

			// The time limit is checked only between rounds, so one round can run past it; nodes
			// not yet joined keep their ranks.
			while (!queue.P() && MAC.T() - startTime < timeLimit)
			{
				monitor.O();
				ExpandTightEdges();
				// When every node is in the tree or finished, there is nothing left to add, and
				// the loop ends once the queue is empty.
				if (treeNodes.Count + finishedCount < graph.XE)
				{
					AddClosestNode();
				}
			}

			// Apply to each finished node the shifts recorded after it.
			int shift = 0;
			int shiftIndex = shifts.Count - 1;
			while (shiftIndex >= 0)
			{
				object entry = shifts.NS(shiftIndex);
				if (entry is int)
				{
					shift += MAC.P((System.IConvertible) entry);
				}
				else
				{
					nodeRanks[((KSE) entry).U] += shift;
				}
				shiftIndex--;
			}

			int minVal = System.Int32.MaxValue;
			// Starting maxVal at 0 means a return value computed from ranks that are all negative
			// still counts up to rank 0.
			int maxVal = 0;
			index = nodeRanks.Length - 1;
			while (index >= 0)
			{
				minVal = System.Math.Min(minVal, nodeRanks[index]);
				maxVal = System.Math.Max(maxVal, nodeRanks[index]);
				index--;
			}

			// Move the minimum rank to 0.
			index = ranks.Length - 1;
			while (index >= 0)
			{
				ranks[index] = ranks[index] - minVal;
				index--;
			}

			cells = null;
			treeNodes = null;
			shifts = null;
			minLengths = null;
			queue = null;
			nodeRanks = null;
			return maxVal - minVal + 1;
		}

		public virtual int S(zaldaNia.jalsaTro.Algorithms.Graph graph, int[] ranks, int[] lengths)
		{
			return S(graph, ranks, lengths, System.Int64.MaxValue);
		}

		/// Searches the edge with the minimum positive slack between the tree and the
		/// rest of the graph, shifts the ranks of the tree nodes by that slack and
		/// adds the nodes reached by such edges to the tree.
		private void AddClosestNode()
		{
			// A new stamp forgets the nodes queued in earlier rounds without clearing the stamps
			// array.
			stamp++;
			int minSlack = System.Int32.MaxValue;
			// Only edges of the same direction as the current minimum are collected, as one shift
			// cannot make both an in edge and an out edge tight.
			bool fromInEdge = true;
			QEE cell = treeNodes.LE;
			while (cell != null)
			{
				KSE node = (KSE) cell.K;
				bool saturated = true;

				ABE inEdge = node.IE;
				while (inEdge != null)
				{
					KSE source = inEdge.O;
					if (cells[source.U] == null)
					{
						saturated = false;
						int slack = nodeRanks[node.U] - nodeRanks[source.U] - minLengths[inEdge.U];
						if (slack > 0)
						{
							if (slack < minSlack)
							{
								// a new minimum, forget the old candidates
								minSlack = slack;
								queue.F();
								stamp++;
								queue.S((object) source);
								stamps[source.U] = stamp;
								fromInEdge = true;
							}
							else if (fromInEdge && slack == minSlack && stamps[source.U] < stamp)
							{
								queue.S((object) source);
								stamps[source.U] = stamp;
							}
						}
					}
					inEdge = inEdge.CE;
				}

				ABE outEdge = node.AE;
				while (outEdge != null)
				{
					KSE target = outEdge.G;
					if (cells[target.U] == null)
					{
						saturated = false;
						int slack = nodeRanks[target.U] - nodeRanks[node.U] - minLengths[outEdge.U];
						if (slack > 0)
						{
							if (slack < minSlack)
							{
								// a new minimum, forget the old candidates
								minSlack = slack;
								queue.F();
								stamp++;
								queue.S((object) target);
								stamps[target.U] = stamp;
								fromInEdge = false;
							}
							else if (!fromInEdge && slack == minSlack && stamps[target.U] < stamp)
							{
								queue.S((object) target);
								stamps[target.U] = stamp;
							}
						}
					}
					outEdge = outEdge.SE;
				}

				// A tree node with no edge to a node outside the tree is finished. It is taken out
				// of treeNodes, so later shifts reach it only through the shifts list.
				if (saturated)
				{
					shifts.M((object) node);
					finishedCount++;
					treeNodes.ME(cells[node.U]);
				}
				cell = cell.T();
			}

			int shift;
			// For an in edge the tree moves down to meet its source, for an out edge it moves up;
			// either way the chosen edges get zero slack.
			if (fromInEdge)
			{
				shift = -minSlack;
			}
			else
			{
				shift = minSlack;
			}
			shifts.M((object) shift);

			cell = treeNodes.LE;
			while (cell != null)
			{
				nodeRanks[((KSE) cell.K).U] += shift;
				cell = cell.T();
			}

			// The queue holds exactly the nodes found at the minimum slack. Each is taken, added
			// to the tree and put back, so ExpandTightEdges goes on from them.
			int count = queue.K();
			while (count > 0)
			{
				KSE added = (KSE) queue.T();
				cells[added.U] = treeNodes.V(added);
				queue.S((object) added);
				count--;
			}
		}

		/// Adds all nodes reachable over tight edges to the tree.
		private void ExpandTightEdges()
		{
			while (!queue.P())
			{
				bool saturated = true;
				KSE node = (KSE) queue.T();
				int nodeIndex = node.U;

				ABE outEdge = node.AE;
				while (outEdge != null)
				{
					KSE target = outEdge.G;
					if (cells[target.U] == null)
					{
						int slack = nodeRanks[target.U] - nodeRanks[nodeIndex] - minLengths[outEdge.U];
						// Edges with non-zero slack keep the node unfinished; tight edges take
						// their other end into the tree at once.
						if (slack != 0)
						{
							saturated = false;
						}
						else
						{
							queue.S((object) target);
							cells[target.U] = treeNodes.V(target);
						}
					}
					outEdge = outEdge.SE;
				}

				ABE inEdge = node.IE;
				while (inEdge != null)
				{
					KSE source = inEdge.O;
					if (cells[source.U] == null)
					{
						int slack = nodeRanks[nodeIndex] - nodeRanks[source.U] - minLengths[inEdge.U];
						if (slack != 0)
						{
							saturated = false;
						}
						else
						{
							queue.S((object) source);
							cells[source.U] = treeNodes.V(source);
						}
					}
					inEdge = inEdge.CE;
				}

				if (saturated)
				{
					shifts.M((object) node);
					finishedCount++;
					treeNodes.ME(cells[nodeIndex]);
				}
			}
		}
	}
}
