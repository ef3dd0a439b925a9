/*
 * Finds cycles in a layout graph and gives each one a fixed orthogonal shape, either the whole
 * graph as one ring or rings of degree-two nodes that hang off a degree-three anchor node.
 * ComputeCycles reads optional edge directedness, temporarily reverses negatively directed edges,
 * collects the cycle groups, restores the edges and hides every non-anchor cycle node. The rest of
 * the layout then runs on the reduced graph. ApplyRouting must come later: it brings the hidden
 * nodes back, lays each cycle's edges around four sides of a rectangle, and retraces the
 * embedding's faces. Reset clears the shared state so that EnsureCycles recomputes it.
 */
using System.Collections.Generic;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Orthogonal;

internal class CycleLayoutStage {
	/// <summary>
	/// Set only when every node has degree two and the whole graph forms a single consistent cycle;
	/// routing then skips the anchor and face logic.
	/// </summary>
	private bool singleCycle;

	/// <summary>
	/// Null until ComputeCycles runs or after Reset, and empty when the style is None or the graph
	/// is too small; EnsureCycles relies on this null.
	/// </summary>
	private ObjectArrayList cycleGroups;

	/// <summary>
	/// Created only when the size check passes, so a non-empty cycleGroups implies it exists.
	/// </summary>
	private LayoutGraphHider graphHider;

	private sbyte cycleStyle;

	private int minimumCycleSize;

	public CycleLayoutStage(CycleLayoutStyle cycleLayoutStyle, int minimumCycleSize) {
		cycleStyle = (sbyte)cycleLayoutStyle;
		this.minimumCycleSize = minimumCycleSize;
	}

	internal virtual IList<object> GetCycleGroups() {
		return cycleGroups;
	}

	public virtual void ComputeCycles(LayoutGraph graph) {
		cycleGroups = new ObjectArrayList();
		if (cycleStyle == (sbyte) CycleLayoutStyle.None) {
			return;
		}

		int minSize = minimumCycleSize;
		// Both the node count and the edge count must reach the minimum; otherwise the group list
		// stays empty and nothing is hidden.
		if (graph.NodeCount >= minSize && graph.EdgeCount >= minSize) {
			graphHider = new LayoutGraphHider(graph);
			zaldaNia.Algorithms.IDataProvider directedness = graph.GetDataProvider(OrthogonalLayout.EdgeDirectednessDpKey);
			var reversedEdges = new zaldaNia.Algorithms.EdgeList();
			bool allUndirected = true;
			bool mixedDirectedness = false;
			// A value of 0 marks an edge as undirected. A negative value means reversed, so such
			// edges are flipped here and recorded, letting later in and out degree checks treat
			// every directed edge as pointing forward.
			if (directedness != null) {
				bool hasUndirected = false;
				zaldaNia.Algorithms.IEdgeCursor edgeCursor = graph.GetEdgeCursor();
				while (edgeCursor.Ok) {
					zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
					double value = directedness.GetDouble(edge);
					if (value != 0d) {
						allUndirected = false;
						if (value < 0d) {
							graph.ReverseEdge(edge);
							reversedEdges.Add(edge);
						}
					} else {
						hasUndirected = true;
					}
					edgeCursor.Next();
				}
				// Mixed means both undirected and directed edges are present; such a graph is
				// never treated as one single cycle.
				mixedDirectedness = hasUndirected && !allUndirected;
			}
			var branchNodes = new zaldaNia.Algorithms.NodeList();
			bool allDegreeTwo = true;
			zaldaNia.Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok) {
				zaldaNia.Algorithms.Node node = nodeCursor.Node;
				if (node.Degree != 2) {
					allDegreeTwo = false;
				}

				if (node.Degree == 3) {
					branchNodes.Add(node);
				}

				nodeCursor.Next();
			}

			// In the all-degree-two case with directed edges, every node needs one incoming and
			// one outgoing edge; any node lacking either undoes the reversals and leaves no
			// groups.
			if (allDegreeTwo && graph.NodeCount >= minSize && !mixedDirectedness) {
				if (!allUndirected) {
					bool consistent = true;
					zaldaNia.Algorithms.INodeCursor nodeCursor2 = graph.GetNodeCursor();
					while (nodeCursor2.Ok) {
						zaldaNia.Algorithms.Node current = nodeCursor2.Node;
						if (current.InDegree != 0 && current.OutDegree != 0) {
							nodeCursor2.Next();
							continue;
						}

						consistent = false;
						ReverseEdges(graph, reversedEdges);
						break;
					}

					if (consistent) {
						singleCycle = true;
					}
				} else {
					singleCycle = true;
				}

				if (singleCycle) {
					// Restores the temporarily reversed edges before the walk, so the recorded
					// cycle edges keep their real orientation.
					ReverseEdges(graph, reversedEdges);
					var cycleNodes = new zaldaNia.Algorithms.NodeList();
					var cycleEdges = new zaldaNia.Algorithms.EdgeList();
					zaldaNia.Algorithms.Node first = graph.FirstNode;
					zaldaNia.Algorithms.Edge primaryEdge = first.GetEdgeCursor().Edge;
					cycleNodes.Add(first);
					cycleEdges.Add(primaryEdge);
					bool firstIsSource = primaryEdge.Source == first;
					zaldaNia.Algorithms.Node previous = first;
					zaldaNia.Algorithms.Node next;
					// Walks the ring from the first node: at each node the incident edge leading
					// back to the previous node is skipped, until the walk returns to the start.
					for (zaldaNia.Algorithms.Node current = firstIsSource ? primaryEdge.Target : primaryEdge.Source; current != first; current = next) {
						cycleNodes.Add(current);
						zaldaNia.Algorithms.IEdgeCursor edgeCursor2 = current.GetEdgeCursor();
						zaldaNia.Algorithms.Edge edge = edgeCursor2.Edge;
						if (edge.Opposite(current) == previous) {
							edgeCursor2.Next();
							edge = edgeCursor2.Edge;
						}

						cycleEdges.Add(edge);
						next = edge.Opposite(current);
						previous = current;
					}

					// A single-cycle group has a null anchor, which RouteCycle and the hiding code
					// treat as "no anchor".
					cycleGroups.Add(new CycleGroup(null, cycleNodes, cycleEdges));
				}
			} else {
				zaldaNia.Algorithms.INodeCursor branchCursor = branchNodes.Nodes();
				while (branchCursor.Ok) {
					zaldaNia.Algorithms.Node anchor = branchCursor.Node;
					zaldaNia.Algorithms.Edge[] anchorEdges = new zaldaNia.Algorithms.EdgeList(anchor.GetEdgeCursor()).ToEdgeArray();
					int index = 0;
					while (index < anchorEdges.Length) {
						zaldaNia.Algorithms.Edge startEdge = anchorEdges[index];
						// Only the first two incident edges of the degree-three anchor are tried
						// as path starts.
						if (index == 2) {
							break;
						}

						bool anchorIsSource = startEdge.Source == anchor;
						var pathNodes = new zaldaNia.Algorithms.NodeList(anchor);
						var pathEdges = new zaldaNia.Algorithms.EdgeList(startEdge);
						bool closed = false;
						zaldaNia.Algorithms.Node previous = anchor;
						zaldaNia.Algorithms.Edge incoming = startEdge;
						zaldaNia.Algorithms.Node current = anchorIsSource ? startEdge.Target : startEdge.Source;
						// The path is judged undirected or directed by its first edge, and it
						// stays that kind: the edge check below stops the walk when an edge of the
						// other kind appears.
						bool undirectedPath = allUndirected || directedness.GetDouble(startEdge) == 0d;
						// Undirected paths continue through plain degree-two nodes, directed paths
						// only through nodes with exactly one in-edge and one out-edge.
						while (undirectedPath ? current.Degree == 2 : current.InDegree == 1 && current.OutDegree == 1) {
							pathNodes.Add(current);
							zaldaNia.Algorithms.IEdgeCursor edgeCursor3 = current.GetEdgeCursor();
							zaldaNia.Algorithms.Edge edge = edgeCursor3.Edge;
							if (edge == incoming) {
								edgeCursor3.Next();
								edge = edgeCursor3.Edge;
							}

							zaldaNia.Algorithms.Node next = edge.Opposite(current);
							if (next == previous || !undirectedPath && directedness.GetDouble(edge) == 0d || undirectedPath && directedness != null && directedness.GetDouble(edge) != 0d) {
								break;
							}

							pathEdges.Add(edge);
							if (next == anchor) {
								closed = true;
								break;
							}

							previous = current;
							current = next;
							incoming = edge;
						}

						// Only a path that returns to its anchor with at least the minimum number
						// of nodes becomes a group; after that the anchor's other start edge is
						// not tried.
						if (closed && pathNodes.Count >= minSize) {
							cycleGroups.Add(new CycleGroup(anchor, pathNodes, pathEdges));
							break;
						}

						index++;
					}

					branchCursor.Next();
				}

				ReverseEdges(graph, reversedEdges);
			}

			HideOtherCycleNodes();
		}
	}

	/// <summary>
	/// Hides every cycle node except the anchors, so the rest of the layout sees each hanging cycle
	/// as if it were gone.
	/// </summary>
	public virtual void HideOtherCycleNodes() {
		if (cycleGroups != null && !cycleGroups.IsEmpty()) {
			graphHider.UnhideAll();
			IToggleable iterator = cycleGroups.GetIterator();
			while (iterator.IsEnabled()) {
				CycleGroup group = (CycleGroup)iterator.GetValue();
				zaldaNia.Algorithms.INodeCursor nodeCursor = group.cycleNodes.Nodes();
				while (nodeCursor.Ok) {
					zaldaNia.Algorithms.Node node = nodeCursor.Node;
					if (node != group.anchorNode) {
						graphHider.Hide(node);
					}

					nodeCursor.Next();
				}
			}
		}
	}

	public virtual void RestoreAllNodes() {
		if (cycleGroups != null && !cycleGroups.IsEmpty()) {
			graphHider.UnhideAll();
		}
	}

	internal virtual void EnsureCycles(LayoutGraph graph) {
		if (cycleGroups == null) {
			ComputeCycles(graph);
		}
	}

	/// <summary>
	/// For a single cycle the whole graph is the ring, and its first edge fixes the outer face.
	/// Otherwise the outer face is remembered by one of its edges before the faces are retraced,
	/// and then restored through that edge.
	/// </summary>
	internal virtual void ApplyRouting(OrthogonalShapeGraph shapeGraph, PlanarizedEmbedding embedding) {
		if (singleCycle) {
			CycleGroup group = (CycleGroup)cycleGroups[0];
			RestoreAllNodes();
			RouteCycle(group, embedding, shapeGraph);
			zaldaNia.Algorithms.INodeCursor nodeCursor = group.cycleNodes.Nodes();
			while (nodeCursor.Ok) {
				shapeGraph.AssignAngles(nodeCursor.Node);
				nodeCursor.Next();
			}

			embedding.TraceFaces();
			embedding.OuterFace(embedding.GetFace(group.cycleEdges.FirstEdge()));
			return;
		}

		if (cycleGroups != null && !cycleGroups.IsEmpty()) {
			zaldaNia.Algorithms.Edge outerEdge = ((embedding.OuterFace() == null) ? null : embedding.OuterFace().GetEdgeCursor().Edge);
			IToggleable iterator = cycleGroups.GetIterator();
			while (iterator.IsEnabled()) {
				CycleGroup group = (CycleGroup)iterator.GetValue();
				zaldaNia.Algorithms.INodeCursor nodeCursor2 = group.cycleNodes.Nodes();
				while (nodeCursor2.Ok) {
					zaldaNia.Algorithms.Node node = nodeCursor2.Node;
					if (node != group.anchorNode) {
						graphHider.UnhideNode(node, true);
					}

					nodeCursor2.Next();
				}

				RouteCycle(group, embedding, shapeGraph);
				zaldaNia.Algorithms.INodeCursor nodeCursor3 = group.cycleNodes.Nodes();
				while (nodeCursor3.Ok) {
					shapeGraph.AssignAngles(nodeCursor3.Node);
					nodeCursor3.Next();
				}
			}

			embedding.TraceFaces();
			if (outerEdge != null) {
				embedding.OuterFace(embedding.GetFace(outerEdge));
			} else {
				embedding.OuterFace(embedding.GetFace(((CycleGroup)cycleGroups[0]).cycleEdges.FirstEdge()));
			}
		}
	}

	/// <summary>
	/// For anchored cycles the start direction is the last direction symbol of the anchor's first
	/// in-edge shape.
	/// </summary>
	private void RouteCycle(CycleGroup group, PlanarizedEmbedding embedding, OrthogonalShapeGraph shapeGraph) {
		zaldaNia.Algorithms.Edge anchorEdge = null;
		OrthogonalDirection startDirection;
		if (singleCycle) {
			startDirection = OrthogonalDirection.Right;
		} else {
			anchorEdge = group.anchorNode.FirstInEdge;
			string edgeDirection = shapeGraph.GetEdgeShape(anchorEdge);
			startDirection = OrthogonalDirection.FromSymbol(edgeDirection[edgeDirection.Length - 1]);
		}

		// Side directions are the start turned clockwise, then each following side turned
		// counterclockwise; starting from Right this gives Down, Right, Up, Left.
		OrthogonalDirection[] sideDirections = new OrthogonalDirection[4];
		for (int i = 0; i < 4; i++) {
			if (i == 0) {
				sideDirections[i] = startDirection.RotateClockwise();
			} else {
				sideDirections[i] = sideDirections[i - 1].RotateCounterclockwise();
			}
		}

		zaldaNia.Algorithms.EdgeList[] sides = new zaldaNia.Algorithms.EdgeList[4];
		zaldaNia.Algorithms.EdgeList edgeList = group.cycleEdges;
		// Extra edges go to the first sides: 10 edges give a side length of 2 and a remainder of
		// 2, so the sides get 3, 3, 2 and 2 edges.
		int sideLength = edgeList.Count / 4;
		int remainder = edgeList.Count - sideLength * 4;
		zaldaNia.Algorithms.Edge lastCycleEdge = edgeList.LastEdge();
		zaldaNia.Algorithms.IEdgeCursor edgeCursor = edgeList.Edges();
		for (int side = 0; side < 4; side++) {
			var sideEdges = new zaldaNia.Algorithms.EdgeList();
			int count = ((remainder <= side) ? sideLength : (sideLength + 1));
			for (int j = 0; j < count; j++) {
				sideEdges.Add(edgeCursor.Edge);
				edgeCursor.Next();
			}

			sides[side] = sideEdges;
		}

		bool bendAtCorners = cycleStyle == (sbyte) CycleLayoutStyle.CircularWithBendsAtCorners;
		zaldaNia.Algorithms.Node sourceNode;
		// The walk must start at the endpoint of the first edge that the second edge does not
		// touch, so a single cycle needs at least two edges.
		if (singleCycle) {
			zaldaNia.Algorithms.Edge firstEdge = edgeList.FirstEdge();
			sourceNode = ((firstEdge.Source != ((zaldaNia.Algorithms.Edge)edgeList[1]).Source && firstEdge.Source != ((zaldaNia.Algorithms.Edge)edgeList[1]).Target) ? firstEdge.Source : firstEdge.Target);
		} else {
			sourceNode = group.anchorNode;
		}

		for (int side = 0; side < 4; side++) {
			zaldaNia.Algorithms.Edge lastSideEdge = sides[side].LastEdge();
			zaldaNia.Algorithms.IEdgeCursor sideCursor = sides[side].Edges();
			while (sideCursor.Ok) {
				zaldaNia.Algorithms.Edge edge = sideCursor.Edge;
				zaldaNia.Algorithms.Node node = edge.Opposite(sourceNode);
				embedding.MarkAsOriginal(edge);
				if (anchorEdge != null) {
					embedding.AssignEdgeToFace(edge, node, shapeGraph.GetFaceOf(anchorEdge));
				} else {
					embedding.CreateMirrorEdge(edge);
				}

				// Uses whichever of the edge and its linked counterpart points toward the next
				// node, so the shape follows the walking direction.
				zaldaNia.Algorithms.Edge directedEdge = ((edge.Target == node) ? edge : embedding.GetLinkedEdge(edge));
				// With bends at corners, the last edge of a side takes a two-symbol shape that
				// turns from this side's direction to the next side's.
				if (bendAtCorners && edge == lastSideEdge) {
					shapeGraph.SetEdgeShape(directedEdge, sideDirections[side].ToString() + sideDirections[(side + 1) % 4]);
				} else {
					shapeGraph.SetEdgeShapeSymbol(directedEdge, sideDirections[side]);
				}

				shapeGraph.ReverseEdgeShape(directedEdge);
				// When the last edge of the cycle comes back, the edges at the anchor are ordered
				// again so that the cycle fits next to the anchor's in-edge.
				if (anchorEdge != null && edge == lastCycleEdge) {
					TreeLayoutBase.OrderOutEdges(anchorEdge.Target, embedding.GetLinkedEdge(directedEdge), embedding.GetLinkedEdge(anchorEdge), true);
				}

				sourceNode = node;
				sideCursor.Next();
			}
		}
	}

	/// <summary>
	/// Returns the anchor of each group; for a single-cycle group that anchor is null.
	/// </summary>
	internal virtual System.Collections.Generic.ICollection<object> GetCycleNodes() {
		if (cycleGroups != null && !cycleGroups.IsEmpty()) {
			var anchors = new ObjectArrayList();
			IToggleable iterator = cycleGroups.GetIterator();
			while (iterator.IsEnabled()) {
				anchors.Add(((CycleGroup)iterator.GetValue()).anchorNode);
			}

			return anchors;
		}

		return ListUtilities.EmptyList;
	}

	public virtual void Reset() {
		cycleGroups = null;
		graphHider = null;
		singleCycle = false;
	}

	/// <summary>
	/// Reversing twice restores an edge, so the same list both applies and undoes the temporary
	/// reversal of negatively directed edges.
	/// </summary>
	private static void ReverseEdges(LayoutGraph graph, zaldaNia.Algorithms.EdgeList edges) {
		zaldaNia.Algorithms.IEdgeCursor cursor = edges.Edges();
		while (cursor.Ok) {
			graph.ReverseEdge(cursor.Edge);
			cursor.Next();
		}
	}

	/// <summary>
	/// One found cycle: its nodes and edges in walking order, beginning at the anchor, or at the
	/// first node when the anchor is null.
	/// </summary>
	private class CycleGroup {

		internal readonly zaldaNia.Algorithms.Node anchorNode;

		internal readonly zaldaNia.Algorithms.NodeList cycleNodes;

		internal readonly zaldaNia.Algorithms.EdgeList cycleEdges;

		public CycleGroup(zaldaNia.Algorithms.Node anchorNode, zaldaNia.Algorithms.NodeList cycleNodes, zaldaNia.Algorithms.EdgeList cycleEdges) {
			this.anchorNode = anchorNode;
			this.cycleNodes = cycleNodes;
			this.cycleEdges = cycleEdges;
		}
	}
}
