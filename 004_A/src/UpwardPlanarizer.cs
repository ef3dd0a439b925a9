/// <summary>
/// Builds an embedding of the host's graph around a linear node order. Attach ranks the nodes; in
/// randomized mode it keeps the sequence with the fewest cut edges. It then takes two edge sets and
/// a cut-edge list from MinCutSolver and gives each node a fixed rotation: the edge to its
/// predecessor, the first-cut edges, the edge to its successor, then the second-cut edges. The
/// embedding then traces faces and takes its outer face from startEdge. GetEdges, GetFirstNode and
/// GetLastNode throw until Attach has run.
/// </summary>
internal class UpwardPlanarizer : IEdgeSource
{
	/// <summary>
	/// The comparers and the sequencer are created once and reused by every Attach, which sets
	/// their per-call state.
	/// </summary>
	public UpwardPlanarizer()
	{
		startEdge = null;
		firstConnectedNode = null;
		firstNode = null;
		lastNode = null;
		planarized = false;
		ascendingComparer = new UpwardPlanarizer.AscendingEdgeComparer();
		descendingComparer = new UpwardPlanarizer.DescendingEdgeComparer();
		edgeOrderComparer = new UpwardPlanarizer.EdgeOrderComparer();
		nodeOrderer = new NodeSequencer();
	}

	public virtual bool Randomized
	{
		get
		{
			return randomized;
		}
		set
		{
			randomized = value;
		}
	}

	/// <summary>
	/// This is the number of random sequences ComputeNodeOrder tries when Randomized is true. In
	/// that mode it must be at least 1: with no trial the best list stays null and ComputeNodeOrder
	/// dereferences it.
	/// </summary>
	public virtual int Iterations
	{
		get
		{
			return iterations;
		}
		set
		{
			iterations = value;
		}
	}

	/// <summary>
	/// Returns the field itself, not a copy. After Attach on a graph without nodes or edges, it is
	/// an empty list.
	/// </summary>
	public virtual zaldaNia.Algorithms.EdgeList GetEdges()
	{
		if (!planarized)
		{
			throw new System.Exception("Invalid Execution Order: call 'createPlanarization' first!");
		}

		return planarizationEdges;
	}

	/// <summary>
	/// Attach on a graph without nodes or edges does not assign firstNode.
	/// </summary>
	public virtual zaldaNia.Algorithms.Node GetFirstNode()
	{
		if (!planarized)
		{
			throw new System.Exception("Invalid Execution Order: call 'assignUpward' first!");
		}

		return firstNode;
	}

	public virtual zaldaNia.Algorithms.Node GetLastNode()
	{
		if (!planarized)
		{
			throw new System.Exception("Invalid Execution Order: call 'assignUpward' first!");
		}

		return lastNode;
	}

	/// <summary>
	/// Runs the steps in a fixed order. SortIncidentEdges needs the ranks and the incoming/outgoing
	/// maps, and TraceFaces needs the rotations that step sets.
	/// </summary>
	public virtual void Attach(PlanarizedEmbedding embedding)
	{
		host = embedding;
		graph = embedding.Graph();
		startEdge = null;
		// With no nodes or no edges, the embedding is left untouched, no outer face is set and
		// OnPlanarized is not called.
		if (graph.NodeCount != 0 && graph.EdgeCount != 0)
		{
			nodeOrderer.Graph = graph;
			nodeOrderer.UseRandomSelection = randomized;
			// Ranks are indexed by Node.Index and filled 1-based by ComputeNodeOrder.
			int[] order = new int[graph.N];
			EdgeMapBase weights = new UpwardPlanarizer.PlanarEdgeWeights(this);
			MinCutSolver solver = new MinCutSolver(graph, weights);
			zaldaNia.Algorithms.NodeList nodeOrder = this.ComputeNodeOrder(order, solver);
			// The cuts are recomputed for the chosen order. A randomized search leaves the solver
			// holding its last trial, not necessarily the best one, and in non-randomized mode
			// this is the only ComputeCuts call.
			solver.ComputeCuts(nodeOrder, order);
			planarizationEdges = solver.CutEdges();
			zaldaNia.Algorithms.INodeMap incoming = graph.CreateNodeMap();
			zaldaNia.Algorithms.INodeMap outgoing = graph.CreateNodeMap();
			this.AssignIncomingOutgoing(incoming, outgoing, nodeOrder);
			zaldaNia.Algorithms.EdgeList firstCut = new zaldaNia.Algorithms.EdgeList(solver.FirstCut().GetIterator());
			zaldaNia.Algorithms.EdgeList secondCut = new zaldaNia.Algorithms.EdgeList(solver.SecondCut().GetIterator());
			this.SortIncidentEdges(firstCut, secondCut, incoming, outgoing, order);
			graph.DisposeNodeMap(incoming);
			graph.DisposeNodeMap(outgoing);
			embedding.TraceFaces();
			// If no rotation step picked an edge at firstConnectedNode, the graph's first edge
			// decides the outer face.
			if (startEdge == null)
			{
				startEdge = graph.FirstEdge;
			}

			embedding.OuterFace(embedding.GetFace(startEdge));
			planarized = true;
			this.OnPlanarized();
			return;
		}

		planarizationEdges = new zaldaNia.Algorithms.EdgeList();
		planarized = true;
	}

	/// <summary>
	/// Writes each node's 1-based rank into order and records firstNode, lastNode and
	/// firstConnectedNode. Each randomized trial is scored by the size of its CutEdges. Only a
	/// strictly smaller count replaces the kept copy, so on a tie the earlier sequence stays.
	/// </summary>
	protected virtual zaldaNia.Algorithms.NodeList ComputeNodeOrder(int[] order, MinCutSolver solver)
	{
		zaldaNia.Algorithms.NodeList nodeList2 = new zaldaNia.Algorithms.NodeList();
		zaldaNia.Algorithms.NodeList nodeList = null;
		int bestCount;
		int iteration;
		zaldaNia.Algorithms.INodeCursor nodeCursor;
		zaldaNia.Algorithms.INodeCursor nodeCursor2;
		if (randomized)
		{
			bestCount = 2147483647;
			for (iteration = 0; iteration < iterations; iteration++)
			{
				// A trial with zero cut edges cannot be beaten, so the search stops early.
				if (bestCount <= 0)
				{
					break;
				}

				nodeOrderer.Sequence(nodeList2);
				int index = 1;
				nodeCursor2 = nodeList2.Nodes();
				while (nodeCursor2.Ok)
				{
					order[nodeCursor2.Node.Index] = index++;
					nodeCursor2.Next();
				}

				solver.ComputeCuts(nodeList2, order);
				planarizationEdges = solver.CutEdges();
				// The winner is copied node by node because nodeList2 is passed to Sequence again
				// on the next trial.
				if (bestCount > planarizationEdges.Count)
				{
					bestCount = planarizationEdges.Count;
					nodeList = new zaldaNia.Algorithms.NodeList();
					zaldaNia.Algorithms.INodeCursor nodeCursor3 = nodeList2.Nodes();
					while (nodeCursor3.Ok)
					{
						nodeList.AddLast(nodeCursor3.Node);
						nodeCursor3.Next();
					}
				}

				// Each cut edge of the trial goes to graph.Unhide before the next trial starts.
				zaldaNia.Algorithms.IEdgeCursor edgeCursor2 = planarizationEdges.Edges();
				while (edgeCursor2.Ok)
				{
					graph.Unhide(edgeCursor2.Edge);
					edgeCursor2.Next();
				}
			}

			nodeList2 = nodeList;
		}
		else
		{
			nodeOrderer.Sequence(nodeList2);
			nodeList = nodeList2;
		}

		// Example: a sequence c, a, b gives order[c.Index]=1, order[a.Index]=2 and
		// order[b.Index]=3. This overwrites the ranks left by the last trial.
		int position = 1;
		zaldaNia.Algorithms.INodeCursor nodeCursor4 = nodeList.Nodes();
		while (nodeCursor4.Ok)
		{
			order[nodeCursor4.Node.Index] = position++;
			nodeCursor4.Next();
		}

		nodeCursor = nodeList2.Nodes();
		nodeCursor.ToFirst();
		firstNode = nodeCursor.Node;
		nodeCursor.ToLast();
		lastNode = nodeCursor.Node;
		nodeCursor = nodeList2.Nodes();
		// Nodes with degree 0 at the front are skipped; if every node has degree 0,
		// firstConnectedNode keeps its previous value.
		while (nodeCursor.Ok)
		{
			zaldaNia.Algorithms.Node node = nodeCursor.Node;
			if (node.Degree == 0)
			{
				nodeCursor.Next();
				continue;
			}

			firstConnectedNode = node;
			break;
		}

		return nodeList2;
	}

	/// <summary>
	/// Gives each node an incoming edge to its immediate predecessor in nodeOrder and an outgoing
	/// edge to its immediate successor, or null. Among parallel edges, the last one the cursor
	/// meets wins. Example: for order a, b, c with edges a-b and b-c, b gets incoming a-b and
	/// outgoing b-c, a has no incoming edge and c has no outgoing edge.
	/// </summary>
	protected virtual void AssignIncomingOutgoing(zaldaNia.Algorithms.INodeMap incoming, zaldaNia.Algorithms.INodeMap outgoing, zaldaNia.Algorithms.NodeList nodeOrder)
	{
		zaldaNia.Algorithms.INodeCursor nodeCursor = nodeOrder.Nodes();
		while (nodeCursor.Ok)
		{
			zaldaNia.Algorithms.Node node = nodeCursor.Node;
			incoming.Set(node, null);
			outgoing.Set(node, null);
			nodeCursor.Next();
		}

		zaldaNia.Algorithms.INodeCursor nodeCursor2 = nodeOrder.Nodes();
		while (nodeCursor2.Ok)
		{
			zaldaNia.Algorithms.Node node2 = nodeCursor2.Node;
			zaldaNia.Algorithms.ListCell cell = nodeOrder.FindCell(node2);
			zaldaNia.Algorithms.IEdgeCursor edgeCursor = node2.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
				// The First and Last checks keep PredCell and SuccCell from being used at the ends
				// of the list.
				if (node2 != (zaldaNia.Algorithms.Node) nodeOrder.First && edge.Opposite(node2) == (zaldaNia.Algorithms.Node) nodeOrder.PredCell(cell).Info)
				{
					incoming.Set(node2, edge);
				}
				else if (node2 != (zaldaNia.Algorithms.Node) nodeOrder.Last && edge.Opposite(node2) == (zaldaNia.Algorithms.Node) nodeOrder.SuccCell(cell).Info)
				{
					outgoing.Set(node2, edge);
				}

				edgeCursor.Next();
			}

			nodeCursor2.Next();
		}
	}

	/// <summary>
	/// Appends each edge to the lists of both its source and its target, creating a list on first
	/// use. A node with no edges in the input keeps a null entry.
	/// </summary>
	protected virtual void MapEdgesToNodes(zaldaNia.Algorithms.EdgeList edges, zaldaNia.Algorithms.INodeMap incidentEdges)
	{
		zaldaNia.Algorithms.IEdgeCursor edgeCursor = edges.Edges();
		while (edgeCursor.Ok)
		{
			zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
			zaldaNia.Algorithms.Node source = edge.Source;
			zaldaNia.Algorithms.Node target = edge.Target;
			if (incidentEdges.Get(source) == null)
			{
				zaldaNia.Algorithms.EdgeList edgeList = new zaldaNia.Algorithms.EdgeList();
				edgeList.Add(edge);
				incidentEdges.Set(source, edgeList);
			}
			else
			{
				((zaldaNia.Algorithms.EdgeList) incidentEdges.Get(source)).Add(edge);
			}

			if (incidentEdges.Get(target) == null)
			{
				zaldaNia.Algorithms.EdgeList edgeList2 = new zaldaNia.Algorithms.EdgeList();
				edgeList2.Add(edge);
				incidentEdges.Set(target, edgeList2);
			}
			else
			{
				((zaldaNia.Algorithms.EdgeList) incidentEdges.Get(target)).Add(edge);
			}

			edgeCursor.Next();
		}
	}

	/// <summary>
	/// Builds each node's rotation list, entering every edge with the node as source and using
	/// host.GetLinkedEdge when the node is the target. node.SortOutEdges then orders the node's
	/// edges by their position in that list.
	/// </summary>
	protected virtual void SortIncidentEdges(zaldaNia.Algorithms.EdgeList firstCut, zaldaNia.Algorithms.EdgeList secondCut, zaldaNia.Algorithms.INodeMap incoming, zaldaNia.Algorithms.INodeMap outgoing, int[] order)
	{
		zaldaNia.Algorithms.INodeMap firstIncident = graph.CreateNodeMap();
		zaldaNia.Algorithms.INodeMap secondIncident = graph.CreateNodeMap();
		this.MapEdgesToNodes(firstCut, firstIncident);
		this.MapEdgesToNodes(secondCut, secondIncident);
		// HideAllEdges calls host.CreateMirrorEdge for every edge before any GetLinkedEdge lookup
		// in the loop.
		this.HideAllEdges();
		ascendingComparer.SetIndexArray(order);
		descendingComparer.SetIndexArray(order);
		zaldaNia.Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			zaldaNia.Algorithms.Node node = nodeCursor.Node;
			zaldaNia.Algorithms.EdgeList ordered = new zaldaNia.Algorithms.EdgeList();
			zaldaNia.Algorithms.EdgeList firstEdges = (zaldaNia.Algorithms.EdgeList) firstIncident.Get(node);
			if (firstEdges != null)
			{
				ascendingComparer.SetReferenceNode(node);
				firstEdges.Sort(ascendingComparer);
			}

			zaldaNia.Algorithms.EdgeList secondEdges = (zaldaNia.Algorithms.EdgeList) secondIncident.Get(node);
			if (secondEdges != null)
			{
				descendingComparer.SetReferenceNode(node);
				secondEdges.Sort(descendingComparer);
			}

			zaldaNia.Algorithms.Edge edge = (zaldaNia.Algorithms.Edge) incoming.Get(node);
			if (edge != null)
			{
				if (edge.Source == node)
				{
					ordered.Add(edge);
				}
				else
				{
					ordered.Add(host.GetLinkedEdge(edge));
				}
			}

			if (firstEdges != null)
			{
				zaldaNia.Algorithms.IEdgeCursor edgeCursor = firstEdges.Edges();
				while (edgeCursor.Ok)
				{
					edge = edgeCursor.Edge;
					if (edge.Source == node)
					{
						ordered.Add(edge);
					}
					else
					{
						ordered.Add(host.GetLinkedEdge(edge));
					}

					// startEdge becomes the first edge entered after the incoming edge at
					// firstConnectedNode. The incoming edge is never chosen, and the null check
					// keeps the first pick.
					if (node == firstConnectedNode && startEdge == null)
					{
						startEdge = (zaldaNia.Algorithms.Edge) ordered.Last;
					}

					edgeCursor.Next();
				}
			}

			edge = (zaldaNia.Algorithms.Edge) outgoing.Get(node);
			if (edge != null)
			{
				if (edge.Source == node)
				{
					ordered.Add(edge);
				}
				else
				{
					ordered.Add(host.GetLinkedEdge(edge));
				}

				if (node == firstConnectedNode && startEdge == null)
				{
					startEdge = (zaldaNia.Algorithms.Edge) ordered.Last;
				}
			}

			if (secondEdges != null)
			{
				zaldaNia.Algorithms.IEdgeCursor edgeCursor2 = secondEdges.Edges();
				while (edgeCursor2.Ok)
				{
					edge = edgeCursor2.Edge;
					if (edge.Source == node)
					{
						ordered.Add(edge);
					}
					else
					{
						ordered.Add(host.GetLinkedEdge(edge));
					}

					if (node == firstConnectedNode && startEdge == null)
					{
						startEdge = (zaldaNia.Algorithms.Edge) ordered.Last;
					}

					edgeCursor2.Next();
				}
			}

			edgeOrderComparer.SetEdgeOrder(ordered);
			node.SortOutEdges(edgeOrderComparer);
			nodeCursor.Next();
		}

		graph.DisposeNodeMap(firstIncident);
		graph.DisposeNodeMap(secondIncident);
	}

	protected virtual void HideAllEdges()
	{
		// Iterates over a copy taken before any CreateMirrorEdge call, so changes that call makes
		// to the graph do not alter which edges are visited.
		zaldaNia.Algorithms.EdgeList edgeList = new zaldaNia.Algorithms.EdgeList(graph.GetEdgeCursor());
		zaldaNia.Algorithms.IEdgeCursor edgeCursor = edgeList.Edges();
		while (edgeCursor.Ok)
		{
			host.CreateMirrorEdge(edgeCursor.Edge);
			edgeCursor.Next();
		}
	}

	/// <summary>
	/// This is an empty hook for subclasses, called at the end of Attach only when the graph had
	/// nodes and edges.
	/// </summary>
	public virtual void OnPlanarized()
	{
	}

	protected virtual void LogVertexOrder(int[] order)
	{
		Logger.WriteLineAtLevel(0, "VERTEX ORDER");
		zaldaNia.Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			zaldaNia.Algorithms.Node node = nodeCursor.Node;
			Logger.WriteLineAtLevel(0, "Node: " + node + " index: " + order[node.Index]);
			nodeCursor.Next();
		}
	}

	/// <summary>
	/// The last section prints the current planarizationEdges, meaning the cut edges of the latest
	/// ComputeCuts.
	/// </summary>
	protected virtual void LogEdgePartition(ObjectArrayList firstSet, ObjectArrayList secondSet)
	{
		Logger.WriteLineAtLevel(0, "EDGE PARTITION RESULT");
		Logger.WriteLineAtLevel(0, "SET ONE");
		for (int i = 0; i < firstSet.Count; i++)
		{
			Logger.WriteLineAtLevel(0, " edge: " + firstSet[i]);
		}

		Logger.WriteLineAtLevel(0, "SET TWO");
		for (int j = 0; j < secondSet.Count; j++)
		{
			Logger.WriteLineAtLevel(0, " edge: " + secondSet[j]);
		}

		Logger.WriteLineAtLevel(0, "HIDDEN EDGES");
		zaldaNia.Algorithms.IEdgeCursor edgeCursor = planarizationEdges.Edges();
		while (edgeCursor.Ok)
		{
			Logger.WriteLineAtLevel(0, " edge: " + edgeCursor.Edge);
			edgeCursor.Next();
		}
	}

	protected virtual void LogIncidentEdges(zaldaNia.Algorithms.INodeMap firstIncident, zaldaNia.Algorithms.INodeMap secondIncident, zaldaNia.Algorithms.IEdgeMap incoming, zaldaNia.Algorithms.IEdgeMap outgoing)
	{
		Logger.WriteLineAtLevel(0, "INCIDENT EDGES");
		zaldaNia.Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			zaldaNia.Algorithms.Node node = nodeCursor.Node;
			Logger.WriteLineAtLevel(0, " Node: " + node + " ->: " + (zaldaNia.Algorithms.Edge) outgoing.Get(node));
			Logger.WriteLineAtLevel(0, " Node: " + node + " <-: " + (zaldaNia.Algorithms.Edge) incoming.Get(node));
			zaldaNia.Algorithms.EdgeList edgeList = (zaldaNia.Algorithms.EdgeList) firstIncident.Get(node);
			if (edgeList != null)
			{
				zaldaNia.Algorithms.IEdgeCursor edgeCursor = edgeList.Edges();
				while (edgeCursor.Ok)
				{
					Logger.WriteLineAtLevel(0, "  MIS1: Node: " + node + " Edge: " + edgeCursor.Edge);
					edgeCursor.Next();
				}
			}

			edgeList = (zaldaNia.Algorithms.EdgeList) secondIncident.Get(node);
			if (edgeList != null)
			{
				zaldaNia.Algorithms.IEdgeCursor edgeCursor2 = edgeList.Edges();
				while (edgeCursor2.Ok)
				{
					Logger.WriteLineAtLevel(0, "  MIS2: Node: " + node + " Edge: " + edgeCursor2.Edge);
					edgeCursor2.Next();
				}
			}

			nodeCursor.Next();
		}
	}

	protected UpwardPlanarizer.EdgeOrderComparer edgeOrderComparer;

	protected UpwardPlanarizer.AscendingEdgeComparer ascendingComparer;

	protected UpwardPlanarizer.DescendingEdgeComparer descendingComparer;

	private bool randomized;

	protected PlanarizedEmbedding host;

	protected zaldaNia.Algorithms.Graph graph;

	/// <summary>
	/// Set only by Attach, on both paths; after the constructor it is never reset to false.
	/// </summary>
	protected bool planarized;

	protected NodeSequencer nodeOrderer;

	/// <summary>
	/// Cleared at the start of each Attach; its face becomes the outer face.
	/// </summary>
	protected zaldaNia.Algorithms.Edge startEdge;

	protected zaldaNia.Algorithms.Node firstConnectedNode;

	protected zaldaNia.Algorithms.EdgeList planarizationEdges;

	protected zaldaNia.Algorithms.Node firstNode;

	protected zaldaNia.Algorithms.Node lastNode;

	private int iterations = 50;

	/// <summary>
	/// This weight map is handed to MinCutSolver. It reads owner.host on each call, so it relies on
	/// Attach setting host first. Accessors other than GetInt keep the EdgeMapBase defaults.
	/// </summary>
	private sealed class PlanarEdgeWeights : EdgeMapBase
	{
		public PlanarEdgeWeights(UpwardPlanarizer planarizer)
		{
			this.owner = planarizer;
		}

		public override int GetInt(object dataHolder)
		{
			if (dataHolder is zaldaNia.Algorithms.Edge)
			{
				return this.owner.host.SourceCost((zaldaNia.Algorithms.Edge) dataHolder);
			}

			return 1;
		}

		private readonly UpwardPlanarizer owner;
	}

	/// <summary>
	/// Orders edges at referenceNode by the rank of their other endpoint. Neighbours ranked below
	/// the node come first, then those above, and higher rank comes first within each side.
	/// Example: for rank 5 with neighbours 1, 3, 4, 6, 8, 9, the order is 4, 3, 1, 9, 8, 6. Both
	/// setters must be called before sorting.
	/// </summary>
	public class AscendingEdgeComparer : System.Collections.Generic.IComparer<object>
	{
		public virtual void SetIndexArray(int[] indices)
		{
			indexArray = indices;
		}

		// UpwardOrientation calls these two under its own names.
		public virtual void SetRanks(int[] ranks) => SetIndexArray(ranks);

		public virtual void SetNode(zaldaNia.Algorithms.Node node) => SetReferenceNode(node);

		public virtual void SetReferenceNode(zaldaNia.Algorithms.Node node)
		{
			referenceNode = node;
		}

		public virtual int Compare(object edge1, object edge2)
		{
			zaldaNia.Algorithms.Edge edgeA = (zaldaNia.Algorithms.Edge) edge1;
			zaldaNia.Algorithms.Edge edgeB = (zaldaNia.Algorithms.Edge) edge2;
			int num = indexArray[referenceNode.Index];
			int num2 = indexArray[edgeA.Opposite(referenceNode).Index];
			int num3 = indexArray[edgeB.Opposite(referenceNode).Index];
			if ((num2 > num && num3 > num) || (num2 < num && num3 < num))
			{
				if (num2 > num3)
				{
					return -1;
				}

				if (num2 >= num3)
				{
					return 0;
				}

				return 1;
			}
			else
			{
				if (num2 > num3)
				{
					return 1;
				}

				if (num2 >= num3)
				{
					return 0;
				}

				return -1;
			}
		}

		internal zaldaNia.Algorithms.Node referenceNode;

		internal int[] indexArray;
	}

	/// <summary>
	/// Gives the reverse of AscendingEdgeComparer. Example: for rank 5 with neighbours 1, 3, 4, 6,
	/// 8, 9, the order is 6, 8, 9, 1, 3, 4.
	/// </summary>
	public class DescendingEdgeComparer : System.Collections.Generic.IComparer<object>
	{
		public virtual void SetReferenceNode(zaldaNia.Algorithms.Node node)
		{
			referenceNode = node;
		}

		public virtual void SetIndexArray(int[] indices)
		{
			indexArray = indices;
		}

		// UpwardOrientation calls these two under its own names.
		public virtual void SetRanks(int[] ranks) => SetIndexArray(ranks);

		public virtual void SetNode(zaldaNia.Algorithms.Node node) => SetReferenceNode(node);

		public virtual int Compare(object edge1, object edge2)
		{
			zaldaNia.Algorithms.Edge edgeA = (zaldaNia.Algorithms.Edge) edge1;
			zaldaNia.Algorithms.Edge edgeB = (zaldaNia.Algorithms.Edge) edge2;
			int num = indexArray[referenceNode.Index];
			int num2 = indexArray[edgeA.Opposite(referenceNode).Index];
			int num3 = indexArray[edgeB.Opposite(referenceNode).Index];
			if ((num2 > num && num3 > num) || (num2 < num && num3 < num))
			{
				if (num2 > num3)
				{
					return 1;
				}

				if (num2 >= num3)
				{
					return 0;
				}

				return -1;
			}
			else
			{
				if (num2 > num3)
				{
					return -1;
				}

				if (num2 >= num3)
				{
					return 0;
				}

				return 1;
			}
		}

		internal zaldaNia.Algorithms.Node referenceNode;

		internal int[] indexArray;
	}

	/// <summary>
	/// Sorts edges by their position in the list given to SetEdgeOrder; SortIncidentEdges sets a
	/// new list for each node.
	/// </summary>
	public class EdgeOrderComparer : System.Collections.Generic.IComparer<object>
	{
		public virtual void SetEdgeOrder(zaldaNia.Algorithms.EdgeList order)
		{
			edgeOrder = order;
		}

		public virtual void SetOrder(zaldaNia.Algorithms.EdgeList order) => SetEdgeOrder(order);

		public virtual int Compare(object edge1, object edge2)
		{
			zaldaNia.Algorithms.Edge edgeA = (zaldaNia.Algorithms.Edge) edge1;
			zaldaNia.Algorithms.Edge edgeB = (zaldaNia.Algorithms.Edge) edge2;
			return zaldaNia.Algorithms.Util.Comparers.CompareInts(edgeOrder.IndexOf(edgeA), edgeOrder.IndexOf(edgeB));
		}

		internal zaldaNia.Algorithms.EdgeList edgeOrder;
	}
}
