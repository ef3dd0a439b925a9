/*
 * Straightens the orthogonal shape of a planar embedding by rebalancing angles along runs of edges
 * in each face. When an edge-shape map is given, leaves hanging off collapsible nodes are hidden
 * first, with their angles merged into neighbouring edges, so faces are normalized without them.
 * Afterwards each leaf is put back into its node's edge order, takes an angle unit from the edge
 * after it, and gets a bend shape if no unit is free. The shape is rebuilt after hiding and again
 * after reinserting. Each rebuild takes the outer face again from a reference edge chosen on the
 * original outer face.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;

class OrthogonalNormalizer
{
	private OrthogonalNormalizer()
	{
	}

	public static void  Normalize(Graph graph, OrthogonalShapeGraph shape, IDataProvider fixedEdges, IEdgeMap edgeShapes)
	{
		PlanarEmbedding embedding = shape.GetBaseGraph();
		// Leaf collapsing runs only when an edge-shape map exists, because a reinserted leaf may
		// need a bend written into it.
		bool collapseLeaves = edgeShapes != null;
		LayoutGraphHider hider = null;
		Edge referenceEdge = null;
		NodeList hiddenNodes = null;
		NodeList collapsedNodes = null;
		if (collapseLeaves)
		{
			hider = new LayoutGraphHider(graph);
			// The endpoints of the reference edge are never collapsed, so its face can be found
			// again after Rebuild to restore the outer face.
			referenceEdge = FindReferenceEdge(shape);
			hiddenNodes = new NodeList();
			collapsedNodes = new NodeList();
			INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				Node node = nodeCursor.Node;
				if (referenceEdge.Source != node && referenceEdge.Target != node && IsCollapsible(node, fixedEdges))
				{
					collapsedNodes.Add(node);
					// The node's angles must keep the same sum after its leaves go, so each leaf
					// edge's angle is added onto the edge that follows it around the node.
					// firstInnerEdge stands in when the successor wraps to the first out-edge,
					// which may itself be a hidden leaf edge.
					Edge firstOutEdge = node.FirstOutEdge;
					Edge firstInnerEdge = null;
					IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
					while (outEdgeCursor.Ok)
					{
						Edge outEdge = outEdgeCursor.Edge;
						if (outEdge.Target.OutDegree == 1)
						{
							hiddenNodes.Add(outEdge.Target);
							// A leaf edge whose angle was already raised passes the total on when
							// its own turn comes, so consecutive leaves pile onto the next inner
							// edge when the cursor visits them in the order they sit around the
							// node. For example, leaf angles 1 and 1 before an inner edge of angle
							// 2 leave that edge at 4.
							Edge nextEdge = embedding.GetNextEdgeAroundNode(outEdge);
							if (nextEdge == firstOutEdge)
							{
								shape.SetEdgeAngle(firstInnerEdge, shape.GetEdgeAngle(firstInnerEdge) + shape.GetEdgeAngle(outEdge));
							}
							else
							{
								shape.SetEdgeAngle(nextEdge, shape.GetEdgeAngle(nextEdge) + shape.GetEdgeAngle(outEdge));
							}
						}
						else if (firstInnerEdge == null)
						{
							firstInnerEdge = outEdge;
						}
						outEdgeCursor.Next();
					}
				}
				nodeCursor.Next();
			}
			if (!hiddenNodes.IsEmpty())
			{
				hider.Hide(hiddenNodes);
				shape.Rebuild();
				shape.SetOuterFace(shape.GetFaceOf(referenceEdge));
			}
		}
		IBendCursor faceCursor = shape.GetFaceCursor();
		while (faceCursor.Ok)
		{
			Edge startEdge = null;
			Face face = faceCursor.GetBend();
			IEdgeCursor edgeCursor = face.GetEdgeCursor();
			// startEdge ends on an edge whose source has the largest degree other than 4. A
			// degree-6 source only claims it while none is set yet.
			int degree4Count = 0;
			int degree6Count = 0;
			int edgeCount = 0;
			int maxDegree = 0;
			while (edgeCursor.Ok)
			{
				Edge faceEdge = edgeCursor.Edge;
				if (faceEdge.Source.Degree == 4)
				{
					degree4Count++;
				}
				else if (faceEdge.Source.Degree == 6)
				{
					degree6Count++;
					if (startEdge == null)
					{
						startEdge = faceEdge;
						maxDegree = 6;
					}
				}
				else if (faceEdge.Source.Degree > maxDegree)
				{
					startEdge = faceEdge;
					maxDegree = faceEdge.Source.Degree;
				}
				edgeCount++;
				edgeCursor.Next();
			}
			// && binds before ||, so any face with a degree-6 source is processed. Otherwise only
			// faces with more than four edges and a degree-4 source are processed, so a four-edge
			// face with degree-4 corners is skipped.
			if (edgeCount > 4 && degree4Count > 0 || degree6Count > 0)
			{
				// A run collects consecutive face edges that border the same opposite face, are
				// not fixed and have an angle of 1 to 3. Every edge after the first must also
				// start at a node of degree 4 or 6. turnSum adds angle minus 2 for each edge after
				// the first, giving the net bending inside the run.
				Edge[] run = new Edge[edgeCount];
				int runLength = 0;
				int turnSum = 0;
				Face runFace = null;
				IEdgeCursor runCursor = face.GetEdgeCursor();
				if (startEdge != null)
				{
					while (runCursor.Edge != startEdge)
					{
						runCursor.CyclicNext();
					}
				}
				runCursor.CyclicPrev();
				Edge previousEdge = runCursor.Edge;
				runFace = shape.GetFaceOf(shape.GetDualEdge(previousEdge));
				runCursor.CyclicNext();
				for (int i = 0; i < edgeCount; i++)
				{
					Edge edge = runCursor.Edge;
					int degree = edge.Source.Degree;
					Face oppositeFace = shape.GetFaceOf(shape.GetDualEdge(edge));
					bool isFixed = IsFixed(edge, fixedEdges);
					// An angle of 2 counts as straight. Turns outside -1..1 (angles 0, or 4 and
					// up) end the run and never join one.
					int turn = shape.GetEdgeAngle(edge) - 2;
					bool isSharpTurn = turn < -1 || turn > 1;
					// A changed opposite face, a fixed edge or a sharp turn closes the current run
					// before this edge is considered.
					if (!object.ReferenceEquals(oppositeFace, runFace) | isFixed | isSharpTurn)
					{
						if (runLength > 0)
						{
							BalanceRun(shape, run, runLength, turnSum, runFace);
						}
						runLength = 0;
						turnSum = 0;
						runFace = oppositeFace;
					}
					// The first edge's angle lies at the node where the run enters, outside the
					// run, so its turn is not added.
					if (!isSharpTurn && (runLength == 0 || degree == 4 || degree == 6) && !isFixed)
					{
						if (runLength > 0)
						{
							turnSum += turn;
						}
						run[runLength++] = edge;
					}
					else
					{
						// An edge that cannot join closes the run and starts none: it is sharp,
						// fixed, or a later edge at a node of another degree. The next edge then
						// begins fresh with runFace set to this edge's opposite face.
						if (runLength > 0)
						{
							BalanceRun(shape, run, runLength, turnSum, runFace);
						}
						runLength = 0;
						turnSum = 0;
						runFace = oppositeFace;
					}
					runCursor.CyclicNext();
				}
				// The face's last open run is closed here, and runs never wrap past the start
				// edge.
				if (runLength > 0)
				{
					BalanceRun(shape, run, runLength, turnSum, runFace);
				}
			}
			faceCursor.Next();
		}
		// Each degree-4 node whose first and last out-edges lie on one face gets both angles set
		// to 2.
		INodeCursor degreeCursor = graph.GetNodeCursor();
		while (degreeCursor.Ok)
		{
			Node node = degreeCursor.Node;
			if (node.Degree == 4)
			{
				Edge firstEdge = node.FirstOutEdge;
				Edge lastEdge = node.LastOutEdge;
				if (object.ReferenceEquals(shape.GetFaceOf(firstEdge), shape.GetFaceOf(lastEdge)))
				{
					shape.SetEdgeAngle(firstEdge, 2);
					shape.SetEdgeAngle(lastEdge, 2);
				}
			}
			degreeCursor.Next();
		}
		if (collapseLeaves && !hiddenNodes.IsEmpty())
		{
			// The out-edge lists are captured after hiding, so they hold only inner edges. Leaves
			// are then inserted into them to fix the final cyclic order.
			INodeMap outEdgeOrder = Maps.CreateHashedNodeMap();
			INodeCursor collapsedCursor = collapsedNodes.Nodes();
			while (collapsedCursor.Ok)
			{
				Node node = collapsedCursor.Node;
				EdgeList value = new EdgeList(node.GetOutEdgeCursor(null));
				outEdgeOrder.Set(node, value);
				collapsedCursor.Next();
			}
			INodeCursor hiddenCursor = hiddenNodes.Nodes();
			while (hiddenCursor.Ok)
			{
				Node hiddenNode = hiddenCursor.Node;
				hider.UnhideNode(hiddenNode, true);
				// The leaf node's first in-edge is the edge from its collapsed parent.
				Edge leafEdge = hiddenNode.FirstInEdge;
				EdgeList edgeList = (EdgeList)outEdgeOrder.Get(leafEdge.Source);
				ListCell listCell = FindInsertionCell(shape, edgeList);
				edgeList.InsertBefore(leafEdge, listCell);
				Edge followingEdge = (Edge)listCell.Info;
				// The leaf takes one angle unit from the edge it is inserted before: a following
				// angle of 3 becomes 2 and the leaf gets 1, and a second leaf there would then
				// take it to 1. When only angle-1 edges remain, the following edge keeps 1 and the
				// leaf gets 0. The bend is then recorded as > on the leaf edge and < on its linked
				// edge.
				int angle = shape.GetEdgeAngle(followingEdge);
				if (angle == 1)
				{
					shape.SetEdgeAngle(followingEdge, 1);
					shape.SetEdgeAngle(leafEdge, 0);
					edgeShapes.Set(leafEdge, ">");
					edgeShapes.Set(embedding.GetLinkedEdge(leafEdge), "<");
				}
				else
				{
					shape.SetEdgeAngle(followingEdge, angle - 1);
					shape.SetEdgeAngle(leafEdge, 1);
					edgeShapes.Set(leafEdge, string.Empty);
					edgeShapes.Set(embedding.GetLinkedEdge(leafEdge), string.Empty);
				}
				hiddenCursor.Next();
			}
			// Positions from the updated lists are written into an index edge map and used to sort
			// each collapsed node's out-edges. This makes the graph's adjacency order match the
			// order chosen above before the shape is rebuilt.
			IEdgeMap edgeOrder = Maps.CreateIndexEdgeMap(new int[graph.EdgeCount]);
			INodeCursor sortCursor = collapsedNodes.Nodes();
			while (sortCursor.Ok)
			{
				Node node = sortCursor.Node;
				EdgeList orderedEdges = (EdgeList)outEdgeOrder.Get(node);
				int position = 0;
				IEdgeCursor orderedCursor = orderedEdges.Edges();
				while (orderedCursor.Ok)
				{
					edgeOrder.SetInt(orderedCursor.Edge, position++);
					orderedCursor.Next();
				}
				node.SortOutEdges(Comparers.CreateIntDataComparer(edgeOrder));
				sortCursor.Next();
			}
			shape.Rebuild();
			shape.SetOuterFace(shape.GetFaceOf(referenceEdge));
		}
	}

	/// <summary>
	/// Removes the run's net bending turnSum so its interior becomes straight, keeping the angle
	/// sum at every node by moving each change onto a neighbouring edge of the same face. It first
	/// tries to absorb turnSum at the two end nodes by shifting units between the end edge and the
	/// edge beside it. It then sets each interior angle to 2, or to 1 or 3 while some turn remains.
	/// A neighbour outside the face, or any leftover turn, throws InvalidOperationException.
	/// </summary>
	private static void BalanceRun(OrthogonalShapeGraph shape, Edge[] edges, int length, int turnSum, Face face)
	{
		if (length <= 1)
		{
			return;
		}
		Edge firstEdge = edges[0];
		Edge previousEdge = shape.GetBaseGraph().GetNextEdgeAroundNode(firstEdge);
		if (object.ReferenceEquals(shape.GetFaceOf(previousEdge), face))
		{
			// Each step moves one unit between firstEdge and previousEdge and keeps both angles
			// within 1..3. For example, turnSum -1 with both angles at 2 gives 1 and 3 and turnSum
			// 0.
			while (turnSum < 0 && shape.GetEdgeAngle(firstEdge) > 1 && shape.GetEdgeAngle(previousEdge) < 3)
			{
				turnSum++;
				shape.SetEdgeAngle(firstEdge, shape.GetEdgeAngle(firstEdge) - 1);
				shape.SetEdgeAngle(previousEdge, shape.GetEdgeAngle(previousEdge) + 1);
			}
			while (turnSum > 0 && shape.GetEdgeAngle(previousEdge) > 1 && shape.GetEdgeAngle(firstEdge) < 3)
			{
				turnSum--;
				shape.SetEdgeAngle(firstEdge, shape.GetEdgeAngle(firstEdge) + 1);
				shape.SetEdgeAngle(previousEdge, shape.GetEdgeAngle(previousEdge) - 1);
			}
			Edge lastEdge = edges[length - 1];
			// The end node is reached through the last edge's dual, whose source is that node. The
			// same unit shifts are tried there between nextEdge and lastDual.
			Edge lastDual = shape.GetDualEdge(lastEdge);
			Edge nextEdge = shape.GetBaseGraph().GetNextEdgeAroundNode(lastDual);
			if (nextEdge != lastEdge)
			{
				if (!object.ReferenceEquals(shape.GetFaceOf(lastDual), face))
				{
					throw new InvalidOperationException("Wrong face");
				}
				while (turnSum < 0 && shape.GetEdgeAngle(nextEdge) > 1 && shape.GetEdgeAngle(lastDual) < 3)
				{
					turnSum++;
					shape.SetEdgeAngle(nextEdge, shape.GetEdgeAngle(nextEdge) - 1);
					shape.SetEdgeAngle(lastDual, shape.GetEdgeAngle(lastDual) + 1);
				}
				while (turnSum > 0 && shape.GetEdgeAngle(lastDual) > 1 && shape.GetEdgeAngle(nextEdge) < 3)
				{
					turnSum--;
					shape.SetEdgeAngle(nextEdge, shape.GetEdgeAngle(nextEdge) + 1);
					shape.SetEdgeAngle(lastDual, shape.GetEdgeAngle(lastDual) - 1);
				}
			}
			for (int i = 1; i < length; i++)
			{
				Node source = edges[i].Source;
				Edge edge = edges[i];
				Edge neighborEdge = shape.GetBaseGraph().GetNextEdgeAroundNode(edge);
				if (!object.ReferenceEquals(shape.GetFaceOf(neighborEdge), face))
				{
					throw new InvalidOperationException("Wrong face!");
				}
				int oldAngle = shape.GetEdgeAngle(edge);
				int newAngle;
				// Negative turn that is left over is spent by setting interior angles to 1.
				// Positive turn is spent only at degree-4 nodes or where the angle is already 3,
				// and other edges go straight.
				if (turnSum < 0)
				{
					turnSum++;
					newAngle = 1;
				}
				else if (turnSum > 0)
				{
					if (source.Degree == 4 || oldAngle == 3)
					{
						turnSum--;
						newAngle = 3;
					}
					else
					{
						newAngle = 2;
					}
				}
				else
				{
					newAngle = 2;
				}
				int delta = newAngle - oldAngle;
				if (delta == 0)
				{
					continue;
				}
				// The change is paid for by the next edge around the node if that edge stays
				// within 1..3, so raising 1 to 2 needs a neighbour of at least 2. A degree-6 node
				// may instead use the edge after that one, which must also be in the face.
				int neighborAngle = shape.GetEdgeAngle(neighborEdge);
				if (neighborAngle - delta >= 1 && neighborAngle - delta < 4)
				{
					shape.SetEdgeAngle(neighborEdge, neighborAngle - delta);
					shape.SetEdgeAngle(edge, oldAngle + delta);
					continue;
				}
				if (source.Degree != 6)
				{
					throw new InvalidOperationException("Incompatible degree!");
				}
				neighborEdge = shape.GetBaseGraph().GetNextEdgeAroundNode(neighborEdge);
				if (!object.ReferenceEquals(shape.GetFaceOf(neighborEdge), face))
				{
					throw new InvalidOperationException("Wrong face!");
				}
				neighborAngle = shape.GetEdgeAngle(neighborEdge);
				if (neighborAngle - delta >= 1 && neighborAngle - delta < 4)
				{
					shape.SetEdgeAngle(neighborEdge, neighborAngle - delta);
					shape.SetEdgeAngle(edge, oldAngle + delta);
				}
				else
				{
					throw new InvalidOperationException("Could not assign new angle!");
				}
			}
			if (turnSum != 0)
			{
				throw new InvalidOperationException("Could not compensate directions changes.");
			}
			return;
		}
		throw new InvalidOperationException("Wrong face");
	}

	/// <summary>
	/// Picks the first outer-face edge with no degree-2 endpoint, or the outer face's first edge if
	/// every edge has one.
	/// </summary>
	private static Edge FindReferenceEdge(OrthogonalShapeGraph shape)
	{
		Face face = shape.GetOuterFace();
		IEdgeCursor edgeCursor = face.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			Edge edge = edgeCursor.Edge;
			if (edge.Source.Degree == 2 || edge.Target.Degree == 2)
			{
				edgeCursor.Next();
				continue;
			}
			return edge;
		}
		return face.GetEdgeCursor().Edge;
	}

	private static EdgeList GetInnerOutEdges(Node node)
	{
		EdgeList edgeList = new EdgeList();
		IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
		while (outEdgeCursor.Ok)
		{
			Edge edge = outEdgeCursor.Edge;
			if (!IsLeaf(edge.Target))
			{
				edgeList.Add(edge);
			}
			outEdgeCursor.Next();
		}
		return edgeList;
	}

	/// <summary>
	/// A leaf is a node with exactly one out-edge.
	/// </summary>
	private static bool IsLeaf(Node node)
	{
		return node.OutDegree == 1;
	}

	/// <summary>
	/// A node is collapsible when it has more than two out-edges, exactly two of them lead to
	/// non-leaf nodes, and neither of those two is fixed. For example, out-degree 4 with two leaves
	/// qualifies.
	/// </summary>
	private static bool IsCollapsible(Node node, IDataProvider fixedEdges)
	{
		if (node.OutDegree <= 2)
		{
			return false;
		}
		EdgeList edgeList = GetInnerOutEdges(node);
		return edgeList.Count == 2 && !IsFixed(edgeList.FirstEdge(), fixedEdges) && !IsFixed(edgeList.LastEdge(), fixedEdges);
	}

	private static bool IsFixed(Edge edge, IDataProvider fixedEdges)
	{
		// Without a fixed-edge provider, no edge counts as fixed.
		return fixedEdges != null && fixedEdges.GetBool(edge);
	}

	/// <summary>
	/// Returns the first cell whose edge angle is at least 2, otherwise the last cell with an angle
	/// of exactly 1, or null when there is neither. For example, angles 1, 0, 3 give the third
	/// cell, and angles 1, 1, 0 give the second.
	/// </summary>
	private static ListCell FindInsertionCell(OrthogonalShapeGraph shape, EdgeList edgeList)
	{
		ListCell lastSmallCell = null;
		ListCell cell;
		for (cell = edgeList.FirstCell; cell != null; cell = cell.Succ())
		{
			Edge edge = (Edge)cell.Info;
			int angle = shape.GetEdgeAngle(edge);
			if (angle >= 2)
			{
				return cell;
			}
			if (angle == 1)
			{
				lastSmallCell = cell;
			}
		}
		return lastSmallCell;
	}
}
