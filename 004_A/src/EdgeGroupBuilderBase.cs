/// <summary>
/// Splits shaped edges of an orthogonal shape graph, then divides each node's cyclic edge order
/// into PortSegment groups whose boundaries are where the edge shape changes. SetGraphData and
/// SetEdgeProvider must be called before CalculateEdgeGroups, which reads the graph, its shape data
/// and the provider's first incoming and outgoing edges. Each segment gets a side from the turn
/// between its two boundary edges' directions, and a spacing that depends on whether the node is a
/// bend. The per-node list is stored in the given node map.
/// </summary>
internal class EdgeGroupBuilderBase
{
	protected const int StepNotFound = -1;

	protected const int StepNone = 0;

	protected const int StepOne = 1;

	protected const int StepTwo = 2;

	protected const int StepThree = 3;

	protected zaldaNia.Algorithms.Graph ActiveGraph;

	protected OrthogonalShapeGraph GraphData;

	protected EmbeddingTracker EdgeProvider;

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void SetGraphData(OrthogonalShapeGraph graphData)
	{
		GraphData = graphData;
		ActiveGraph = graphData.GetGraph();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void SetEdgeProvider(EmbeddingTracker edgeProvider)
	{
		EdgeProvider = edgeProvider;
	}

	public virtual void CalculateEdgeGroups(zaldaNia.Algorithms.INodeMap segmentMap)
	{
		foreach (zaldaNia.Algorithms.Edge edge in ActiveGraph.GetEdgeArray())
		{
			if (!GraphData.IsInserted(edge) && GraphData.GetEdgeShape(edge) != null)
			{
				GraphData.SplitShapeEdge(edge);
			}
		}
		zaldaNia.Algorithms.INodeCursor nodeCursor = ActiveGraph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			zaldaNia.Algorithms.Node node = nodeCursor.Node;
			zaldaNia.Algorithms.Edge firstOutgoing = EdgeProvider.GetFirstOutgoing(node);
			zaldaNia.Algorithms.Edge firstIncoming = EdgeProvider.GetFirstIncoming(node);
			zaldaNia.Algorithms.Edge startEdge = null;
			// The start edge is chosen in this order: the provider's first outgoing edge, then its
			// first incoming edge, then, only at a bend node, the first out edge that has a shape.
			// The cursor keeps walking after a match, but the null check keeps the earliest one.
			if (firstOutgoing != null)
			{
				startEdge = firstOutgoing;
			}
			else if (firstIncoming != null)
			{
				startEdge = firstIncoming;
			}
			else if (GraphData.IsBend(node))
			{
				zaldaNia.Algorithms.IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
				while (outEdgeCursor.Ok)
				{
					zaldaNia.Algorithms.Edge outEdge = outEdgeCursor.Edge;
					if (GraphData.GetEdgeShape(outEdge) != null && startEdge == null)
					{
						startEdge = outEdgeCursor.Edge;
					}
					outEdgeCursor.Next();
				}
			}
			// Every node gets a list, which stays empty when no start edge was found.
			zaldaNia.Algorithms.YList segments = new zaldaNia.Algorithms.YList();
			if (startEdge != null)
			{
				zaldaNia.Algorithms.IEdgeCursor edgeCursor = node.GetOutEdgeCursor(null);
				MoveCursorTo(edgeCursor, startEdge);
				zaldaNia.Algorithms.IEdgeCursor boundaryCursor = BuildBoundaryList(edgeCursor).Edges();
				zaldaNia.Algorithms.Edge boundary = boundaryCursor.Edge;
				boundaryCursor.Next();
				// BuildBoundaryList leaves the cursor back on startEdge. Each segment runs from
				// the cursor's edge up to and including the next boundary, so neighbouring
				// segments share their boundary edge.
				MoveCursorTo(edgeCursor, startEdge);
				while (boundaryCursor.Ok)
				{
					zaldaNia.Algorithms.Edge previousBoundary = boundary;
					boundary = boundaryCursor.Edge;
					PortSegment segment = new PortSegment();
					segment.AddEdge(edgeCursor.Edge);
					do
					{
						edgeCursor.CyclicNext();
						segment.AddEdge(edgeCursor.Edge);
					}
					while (edgeCursor.Edge != boundary);
					int cycleState = ComputeSide(previousBoundary, boundary, startEdge);
					segment.SetSide(cycleState);
					// Spacing is 500 for side 0 at a bend node, 0 for any other side there, and
					// 5000 at a node that is not a bend.
					if (GraphData.IsBend(node))
					{
						if (cycleState == 0)
						{
							segment.SetSpacing(new int?(500));
						}
						else
						{
							segment.SetSpacing(new int?(0));
						}
					}
					else
					{
						segment.SetSpacing(new int?(5000));
					}
					segments.Add(segment);
					boundaryCursor.Next();
				}
			}
			segmentMap.Set(node, segments);
			nodeCursor.Next();
		}
	}

	private zaldaNia.Algorithms.EdgeList BuildBoundaryList(zaldaNia.Algorithms.IEdgeCursor edgeCursor)
	{
		// Walks once around the cyclic order from the cursor's edge, skipping edges with no shape,
		// and records the first and last edge of each run of equal shapes, then closes with the
		// first edge again. Starting at A with A(s1), B(s1), C(s2), D(no shape), E(s2), the result
		// is A, B, C, E, A, which gives segments A..B, B..C, C..E and E..A.
		zaldaNia.Algorithms.EdgeList edgeList = new zaldaNia.Algorithms.EdgeList();
		zaldaNia.Algorithms.Edge first = edgeCursor.Edge;
		edgeList.Add(first);
		edgeCursor.CyclicNext();
		zaldaNia.Algorithms.Edge lastSameShape = first;
		zaldaNia.Algorithms.Edge groupStart = first;
		while (edgeCursor.Edge != first)
		{
			zaldaNia.Algorithms.Edge current = edgeCursor.Edge;
			string shape = GraphData.GetEdgeShape(current);
			if (shape != null)
			{
				if (!GraphData.GetEdgeShape(groupStart).Equals(shape))
				{
					if (lastSameShape != groupStart)
					{
						edgeList.Add(lastSameShape);
					}
					edgeList.Add(current);
					groupStart = current;
				}
				lastSameShape = current;
			}
			edgeCursor.CyclicNext();
		}
		if (lastSameShape != groupStart)
		{
			edgeList.Add(lastSameShape);
		}
		edgeList.Add(first);
		return edgeList;
	}

	private void MoveCursorTo(zaldaNia.Algorithms.IEdgeCursor edgeCursor, zaldaNia.Algorithms.Edge target)
	{
		zaldaNia.Algorithms.Edge start = edgeCursor.Edge;
		// Leaves the cursor in place if it is already on target. Throws ArgumentException once a
		// full cycle returns to the starting edge without meeting target.
		while (edgeCursor.Edge != target)
		{
			edgeCursor.CyclicNext();
			if (edgeCursor.Edge == start)
			{
				throw new System.ArgumentException("edge is not in EdgeCursor");
			}
		}
	}

	private int ComputeSide(zaldaNia.Algorithms.Edge previousBoundary, zaldaNia.Algorithms.Edge boundary, zaldaNia.Algorithms.Edge startEdge)
	{
		OrthogonalDirection fromDirection = GraphData.GetEdgeDirectionSymbol(previousBoundary);
		OrthogonalDirection toDirection = GraphData.GetEdgeDirectionSymbol(boundary);
		// Counts counterclockwise turns of the boundary's direction until it matches the previous
		// boundary's direction, starting from -1. Equal directions give -1, one turn gives 0 and
		// two turns give 1. An equal-direction result on the segment that closes back at startEdge
		// becomes 3.
		int num = -1;
		while (fromDirection != toDirection)
		{
			toDirection = toDirection.RotateCounterclockwise();
			num++;
		}
		if (num == -1 && boundary == startEdge)
		{
			num = 3;
		}
		return num;
	}
}
