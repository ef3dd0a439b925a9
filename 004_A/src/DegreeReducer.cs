/*
 * Replaces every node with five or more outgoing edges by a ring of new nodes, one per outgoing
 * edge, so that the copy built in reducedGraph has no node of out-degree above four, and later
 * maps the layout of that copy back. The setters AddItem, SetMode, SetCapacity and AddRange must
 * run first. Clear then builds reducedGraph and reducedEmbedding, which GetFirst hands out to be
 * laid out, and Trim reads the resulting coordinates back into the original graph. nodeMapping
 * first holds node copies and later, for a high-degree node, the face enclosed by its ring.
 * sourceNodes and targetNodes hold the reduced end nodes of every original edge and are shared by
 * Clear and Trim.
 */
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

/// <summary>
/// Builds an auxiliary embedding in which every node with more than four outgoing edges
/// is replaced by a face, and transfers the layout of that embedding back to the original graph.
/// </summary>
internal class DegreeReducer : IItemCollection {
	/// <summary>
	/// Mode values read by Trim: 0 sizes each node to the box around its reduced points, and 1
	/// gives it a fixed square and centers it.
	/// </summary>
	public const short BoundingBoxMode = 0;
	public const short CenterMode = 1;
	private LayoutGraph graph;
	private PlanarEmbedding embedding;
	private LayoutGraph reducedGraph;
	private PlanarizedEmbedding reducedEmbedding;
	private short mode;
	/// <summary>
	/// Spacing value used by Trim; in both modes half of it is added to node sizes.
	/// </summary>
	private int capacity;
	private INodeMap nodeMapping;
	private IEdgeMap edgeMapping;
	private IEdgeMap sourceNodes;
	private IEdgeMap targetNodes;
	private OrthogonalParallelEdgeRouter router;

	[SpecialName]
	public virtual void AddItem(PlanarizedEmbedding planarEmbedding) {
		graph = (LayoutGraph)planarEmbedding.Graph();
		embedding = planarEmbedding;
	}

	[SpecialName]
	public virtual void SetMode(short value) {
		mode = value;
	}

	[SpecialName]
	public virtual void SetCapacity(int value) {
		capacity = value;
	}

	[SpecialName]
	public virtual PlanarizedEmbedding GetFirst() {
		return reducedEmbedding;
	}

	[SpecialName]
	public virtual void AddRange(OrthogonalParallelEdgeRouter edgeRouter) {
		router = edgeRouter;
	}

	/// <summary>
	/// Constructs the reduced representation of the graph.
	/// </summary>
	public virtual void Clear() {
		IEdgeCursor edges;
		INodeCursor nodes;
		// Taken before anything is built so that the outer face of the reduced embedding can later
		// be chosen through this edge's copy.
		Edge outerEdge = embedding.OuterFace().GetEdgeCursor().Edge;
		reducedGraph = new DefaultLayoutGraph();
		reducedEmbedding = new PlanarizedEmbedding(reducedGraph);
		// Index maps sized to the original counts; the values in nodeMapping change from Node to
		// Edge to Face as the method proceeds.
		nodeMapping = Maps.CreateIndexNodeMap(new object[graph.N]);
		edgeMapping = Maps.CreateIndexEdgeMap(new object[graph.E]);
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok) {
			Node node = nodeCursor.Node;
			// Nodes with out-degree up to four are copied one to one; the others get their nodes
			// in AssignEndNodes, one per outgoing edge.
			if (node.OutDegree < 5) {
				Node copy = reducedGraph.CreateNode();
				nodeMapping.Set(node, copy);
			}
			nodeCursor.Next();
		}
		sourceNodes = Maps.CreateIndexEdgeMap(new object[graph.E]);
		targetNodes = Maps.CreateIndexEdgeMap(new object[graph.E]);
		// Must run after the copies exist, because GetSourceNode reads them from nodeMapping.
		AssignEndNodes(sourceNodes, targetNodes);
		nodes = graph.GetNodeCursor();
		while (nodes.Ok) {
			Node node = nodes.Node;
			// Walks the out-edges cyclically, starting at the second and ending with the first,
			// and links the reduced source node of each edge to that of the edge before. With
			// out-degree three, all edges share one copy, so ConnectNodes returns null and adds
			// nothing. With out-degree six, the six per-edge nodes are joined into a closed ring,
			// and the last pair closes back to the first edge's node.
			if (node.OutDegree != 0) {
				edges = node.GetOutEdgeCursor(null);
				Edge firstEdge = edges.Edge;
				Node previousNode = (Node)sourceNodes.Get(firstEdge);
				edges.CyclicNext();
				while (edges.Ok) {
					Edge edge = edges.Edge;
					Node sourceNode = (Node)sourceNodes.Get(edge);
					Node targetNode = (Node)targetNodes.Get(edge);
					Edge connector = ConnectNodes(previousNode, sourceNode);
					// Keeps the most recent connector so that the ring's face can be looked up
					// from it once faces are traced.
					if (node.OutDegree > 4) {
						nodeMapping.Set(node, connector);
					}
					previousNode = (Node)sourceNodes.Get(edge);
					// Each copy runs between the reduced end nodes chosen in AssignEndNodes, so an
					// edge at a high-degree node attaches to that node's ring node for this edge.
					Edge copy = reducedGraph.CreateEdge(sourceNode, targetNode);
					edgeMapping.Set(edge, copy);
					if (edge == firstEdge) {
						break;
					}
					edges.CyclicNext();
				}
			}
			nodes.Next();
		}
		// Transfers the flag state and the pairing of each edge with its linked edge to the
		// copies.
		edges = graph.GetEdgeCursor();
		while (edges.Ok) {
			Edge edge = edges.Edge;
			if (embedding.IsEdgeFlagged(edge)) {
				reducedEmbedding.MarkEdge((Edge)edgeMapping.Get(edge));
			} else {
				reducedEmbedding.MarkAsOriginal((Edge)edgeMapping.Get(edge));
			}
			Edge linkedEdge = embedding.GetLinkedEdge(edge);
			reducedEmbedding.LinkEdges((Edge)edgeMapping.Get(edge), (Edge)edgeMapping.Get(linkedEdge));
			edges.Next();
		}
		// The traversal state is registered under NodeFacesDpKey, and its bend flag later marks
		// the faces that stand for high-degree nodes.
		IBendDataProvider faceData = reducedEmbedding.CreateTraversalState();
		reducedGraph.AddDataProvider(NodeFaceKeys.NodeFacesDpKey, faceData);
		// Faces can only be traced once all edges and links exist.
		reducedEmbedding.TraceFaces();
		Edge outerCopy = (Edge)edgeMapping.Get(outerEdge);
		reducedEmbedding.OuterFace(reducedEmbedding.GetFace(outerCopy));
		// Clears every face flag before the ring faces are flagged below.
		IBendCursor faceCursor = reducedEmbedding.GetFaceCursor();
		while (faceCursor.Ok) {
			faceData.SetBendFlag(faceCursor.GetBend(), false);
			faceCursor.Next();
		}
		nodes = graph.GetNodeCursor();
		while (nodes.Ok) {
			Node node = nodes.Node;
			// Replaces the stored connector by its face, which Trim reads.
			if (node.OutDegree > 4) {
				Edge connector = (Edge)nodeMapping.Get(node);
				Face face = reducedEmbedding.GetFace(connector);
				nodeMapping.Set(node, face);
				faceData.SetBendFlag(face, true);
			}
			nodes.Next();
		}
		// For every ring face, each edge on it is marked as original and its linked twin is
		// marked, so the two directions of a ring connector get different marks.
		ICursor cursor = reducedEmbedding.GetFaceCursor();
		while (cursor.Ok) {
			Face face = (Face)cursor.Current;
			if (faceData.GetBool(face)) {
				IEdgeCursor faceEdges = face.GetEdgeCursor();
				while (faceEdges.Ok) {
					Edge edge = faceEdges.Edge;
					reducedEmbedding.MarkEdge(reducedEmbedding.GetLinkedEdge(edge));
					reducedEmbedding.MarkAsOriginal(edge);
					faceEdges.Next();
				}
			}
			cursor.Next();
		}
	}

	/// <summary>
	/// Adds a linked pair of edges between two reduced nodes and returns the one running from to
	/// back to from. It returns null when both ends are the same node, which always happens for the
	/// shared copy of a low-degree node. When to already has outgoing edges, the reverse edge is
	/// inserted Before the edge after the first in its out-edge list, which fixes its place in the
	/// cyclic order around to.
	/// </summary>
	private Edge ConnectNodes(Node from, Node to) {
		if (from.Equals(to)) {
			return null;
		}
		Edge edge = reducedGraph.CreateEdge(from, to);
		IEdgeCursor edgeCursor = to.GetOutEdgeCursor(null);
		Edge reverseEdge;
		if (!edgeCursor.Ok) {
			reverseEdge = reducedGraph.CreateEdge(to, from);
		} else {
			edgeCursor.Next();
			Edge referenceEdge = edgeCursor.Edge;
			reverseEdge = reducedGraph.CreateEdge(to, referenceEdge, from, null, GraphElementInsertion.Before, GraphElementInsertion.After);
		}
		reducedEmbedding.LinkEdges(edge, reverseEdge);
		return reverseEdge;
	}

	/// <summary>
	/// Fills sourceMap with the reduced node each edge starts at, then derives targetMap from the
	/// linked edge: the target end of an edge is where its linked twin starts.
	/// </summary>
	private void AssignEndNodes(IEdgeMap sourceMap, IEdgeMap targetMap) {
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok) {
			IEdgeCursor edgeCursor = nodeCursor.Node.GetOutEdgeCursor(null);
			while (edgeCursor.Ok) {
				Edge edge = edgeCursor.Edge;
				Node value = GetSourceNode(edge);
				sourceMap.Set(edge, value);
				edgeCursor.Next();
			}
			nodeCursor.Next();
		}
		IEdgeCursor allEdges = graph.GetEdgeCursor();
		while (allEdges.Ok) {
			Edge edge = allEdges.Edge;
			Edge linkedEdge = embedding.GetLinkedEdge(edge);
			targetMap.Set(edge, sourceMap.Get(linkedEdge));
			targetMap.Set(linkedEdge, sourceMap.Get(edge));
			allEdges.Next();
		}
	}

	/// <summary>
	/// A low-degree source reuses its copy from nodeMapping; a high-degree source gets a fresh node
	/// on every call, so each of its out-edges starts at its own ring node.
	/// </summary>
	private Node GetSourceNode(Edge edge) {
		Node node;
		if (edge.Source.OutDegree < 5) {
			node = (Node)nodeMapping.Get(edge.Source);
			return node;
		}
		node = reducedGraph.CreateNode();
		return node;
	}

	/// <summary>
	/// Transfers the layout of the reduced graph back to the nodes and edges of the original graph.
	/// </summary>
	public virtual void Trim() {
		// Collects, for each original node, the centers of its reduced points: every ring node
		// around the face for a high-degree node, or the single copy otherwise.
		INodeMap centerMap = graph.CreateNodeMap();
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok) {
			Node node = nodeCursor.Node;
			YList centers = new YList();
			if (node.OutDegree > 4) {
				IEdgeCursor edgeCursor = ((Face)nodeMapping.Get(node)).GetEdgeCursor();
				while (edgeCursor.Ok) {
					Edge edge = edgeCursor.Edge;
					centers.Add(reducedGraph.GetCenter(edge.Source));
					edgeCursor.Next();
				}
			} else {
				Node copy = (Node)nodeMapping.Get(node);
				centers.Add(reducedGraph.GetCenter(copy));
			}
			centerMap.Set(node, centers);
			nodeCursor.Next();
		}
		INodeCursor boundsCursor = graph.GetNodeCursor();
		while (boundsCursor.Ok) {
			Node node = boundsCursor.Node;
			// Coordinates are truncated to int as they enter the box; with a single point, the box
			// collapses to that point.
			int minX = int.MaxValue;
			int maxX = int.MinValue;
			int minY = int.MaxValue;
			int maxY = int.MinValue;
			ICursor cursor = ((YList)centerMap.Get(node)).Cursor();
			while (cursor.Ok) {
				YPoint point = (YPoint)cursor.Current;
				if (point.X < minX) {
					minX = LangSupport.TruncateToInt(point.X);
				}
				if (point.Y < minY) {
					minY = LangSupport.TruncateToInt(point.Y);
				}
				if (point.X > maxX) {
					maxX = LangSupport.TruncateToInt(point.X);
				}
				if (point.Y > maxY) {
					maxY = LangSupport.TruncateToInt(point.Y);
				}
				cursor.Next();
			}
			// Mode 1 gives every node a square of side capacity/2. A low-degree node is centered
			// on its single point, and a high-degree node on the median of the ring points lying
			// on the box sides.
			if (mode == 1) {
				graph.SetSize(node, capacity * 0.5, capacity * 0.5);
				YList top = new YList();
				YList bottom = new YList();
				YList left = new YList();
				YList right = new YList();
				if (node.OutDegree > 4) {
					IEdgeCursor faceEdges = ((Face)nodeMapping.Get(node)).GetEdgeCursor();
					while (faceEdges.Ok) {
						Edge edge = faceEdges.Edge;
						YPoint center = reducedGraph.GetCenter(edge.Source);
						// Only points strictly between the box corners in x count for top and
						// bottom, and likewise in y for left and right, so corner points enter
						// neither median.
						if ((double)minX < center.X && center.X < (double)maxX) {
							if (center.Y == (double)minY) {
								top.Add(LangSupport.TruncateToInt(center.X));
							}
							if (center.Y == (double)maxY) {
								bottom.Add(LangSupport.TruncateToInt(center.X));
							}
						}
						if ((double)minY < center.Y && center.Y < (double)maxY) {
							if (center.X == (double)minX) {
								left.Add(LangSupport.TruncateToInt(center.Y));
							}
							if (center.X == (double)maxX) {
								right.Add(LangSupport.TruncateToInt(center.Y));
							}
						}
						faceEdges.Next();
					}
					// For example, ring points with x = 10 and 30 on the top side and x = 20 on
					// the bottom give the sorted list 10, 20, 30 and a center x of 20.
					int centerX = MedianCoordinate(top, bottom, minX, maxX);
					int centerY = MedianCoordinate(left, right, minY, maxY);
					graph.SetCenter(node, centerX, centerY);
				} else {
					graph.SetCenter(node, minX, minY);
				}
			}
			// Mode 0 pads the box by capacity/4 on each side: for x from 10 to 50 with capacity
			// 20, the node gets width 40 + 10 = 50 at x 5 and spans 5 to 55. For any mode other
			// than 0 or 1, neither branch runs and nodes keep their geometry.
			if (mode == 0) {
				graph.SetSize(node, maxX - minX + (double)capacity * 0.5, maxY - minY + (double)capacity * 0.5);
				graph.SetLocation(node, minX - capacity * 0.25, minY - capacity * 0.25);
			}
			boundsCursor.Next();
		}
		// Runs on the reduced embedding after node geometry is set and before its edge points are
		// copied below.
		reducedEmbedding.RestoreLayout();
		if (mode == 1) {
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok) {
				Edge edge = edgeCursor.Edge;
				// In mode 1, a path at a high-degree end is extended to the center of that end's
				// ring node, and both relative ports are set to (0, 0).
				IList<object> path = reducedGraph.GetPoints((Edge)edgeMapping.Get(edge)).ToList();
				if (edge.Source.OutDegree > 4) {
					path.Insert(0, reducedGraph.GetCenter((Node)sourceNodes.Get(edge)));
				}
				if (edge.Target.OutDegree > 4) {
					path.Add(reducedGraph.GetCenter((Node)targetNodes.Get(edge)));
				}
				graph.SetPoints(edge, new YPointPath(path));
				graph.SetSourcePointRel(edge, new YPoint(0.0, 0.0));
				graph.SetTargetPointRel(edge, new YPoint(0.0, 0.0));
				edgeCursor.Next();
			}
		}
		if (mode == 0) {
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok) {
				// In mode 0, the ports sit on the centers of the reduced end nodes, which lie
				// inside the padded box, and the bends are copied unchanged.
				Edge edge = edgeCursor.Edge;
				graph.SetSourcePointAbs(edge, reducedGraph.GetCenter((Node)sourceNodes.Get(edge)));
				graph.SetTargetPointAbs(edge, reducedGraph.GetCenter((Node)targetNodes.Get(edge)));
				graph.SetPoints(edge, reducedGraph.GetPoints((Edge)edgeMapping.Get(edge)));
				edgeCursor.Next();
			}
		}
		graph.DisposeNodeMap(centerMap);
	}

	/// <summary>
	/// Falls back to the midpoint of min and max when neither list has values (min 0 and max 9 give
	/// 4 by integer division). Otherwise it takes the median of whichever lists are non-empty,
	/// merged into one.
	/// </summary>
	private int MedianCoordinate(YList first, YList second, int min, int max) {
		YList combined = new YList();
		if (first.Count == 0 && second.Count == 0) {
			return (max + min) / 2;
		}
		if (first.Count > 0 && second.Count == 0) {
			return Median(first);
		}
		if (first.Count == 0 && second.Count > 0) {
			return Median(second);
		}
		ICursor cursor = first.Cursor();
		while (cursor.Ok) {
			int? value = (int?)cursor.Current;
			combined.Add(value);
			cursor.Next();
		}
		ICursor cursor2 = second.Cursor();
		while (cursor2.Ok) {
			int? value = (int?)cursor2.Current;
			combined.Add(value);
			cursor2.Next();
		}
		return Median(combined);
	}

	/// <summary>
	/// Sorts the list in place and returns the element at index Count/2, which is the upper middle
	/// value for an even count: 10, 30 gives 30. Callers pass only non-empty lists.
	/// </summary>
	private int Median(YList values) {
		values.Sort(new DegreeReducer.NullableIntComparer());
		ICursor cursor = values.Cursor();
		for (int i = 0; i < values.Count / 2; i++) {
			cursor.Next();
		}
		return ((int?)cursor.Current).Value;
	}

	/// <summary>
	/// Compares boxed integer values.
	/// </summary>
	private sealed class NullableIntComparer : IComparer<object> {
		/// <summary>
		/// Both lists hold only boxed ints, so unboxing to int? always yields a value.
		/// </summary>
		public int Compare(object edge1, object edge2) {
			int? first = (int?)edge1;
			int? second = (int?)edge2;
			return Comparers.CompareInts(first.Value, second.Value);
		}
	}
}
