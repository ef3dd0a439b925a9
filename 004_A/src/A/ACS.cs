namespace A
{
	/// Orders the nodes of a graph starting at the two end nodes of a start edge.
	/// Nodes are numbered by a depth first search and get low points. Paths found
	/// through parent and low point edges are then added to the ordering one by one.
	internal class ACS
	{
		internal zaldaNia.jalsaTro.Algorithms.Graph graph;

		/// DFS number and low point of each node.
		internal IEE DFSnumber;

		/// Marks the nodes that are already part of the ordering.
		internal IEE Visited;

		/// The edge through which each node was reached in the DFS.
		internal IEE Parent;

		/// The edge that leads towards the low point of each node.
		internal IEE lowPointEdge;

		/// Marks the edges that have already been processed.
		internal XBE UsedEdge;

		public ACS(zaldaNia.jalsaTro.Algorithms.Graph G)
		{
			graph = G;
		}

		/// Holds the DFS number and the low point of a node.
		internal class VCS
		{
			/// order in which the node was visited
			internal int number;

			/// lowest number that can be reached from the node
			internal int lowpt;

			public VCS()
			{
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual VSE S()
		{
			// The start edge is the first incident edge of the first node for which BE is false;
			// with no such edge, S is called with null.
			KSE rNode = graph.TS;
			ABE StartEdge = null;
			YBE inciter = rNode.ME();
			while (inciter.O)
			{
				ABE edge = inciter.PE;
				if (edge.BE)
				{
					inciter.G();
					continue;
				}
				StartEdge = edge;
				break;
			}
			return S(StartEdge);
		}

		/// Returns the nodes in the order in which they were added, starting with the
		/// target and the source of the start edge.
		public virtual VSE S(ABE StartEdge)
		{
			VSE returnNodes = new VSE();
			Visited = graph.XS();
			DFSnumber = graph.XS();
			Parent = graph.XS();
			lowPointEdge = graph.XS();
			UsedEdge = graph.BC();

			ABE edge = StartEdge;
			// The edge is read at once, so StartEdge must not be null.
			KSE source = edge.O;
			KSE target = edge.G;
			Parent.H(target, edge);
			Parent.H(source, edge);

			REE nodes = graph.IS();
			while (nodes.O)
			{
				DFSnumber.H(nodes.RE, new ACS.VCS());
				nodes.G();
			}

			// The target gets number 1, the DFS starts at the source with number 2.
			ACS.VCS targetInfo = (ACS.VCS) DFSnumber.Q(target);
			targetInfo.number = 1;
			targetInfo.lowpt = 1;
			Number(source, (ACS.VCS) DFSnumber.Q(source), 2);

			// Source and target are marked before the loop so that path traversal stops at them;
			// the start edge is marked used so it is never taken as a path.
			Visited.U(source, true);
			Visited.U(target, true);
			UsedEdge.U(edge, true);

			VSE order = new VSE();
			order.EE(target);
			order.EE(source);
			VSE path = new VSE();

			QEE cell = order.LE;
			while (cell != null)
			{
				KSE current = (KSE) cell.K;
				returnNodes.I(current);
				YBE inciter = current.ME();
				while (inciter.O)
				{
					edge = inciter.PE;
					if (!UsedEdge.M(edge))
					{
						UsedEdge.U(edge, true);
						KSE neighbor = edge.W(current);
						// Self loops are skipped, as Traverse would stop at once on the visited
						// node and add nothing.
						if ((object) current != (object) neighbor)
						{
							path.Clear();
							if (Parent.Q(neighbor) == (object) edge)
							{
								// tree edge: follow the low point edges
								Traverse(neighbor, path, lowPointEdge);
							}
							else if (((ACS.VCS) DFSnumber.Q(current)).number < ((ACS.VCS) DFSnumber.Q(neighbor)).number)
							{
								// back edge to a descendant: follow the parent edges
								Traverse(neighbor, path, Parent);
							}
							// Each path node is inserted after the current cell, so the path goes
							// into the ordering behind the current node, and the scan of cell.T()
							// reaches it later.
							QEE pathCell = path.LE;
							while (pathCell != null)
							{
								order.O(pathCell.K, cell);
								pathCell = pathCell.T();
							}
						}
					}
					inciter.G();
				}
				cell = cell.T();
			}

			// The node and edge maps come from the graph and are handed back here, so each call of
			// S needs fresh maps.
			graph.EC(Visited);
			graph.EC(DFSnumber);
			graph.EC(Parent);
			graph.EC(lowPointEdge);
			graph.SC(UsedEdge);
			return returnNodes;
		}

		/// Depth first search that assigns the DFS numbers and low points.
		/// Returns the next free number.
		private int Number(KSE node, ACS.VCS info, int next)
		{
			info.number = next;
			info.lowpt = next;
			next++;
			YBE inciter = node.ME();
			while (inciter.O)
			{
				ABE edge = inciter.PE;
				KSE neighbor = edge.W(node);
				if ((object) neighbor != (object) node)
				{
					ACS.VCS label = (ACS.VCS) DFSnumber.Q(neighbor);
					// Number 0 means the node has not been visited; real numbers start at 1.
					if (label.number == 0)
					{
						Parent.H(neighbor, edge);
						next = Number(neighbor, label, next);
						// A child with a lower low point makes it this node's low point, and the
						// tree edge to the child becomes the low point edge.
						if (label.lowpt < info.lowpt)
						{
							info.lowpt = label.lowpt;
							lowPointEdge.H(node, edge);
						}
					}
					else if (label.number < info.lowpt)
					{
						info.lowpt = label.number;
						lowPointEdge.H(node, edge);
					}
				}
				inciter.G();
			}
			return next;
		}

		/// Follows the edges given by edgeMap until a visited node is reached and
		/// collects the nodes on the way.
		private void Traverse(KSE node, VSE path, IEE edgeMap)
		{
			while (true)
			{
				// Traversal ends at the first visited node, which is already part of the ordering;
				// that node itself is not put on the path.
				if (Visited.M(node))
					break;
				ABE pred = (ABE) edgeMap.Q(node);
				path.EE(node);
				Visited.U(node, true);
				UsedEdge.U(pred, true);
				node = pred.W(node);
			}
		}
	}
}
