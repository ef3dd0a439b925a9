/*
 * Takes self-loops out of a graph before orthogonal shaping and puts them back afterwards.
 * HideSelfLoops must run first to collect and hide the loops, and then SetAngleData supplies the
 * shape graph, its embedding and the graph. ReinsertSelfLoops groups the loops by node, picks a
 * side for each node and bridges the loops into the embedding with set bend shapes and angles. The
 * instance keeps the hidden loops and these references between the calls.
 */
using zaldaNia.Algorithms;

internal class OrthogonalSelfLoopRouter
{
	private static readonly int UpCode;

	private static readonly int RightCode;

	private static readonly int DownCode;

	private static readonly int LeftCode;

	/// <summary>
	/// Each entry is the same four-symbol cycle rotated by one position per direction. A loop
	/// placed toward a direction gets that entry, which is then reversed.
	/// </summary>
	private static readonly string[] LoopShapes;

	private EdgeList hiddenSelfLoops;

	private PlanarizedEmbedding embedding;

	private OrthogonalShapeGraph shape;

	private Graph graph;

	static OrthogonalSelfLoopRouter()
	{
		UpCode = OrthogonalDirection.Up.GetCode();
		RightCode = OrthogonalDirection.Right.GetCode();
		DownCode = OrthogonalDirection.Down.GetCode();
		LeftCode = OrthogonalDirection.Left.GetCode();
		LoopShapes = new string[4];
		LoopShapes[UpCode] = "^>_<";
		LoopShapes[RightCode] = ">_<^";
		LoopShapes[DownCode] = "_<^>";
		LoopShapes[LeftCode] = "<^>_";
	}

	public OrthogonalSelfLoopRouter()
	{
		hiddenSelfLoops = new EdgeList();
	}

	public virtual void HideSelfLoops(Graph inputGraph)
	{
		IEdgeCursor edgeCursor = inputGraph.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			if (edgeCursor.Edge.SelfLoop)
			{
				hiddenSelfLoops.Push(edgeCursor.Edge);
				inputGraph.Hide(edgeCursor.Edge);
			}
			edgeCursor.Next();
		}
	}

	public virtual void SetAngleData(OrthogonalShapeGraph shapeGraph)
	{
		shape = shapeGraph;
		embedding = (PlanarizedEmbedding)shape.GetBaseGraph();
		graph = embedding.Graph();
	}

	/// <summary>
	/// For each direction, the cost adds the first count toward it and the third count toward the
	/// next direction in Up, Right, Down, Left order. The combined edge counts break ties, and on
	/// full ties the earlier direction wins. For example, Up cost 2 against Right cost 1 picks
	/// Right, unless Down or Left is lower, or equal with fewer edges.
	/// </summary>
	private OrthogonalDirection ChooseLoopDirection(Node node)
	{
		int[][] nodeDirections = shape.CountNodeDirections(node);
		int[] edgeDirections = shape.CountEdgeDirections(node);
		int upCost = nodeDirections[UpCode][0] + nodeDirections[RightCode][2];
		int upEdges = edgeDirections[UpCode] + edgeDirections[RightCode];
		int rightCost = nodeDirections[RightCode][0] + nodeDirections[DownCode][2];
		int rightEdges = edgeDirections[RightCode] + edgeDirections[DownCode];
		int downCost = nodeDirections[DownCode][0] + nodeDirections[LeftCode][2];
		int downEdges = edgeDirections[DownCode] + edgeDirections[LeftCode];
		int leftCost = nodeDirections[LeftCode][0] + nodeDirections[UpCode][2];
		int leftEdges = edgeDirections[LeftCode] + edgeDirections[UpCode];
		int bestCost = upCost;
		int bestEdges = upEdges;
		int bestCode = UpCode;
		if (rightCost < bestCost || (rightCost == bestCost && rightEdges < bestEdges))
		{
			bestCost = rightCost;
			bestEdges = rightEdges;
			bestCode = RightCode;
		}
		if (downCost < bestCost || (downCost == bestCost && downEdges < bestEdges))
		{
			bestCost = downCost;
			bestEdges = downEdges;
			bestCode = DownCode;
		}
		if (leftCost < bestCost || (leftCost == bestCost && leftEdges < bestEdges))
		{
			bestCode = LeftCode;
		}
		return OrthogonalDirection.FromCode(bestCode);
	}

	/// <summary>
	/// The anchor is the first out-edge with a positive angle. From it the cursor walks around the
	/// node until a direction lies beyond the target, so precedingEdge is the last edge before the
	/// loop's side and followingEdge is the one after it. The anchor is never past itself, so
	/// precedingEdge is always set.
	/// </summary>
	private void RouteSelfLoops(Node node, OrthogonalDirection direction, EdgeList loops)
	{
		if (loops == null || loops.Count == 0)
		{
			return;
		}
		Edge anchorEdge = null;
		IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
		while (outEdgeCursor.Ok)
		{
			if (shape.GetEdgeAngle(outEdgeCursor.Edge) > 0)
			{
				anchorEdge = outEdgeCursor.Edge;
				break;
			}
			outEdgeCursor.Next();
		}
		Edge precedingEdge = null;
		Edge followingEdge = null;
		if (anchorEdge != null)
		{
			precedingEdge = null;
			OrthogonalDirection anchorDirection = shape.GetEdgeDirectionSymbol(anchorEdge);
			outEdgeCursor = node.GetOutEdgeCursor(anchorEdge);
			for (int i = 0; i < outEdgeCursor.Size; i++)
			{
				Edge candidate = outEdgeCursor.Edge;
				if (IsPast(anchorDirection, shape.GetEdgeDirectionSymbol(candidate), direction))
				{
					break;
				}
				precedingEdge = candidate;
				outEdgeCursor.CyclicNext();
			}
			outEdgeCursor = node.GetOutEdgeCursor(precedingEdge);
			outEdgeCursor.CyclicNext();
			followingEdge = outEdgeCursor.Edge;
		}
		Edge firstLoop = loops.PopEdge();
		graph.Unhide(firstLoop);
		Edge firstLoopMirror;
		// When no out-edge has a positive angle, the first loop gets a mirror edge and angles 3
		// and 1. Faces are then traced again, and the first face becomes the outer face.
		if (anchorEdge == null)
		{
			firstLoopMirror = embedding.CreateMirrorEdge(firstLoop);
			shape.SetEdgeShape(firstLoop, LoopShapes[direction.GetCode()]);
			shape.ReverseEdgeShape(firstLoop);
			shape.SetEdgeAngle(firstLoop, 3);
			shape.SetEdgeAngle(firstLoopMirror, 1);
			embedding.TraceFaces();
			embedding.OuterFace(embedding.GetFaceCursor().GetBend());
		}
		else
		{
			// Otherwise the loop is bridged in before followingEdge, and both neighbouring angles
			// are recomputed from the leading symbols of the edge shapes.
			embedding.AddBridge(followingEdge, firstLoop);
			firstLoopMirror = shape.GetDualEdge(firstLoop);
			shape.SetEdgeShape(firstLoop, LoopShapes[direction.GetCode()]);
			shape.ReverseEdgeShape(firstLoop);
			shape.SetEdgeAngle(firstLoop, AngleBetween(precedingEdge, firstLoop));
			shape.SetEdgeAngle(firstLoopMirror, 1);
			shape.SetEdgeAngle(followingEdge, AngleBetween(firstLoopMirror, followingEdge));
			embedding.Triangulate();
		}
		// Each further loop is stacked beside the previous loop's mirror with angle 0. That
		// mirror's angle drops to 0, so only the newest mirror keeps the single unit.
		followingEdge = firstLoopMirror;
		IEdgeCursor loopCursor = loops.Edges();
		while (loopCursor.Ok)
		{
			Edge loop = loopCursor.Edge;
			graph.Unhide(loop);
			embedding.AddBridge(followingEdge, loop);
			Edge loopMirror = shape.GetDualEdge(loop);
			shape.SetEdgeShape(loop, LoopShapes[direction.GetCode()]);
			shape.ReverseEdgeShape(loop);
			shape.SetEdgeAngle(loop, 0);
			shape.SetEdgeAngle(loopMirror, 1);
			shape.SetEdgeAngle(followingEdge, 0);
			embedding.Triangulate();
			followingEdge = loopMirror;
			loopCursor.Next();
		}
	}

	private bool IsPast(OrthogonalDirection reference, OrthogonalDirection candidate, OrthogonalDirection target)
	{
		// The cycle is written twice, so searching from the reference's position covers one full
		// turn. The candidate is past the target when it comes later; for example, reference >,
		// target _ and candidate < give true.
		string text = "^>_<^>_<";
		int referenceIndex = text.IndexOf(reference.ToString());
		int candidateIndex = text.IndexOf(candidate.ToString(), referenceIndex);
		int targetIndex = text.IndexOf(target.ToString(), referenceIndex);
		return candidateIndex > targetIndex;
	}

	private int AngleBetween(Edge firstEdge, Edge secondEdge)
	{
		// Counts the steps forward in the doubled cycle from the first shape's leading symbol to
		// the second's. For example, ^ then _ gives 2, and equal symbols give 0.
		string text = "^>_<^>_<";
		char first = shape.GetEdgeShape(firstEdge)[0];
		char second = shape.GetEdgeShape(secondEdge)[0];
		int firstIndex = text.IndexOf(first);
		int secondIndex = text.IndexOf(second, firstIndex);
		return secondIndex - firstIndex;
	}

	public virtual void ReinsertSelfLoops()
	{
		// SetAngleData must have run, since the graph and embedding are used here.
		if (hiddenSelfLoops == null || hiddenSelfLoops.IsEmpty())
		{
			return;
		}
		// Loops are bucketed by source node index, which must be below NodeCount, and each loop is
		// marked as original. Nodes are then handled in graph order.
		EdgeList[] loopsByNode = new EdgeList[graph.NodeCount];
		IEdgeCursor edgeCursor = hiddenSelfLoops.Edges();
		while (edgeCursor.Ok)
		{
			Edge edge = edgeCursor.Edge;
			embedding.MarkAsOriginal(edge);
			int index = edge.Source.Index;
			if (loopsByNode[index] == null)
			{
				loopsByNode[index] = new EdgeList();
			}
			loopsByNode[index].Add(edge);
			edgeCursor.Next();
		}
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			if (loopsByNode[node.Index] != null)
			{
				RouteSelfLoops(node, ChooseLoopDirection(node), loopsByNode[node.Index]);
			}
			nodeCursor.Next();
		}
	}
}
