/*
 * Expands every node that has more out-edges than a fixed threshold into a ring of auxiliary
 * nodes, one per out-edge, so that the node becomes a face of an auxiliary planarized embedding.
 * Once that auxiliary graph has coordinates, the result is carried back to the original graph.
 * AddItem supplies the source embedding and SetMode the mode. Clear then builds the auxiliary
 * graph and embedding, which GetFirst returns. Trim later centres the original nodes on their
 * images and, depending on the mode, rewrites edge ports or whole edge paths. The node and edge
 * maps filled by Clear are shared with Trim, and the face sizes reach the layout through
 * NodeSizeDpKey.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;

internal class FixedSizeDegreeReducer
	: IItemCollection
{
	public virtual void AddItem(PlanarizedEmbedding source)
	{
		// The cast assumes the embedding's graph is a LayoutGraph. Clear and Trim both read this
		// graph and the embedding.
		this.graph = (LayoutGraph)source.Graph();
		this.embedding = source;
	}

	public virtual void AddRange(OrthogonalParallelEdgeRouter router)
	{
		this.router = router;
	}

	public virtual void SetMode(short mode)
	{
		// Trim acts only on ModeNodeBoxes (2) and ModeEdgePaths (3). Any other value leaves node
		// centres and edges unchanged, apart from RestoreLayout.
		this.mode = mode;
	}

	public virtual void SetCapacity(int maxDeg)
	{
		this.maxDegree = maxDeg;
	}

	public virtual PlanarizedEmbedding GetFirst()
	{
		// Null until Clear has run.
		return this.auxEmbedding;
	}

	public virtual void Clear()
	{
		// Read before building, so that its image can select the auxiliary outer face after
		// tracing.
		Edge item = this.embedding.OuterFace().GetEdgeCursor().Edge;
		this.auxGraph = new DefaultLayoutGraph();
		this.auxEmbedding = new PlanarizedEmbedding(this.auxGraph);
		// Indexed by the original graph's node and edge counts, so the maps hold entries for
		// original elements only.
		this.nodeMapping = Maps.CreateIndexNodeMap(new object[this.graph.N]);
		this.edgeMapping = Maps.CreateIndexEdgeMap(new object[this.graph.E]);
		INodeCursor nodeCursor = this.graph.GetNodeCursor();
		// Each node with at most degreeThreshold out-edges gets a single auxiliary node, shared by
		// all its out-edges. Higher-degree nodes get one auxiliary node per out-edge later, in
		// AssignEndNodes.
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			if (node.OutDegree <= this.degreeThreshold)
			{
				Node key = this.auxGraph.CreateNode();
				this.nodeMapping.Set(node, key);
			}
			nodeCursor.Next();
		}
		this.sourceNodes = Maps.CreateIndexEdgeMap(new object[this.graph.E]);
		this.targetNodes = Maps.CreateIndexEdgeMap(new object[this.graph.E]);
		// Depends on nodeMapping already holding the low-degree nodes, since GetSourceNode reads
		// it.
		this.AssignEndNodes(this.sourceNodes, this.targetNodes);
		INodeCursor nodeCursor2 = this.graph.GetNodeCursor();
		while (nodeCursor2.Ok)
		{
			Node node2 = nodeCursor2.Node;
			// The walk starts at the second out-edge and wraps around to finish on the first, so
			// each out-edge is handled exactly once. node3 is always the auxiliary source of the
			// previous edge, which joins consecutive auxiliary nodes into a closed ring; for
			// out-edges a,b,c,d,e the pairs are a-b, b-c, c-d, d-e, e-a.
			if (node2.OutDegree != 0)
			{
				IEdgeCursor iedgeCursor = node2.GetOutEdgeCursor(null);
				Edge edge = iedgeCursor.Edge;
				Node node3 = (Node)this.sourceNodes.Get(edge);
				iedgeCursor.CyclicNext();
				while (iedgeCursor.Ok)
				{
					Edge edge2 = iedgeCursor.Edge;
					Node key2 = (Node)this.sourceNodes.Get(edge2);
					Node node4 = (Node)this.targetNodes.Get(edge2);
					// For a low-degree node both ends are the same shared node, so CreateEdgePair
					// adds nothing and returns null.
					Edge edge3 = this.CreateEdgePair(node3, key2);
					if (node2.OutDegree > this.degreeThreshold)
					{
						// Overwritten on every step, so the edge kept is the one made while
						// handling the first edge. It only needs to lie on the ring so that the
						// face can be found after tracing.
						this.nodeMapping.Set(node2, edge3);
					}
					node3 = (Node)this.sourceNodes.Get(edge2);
					// The auxiliary image of the original edge runs from its auxiliary source to
					// the auxiliary source of its linked twin.
					Edge value = this.auxGraph.CreateEdge(key2, node4);
					this.edgeMapping.Set(edge2, value);
					if (edge2 == edge)
					{
						break;
					}
					iedgeCursor.CyclicNext();
				}
			}
			nodeCursor2.Next();
		}
		// Copies each edge's flag state and twin link onto its image, so the auxiliary embedding
		// mirrors the original.
		IEdgeCursor edgeCursor = this.graph.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			Edge item2 = edgeCursor.Edge;
			if (this.embedding.IsEdgeFlagged(item2))
			{
				this.auxEmbedding.MarkEdge((Edge)this.edgeMapping.Get(item2));
			}
			else
			{
				this.auxEmbedding.MarkAsOriginal((Edge)this.edgeMapping.Get(item2));
			}
			Edge linked = this.embedding.GetLinkedEdge(item2);
			this.auxEmbedding.LinkEdges((Edge)this.edgeMapping.Get(item2), (Edge)this.edgeMapping.Get(linked));
			edgeCursor.Next();
		}
		// One traversal state flags the faces that stand for high-degree nodes; the other stores
		// their sizes.
		IBendDataProvider faceFlags = this.auxEmbedding.CreateTraversalState();
		this.auxGraph.AddDataProvider(NodeFaceKeys.NodeFacesDpKey, faceFlags);
		IBendDataProvider faceSizes = this.auxEmbedding.CreateTraversalState();
		this.auxGraph.AddDataProvider(FixedSizeDegreeReducer.NodeSizeDpKey, faceSizes);
		this.nodeSizes = this.auxEmbedding.Graph().CreateNodeMap();
		// Re-registers NodeSizeDpKey with a provider that answers for faces from faceSizes and for
		// nodes from nodeSizes, replacing the plain face data registered just above.
		this.auxGraph.AddDataProvider(FixedSizeDegreeReducer.NodeSizeDpKey, new FixedSizeDegreeReducer.NodeDataProvider(faceSizes, this.nodeSizes));
		// Faces exist only after tracing, so every GetFace call below must come after it.
		this.auxEmbedding.TraceFaces();
		Edge item3 = (Edge)this.edgeMapping.Get(item);
		this.auxEmbedding.OuterFace(this.auxEmbedding.GetFace(item3));
		IBendCursor faceCursor = this.auxEmbedding.GetFaceCursor();
		// All face flags are cleared first, so that only the node faces set below read as true.
		while (faceCursor.Ok)
		{
			faceFlags.SetBendFlag(faceCursor.GetBend(), false);
			faceCursor.Next();
		}
		INodeCursor nodeCursor3 = this.graph.GetNodeCursor();
		while (nodeCursor3.Ok)
		{
			Node node5 = nodeCursor3.Node;
			if (node5.OutDegree > this.degreeThreshold)
			{
				// The ring edge stored earlier is swapped for its face, so from here nodeMapping
				// holds a Face for every high-degree node.
				Edge faceEdge = (Edge)this.nodeMapping.Get(node5);
				Face face = this.auxEmbedding.GetFace(faceEdge);
				this.nodeMapping.Set(node5, face);
				faceFlags.SetBendFlag(face, true);
				double width = this.graph.GetWidth(node5);
				double height = this.graph.GetHeight(node5);
				// Sizes are truncated, so a 30.7 by 20.2 node is stored as {30, 20}.
				int[] array = new int[]
				{
					LangSupport.TruncateToInt(width),
					LangSupport.TruncateToInt(height)
				};
				faceSizes.SetBendData(face, array);
			}
			else
			{
				YDimension size = this.graph.GetSize(node5);
				// Only nodes with a nonzero size are entered; the provider returns the map's
				// default for the rest.
				if (size.Width > 0.0 || size.Height > 0.0)
				{
					Node key3 = (Node)this.nodeMapping.Get(node5);
					this.nodeSizes.Set(key3, this.graph.GetSize(node5));
				}
			}
			nodeCursor3.Next();
		}
		// For each edge on a node face, its reverse twin is marked and the edge itself is marked
		// as original.
		ICursor cursor = this.auxEmbedding.GetFaceCursor();
		while (cursor.Ok)
		{
			Face face2 = (Face)cursor.Current;
			if (faceFlags.GetBool(face2))
			{
				IEdgeCursor iedgeCursor2 = face2.GetEdgeCursor();
				while (iedgeCursor2.Ok)
				{
					Edge edge4 = iedgeCursor2.Edge;
					this.auxEmbedding.MarkEdge(this.auxEmbedding.GetLinkedEdge(edge4));
					this.auxEmbedding.MarkAsOriginal(edge4);
					iedgeCursor2.Next();
				}
			}
			cursor.Next();
		}
	}

	private Edge CreateEdgePair(Node source, Node target)
	{
		if (source.Equals(target))
		{
			return null;
		}
		Edge edge = this.auxGraph.CreateEdge(source, target);
		IEdgeCursor iedgeCursor = target.GetOutEdgeCursor(null);
		Edge reverseEdge;
		if (iedgeCursor.Ok)
		{
			// The reverse edge is inserted before target's second out-edge. This places it at a
			// set spot in target's cyclic edge order, which face tracing relies on.
			iedgeCursor.Next();
			Edge edge2 = iedgeCursor.Edge;
			reverseEdge = this.auxGraph.CreateEdge(target, edge2, source, null, GraphElementInsertion.Before, GraphElementInsertion.After);
		}
		else
		{
			reverseEdge = this.auxGraph.CreateEdge(target, source);
		}
		this.auxEmbedding.LinkEdges(edge, reverseEdge);
		return reverseEdge;
	}

	/// <summary>
	/// Fills sourceMap for each out-edge first. The target of an edge is the source of its linked
	/// twin, so one pass over the edges sets both directions.
	/// </summary>
	private void AssignEndNodes(IEdgeMap sourceMap, IEdgeMap targetMap)
	{
		INodeCursor nodeCursor = this.graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			IEdgeCursor outEdgeCursor = nodeCursor.Node.GetOutEdgeCursor(null);
			while (outEdgeCursor.Ok)
			{
				Edge edge = outEdgeCursor.Edge;
				Node value = this.GetSourceNode(edge);
				sourceMap.Set(edge, value);
				outEdgeCursor.Next();
			}
			nodeCursor.Next();
		}
		IEdgeCursor edgeCursor = this.graph.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			Edge edge2 = edgeCursor.Edge;
			Edge key = this.embedding.GetLinkedEdge(edge2);
			targetMap.Set(edge2, sourceMap.Get(key));
			targetMap.Set(key, sourceMap.Get(edge2));
			edgeCursor.Next();
		}
	}

	/// <summary>
	/// For a high-degree source, each call creates a fresh auxiliary node, so this must run once
	/// per out-edge. Otherwise it returns the node's shared auxiliary node.
	/// </summary>
	private Node GetSourceNode(Edge edge)
	{
		Node node;
		if (edge.Source.OutDegree > this.degreeThreshold)
		{
			Node node2 = this.auxGraph.CreateNode();
			node = node2;
		}
		else
		{
			Node node3 = (Node)this.nodeMapping.Get(edge.Source);
			node = node3;
		}
		return node;
	}

	public virtual void Trim()
	{
		// Shrinks every auxiliary node to 10 by 10 around its unchanged centre.
		INodeCursor nodeCursor = this.auxGraph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			YPoint center = this.auxGraph.GetCenter(nodeCursor.Node);
			this.auxGraph.SetSize(nodeCursor.Node, 10.0, 10.0);
			this.auxGraph.SetCenter(nodeCursor.Node, center);
			nodeCursor.Next();
		}
		INodeMap nodeMap = this.graph.CreateNodeMap();
		INodeCursor nodeCursor2 = this.graph.GetNodeCursor();
		while (nodeCursor2.Ok)
		{
			Node node = nodeCursor2.Node;
			YList yList = new YList();
			// A high-degree node collects the centres of all ring nodes on its face; any other
			// node collects its single auxiliary node's centre.
			if (node.OutDegree > this.degreeThreshold)
			{
				IEdgeCursor edgeCursor = ((Face)this.nodeMapping.Get(node)).GetEdgeCursor();
				while (edgeCursor.Ok)
				{
					Edge edge2 = edgeCursor.Edge;
					yList.Add(this.auxGraph.GetCenter(edge2.Source));
					edgeCursor.Next();
				}
			}
			else
			{
				Node node2 = (Node)this.nodeMapping.Get(node);
				yList.Add(this.auxGraph.GetCenter(node2));
			}
			nodeMap.Set(node, yList);
			nodeCursor2.Next();
		}
		INodeCursor nodeCursor3 = this.graph.GetNodeCursor();
		while (nodeCursor3.Ok)
		{
			Node node3 = nodeCursor3.Node;
			// Bounding box of the collected centres, truncated to int. With a single point the box
			// collapses onto it.
			int num = 2147483647;
			int num2 = -2147483648;
			int num3 = 2147483647;
			int num4 = -2147483648;
			ICursor cursor = ((YList)nodeMap.Get(node3)).Cursor();
			while (cursor.Ok)
			{
				YPoint ypoint = (YPoint)cursor.Current;
				if (ypoint.X < (double)num)
				{
					num = LangSupport.TruncateToInt(ypoint.X);
				}
				if (ypoint.Y < (double)num3)
				{
					num3 = LangSupport.TruncateToInt(ypoint.Y);
				}
				if (ypoint.X > (double)num2)
				{
					num2 = LangSupport.TruncateToInt(ypoint.X);
				}
				if (ypoint.Y > (double)num4)
				{
					num4 = LangSupport.TruncateToInt(ypoint.Y);
				}
				cursor.Next();
			}
			// Node centres are placed only in the two known modes.
			if (this.mode == 3 || this.mode == 2)
			{
				this.graph.GetWidth(node3);
				this.graph.GetHeight(node3);
				YDimension size = this.graph.GetSize(node3);
				YList yList2 = new YList();
				YList yList3 = new YList();
				YList yList4 = new YList();
				YList yList5 = new YList();
				// Gathers the coordinates of ring nodes lying on the box border: X values on the
				// top and bottom, Y values on the left and right. A point matches only where its
				// coordinate equals the truncated bound.
				if (node3.OutDegree > this.degreeThreshold)
				{
					IEdgeCursor edgeCursor2 = ((Face)this.nodeMapping.Get(node3)).GetEdgeCursor();
					while (edgeCursor2.Ok)
					{
						Edge edge3 = edgeCursor2.Edge;
						YPoint center2 = this.auxGraph.GetCenter(edge3.Source);
						if (center2.X >= (double)num && center2.X <= (double)num2)
						{
							if (center2.Y == num3)
							{
								yList2.Add(LangSupport.TruncateToInt(center2.X));
							}
							if (center2.Y == num4)
							{
								yList3.Add(LangSupport.TruncateToInt(center2.X));
							}
						}
						if (center2.Y >= (double)num3 && center2.Y <= (double)num4)
						{
							if (center2.X == num)
							{
								yList4.Add(LangSupport.TruncateToInt(center2.Y));
							}
							if (center2.X == num2)
							{
								yList5.Add(LangSupport.TruncateToInt(center2.Y));
							}
						}
						edgeCursor2.Next();
					}
					// Each axis is placed separately, using the node's own width or height as the
					// extent.
					int value = this.ComputeCenter(yList2, yList3, num, num2, LangSupport.TruncateToInt(size.Width));
					int value2 = this.ComputeCenter(yList4, yList5, num3, num4, LangSupport.TruncateToInt(size.Height));
					this.graph.SetCenter(node3, (double)value, (double)value2);
				}
				else
				{
					// Integer division, so for a box from 3 to 8 the centre is 5.
					this.graph.SetCenter(node3, (double)((num + num2) / 2), (double)((num3 + num4) / 2));
				}
			}
			nodeCursor3.Next();
		}
		// Runs after the node centres are set and before the auxiliary edge geometry is read
		// below.
		this.auxEmbedding.RestoreLayout();
		if (this.mode == 2)
		{
			Rectangle2D rectangle2D = new Rectangle2D();
			IEdgeCursor edgeCursor3 = this.graph.GetEdgeCursor();
			while (edgeCursor3.Ok)
			{
				Edge edge4 = edgeCursor3.Edge;
				Node source = edge4.Source;
				YList pointList = this.auxGraph.GetPointList((Edge)this.edgeMapping.Get(edge4));
				// The node box is grown by 1 on each side. An auxiliary port inside it becomes the
				// source port. One outside is prepended as a bend, unless the current port already
				// shares its X or Y with it.
				if (source.OutDegree > this.degreeThreshold)
				{
					YPoint center3 = this.auxGraph.GetCenter((Node)this.sourceNodes.Get(edge4));
					rectangle2D.SetFrame(this.graph.GetX(source) - 1.0, this.graph.GetY(source) - 1.0, this.graph.GetWidth(source) + 2.0, this.graph.GetHeight(source) + 2.0);
					if (!rectangle2D.Contains(center3.X, center3.Y))
					{
						YPoint sourcePointAbs = this.graph.GetSourcePointAbs(edge4);
						if (sourcePointAbs.X != center3.X && sourcePointAbs.Y != center3.Y)
						{
							pointList.AddFirst(center3);
						}
					}
					else
					{
						this.graph.SetSourcePointAbs(edge4, center3);
					}
				}
				Node target = edge4.Target;
				// Same rule for the target end, with the auxiliary point appended as the last bend
				// instead.
				if (target.OutDegree > this.degreeThreshold)
				{
					YPoint center4 = this.auxGraph.GetCenter((Node)this.targetNodes.Get(edge4));
					rectangle2D.SetFrame(this.graph.GetX(target) - 1.0, this.graph.GetY(target) - 1.0, this.graph.GetWidth(target) + 2.0, this.graph.GetHeight(target) + 2.0);
					if (!rectangle2D.Contains(center4.X, center4.Y))
					{
						YPoint targetPointAbs = this.graph.GetTargetPointAbs(edge4);
						if (targetPointAbs.X != center4.X && targetPointAbs.Y != center4.Y)
						{
							pointList.AddLast(center4);
						}
					}
					else
					{
						this.graph.SetTargetPointAbs(edge4, center4);
					}
				}
				this.graph.SetPoints(edge4, pointList);
				edgeCursor3.Next();
			}
		}
		else if (this.mode == 3)
		{
			IEdgeCursor edgeCursor4 = this.graph.GetEdgeCursor();
			while (edgeCursor4.Ok)
			{
				Edge edge5 = edgeCursor4.Edge;
				YList pathList = this.auxGraph.GetPathList((Edge)this.edgeMapping.Get(edge5));
				// Flagged edges keep their current path.
				if (!this.embedding.IsEdgeFlagged(edge5))
				{
					this.SetEdgePath(edge5, pathList);
				}
				edgeCursor4.Next();
			}
			// The comparer orders edges by their source ports, so it must read ports after the
			// paths above have been set.
			FixedSizeDegreeReducer.EdgeSourceComparer comparer = new FixedSizeDegreeReducer.EdgeSourceComparer(this);
			comparer.graph = this.graph;
			INodeCursor nodeCursor4 = this.graph.GetNodeCursor();
			while (nodeCursor4.Ok)
			{
				Node node4 = nodeCursor4.Node;
				double x = this.graph.GetX(node4);
				double y = this.graph.GetY(node4);
				double num5 = x + this.graph.GetWidth(node4);
				double num6 = y + this.graph.GetHeight(node4);
				if (node4.OutDegree > this.degreeThreshold)
				{
					// array[side][pos]. Side is set by the direction of the first segment: 0 up, 1
					// left, 2 down, 3 right. pos is 0 before the box, 1 within its span, and 2
					// beyond it, along that side's axis.
					EdgeList[][] array = new EdgeList[][]
					{
						new EdgeList[3],
						new EdgeList[3],
						new EdgeList[3],
						new EdgeList[3]
					};
					for (int i = 0; i < array.Length; i++)
					{
						for (int j = 0; j < array[i].Length; j++)
						{
							array[i][j] = new EdgeList();
						}
					}
					IEdgeCursor outEdgeCursor = node4.GetOutEdgeCursor(null);
					while (outEdgeCursor.Ok)
					{
						Edge edge6 = outEdgeCursor.Edge;
						YList pathList2 = this.graph.GetPathList(edge6);
						YPoint ypoint2 = (YPoint)pathList2.Pop();
						YPoint ypoint3 = (YPoint)pathList2.Pop();
						// A first segment with X values within 0.1 counts as vertical. Decreasing
						// Y means it leaves upward, and the edge goes to side 0.
						if (System.Math.Abs(ypoint2.X - ypoint3.X) < 0.1)
						{
							int num7 = (ypoint2.X < x) ? 0 : ((ypoint2.X > num5) ? 2 : 1);
							if (ypoint2.Y > ypoint3.Y)
							{
								array[0][num7].Add(edge6);
							}
							else
							{
								array[2][num7].Add(edge6);
							}
						}
						else
						{
							int num8 = (ypoint2.Y < y) ? 0 : ((ypoint2.Y > num6) ? 2 : 1);
							if (ypoint2.X > ypoint3.X)
							{
								array[1][num8].Add(edge6);
							}
							else
							{
								array[3][num8].Add(edge6);
							}
						}
						outEdgeCursor.Next();
					}
					for (int k = 0; k < array.Length; k++)
					{
						for (int l = 0; l < array[k].Length; l++)
						{
							// The sort order matches the side index: top by ascending X, left by
							// descending Y, bottom by descending X, right by ascending Y.
							comparer.sortMode = k;
							array[k][l].Sort(comparer);
						}
					}
					for (int m = 0; m < array.Length; m++)
					{
						// Edges already within a side's span keep their bend but have their port
						// projected onto that side of the box.
						IEdgeCursor iedgeCursor = array[m][1].Edges();
						while (iedgeCursor.Ok)
						{
							Edge edge7 = iedgeCursor.Edge;
							YList pathList3 = this.graph.GetPathList(edge7);
							YPoint ypoint4 = (YPoint)pathList3.Pop();
							if (m == 0)
							{
								pathList3.Push(new YPoint(ypoint4.X, y));
							}
							else if (m == 1)
							{
								pathList3.Push(new YPoint(x, ypoint4.Y));
							}
							else if (m == 2)
							{
								pathList3.Push(new YPoint(ypoint4.X, num6));
							}
							else if (m == 3)
							{
								pathList3.Push(new YPoint(num5, ypoint4.Y));
							}
							this.SetEdgePath(edge7, pathList3);
							iedgeCursor.Next();
						}
					}
					// Upward edges starting left of the box are moved to the left side, spaced
					// evenly from the top down to the topmost existing left port. E.g. y=0, height
					// 100, no left ports, two edges: step 50, ports at 75 then 25.
					EdgeList edgeList = array[0][0];
					if (!edgeList.IsEmpty())
					{
						EdgeList edgeList2 = array[1][1];
						double num9 = num6 - y;
						if (!edgeList2.IsEmpty())
						{
							num9 = this.graph.GetSourcePointAbs(edgeList2.LastEdge()).Y - y;
						}
						double num10 = num9 / (double)edgeList.Count;
						double num11 = y + num9 - 0.5 * num10;
						while (!edgeList.IsEmpty())
						{
							Edge edge8 = edgeList.PopEdge();
							YList pathList4 = this.graph.GetPathList(edge8);
							YPoint ypoint5 = (YPoint)pathList4.Pop();
							pathList4.Push(new YPoint(ypoint5.X, num11));
							pathList4.Push(new YPoint(x, num11));
							this.SetEdgePath(edge8, pathList4);
							// Added at the end, above the previous ports, which keeps the left
							// list in descending Y so the later read of its first edge is
							// unaffected.
							edgeList2.AddLast(edge8);
							num11 -= num10;
						}
					}
					// Upward edges starting right of the box go to the right side, above its
					// topmost port, which is the first edge in ascending order.
					edgeList = array[0][2];
					if (!edgeList.IsEmpty())
					{
						EdgeList edgeList3 = array[3][1];
						double num12 = num6 - y;
						if (!edgeList3.IsEmpty())
						{
							num12 = this.graph.GetSourcePointAbs(edgeList3.FirstEdge()).Y - y;
						}
						double num13 = num12 / (double)edgeList.Count;
						double num14 = y + num12 - 0.5 * num13;
						while (!edgeList.IsEmpty())
						{
							Edge edge9 = (Edge)edgeList.PopLast();
							YList pathList5 = this.graph.GetPathList(edge9);
							YPoint ypoint6 = (YPoint)pathList5.Pop();
							pathList5.Push(new YPoint(ypoint6.X, num14));
							pathList5.Push(new YPoint(num5, num14));
							this.SetEdgePath(edge9, pathList5);
							edgeList3.AddFirst(edge9);
							num14 -= num13;
						}
					}
					// Leftward edges starting above the box go to the top side, left of its
					// leftmost port, filled from right to left.
					edgeList = array[1][0];
					if (!edgeList.IsEmpty())
					{
						EdgeList edgeList4 = array[0][1];
						double num15 = num5 - x;
						if (!edgeList4.IsEmpty())
						{
							num15 = this.graph.GetSourcePointAbs(edgeList4.FirstEdge()).X - x;
						}
						double num16 = num15 / (double)edgeList.Count;
						double num17 = x + num15 - 0.5 * num16;
						while (!edgeList.IsEmpty())
						{
							Edge edge10 = (Edge)edgeList.PopLast();
							YList pathList6 = this.graph.GetPathList(edge10);
							YPoint ypoint7 = (YPoint)pathList6.Pop();
							pathList6.Push(new YPoint(num17, ypoint7.Y));
							pathList6.Push(new YPoint(num17, y));
							this.SetEdgePath(edge10, pathList6);
							edgeList4.AddFirst(edge10);
							num17 -= num16;
						}
					}
					// Leftward edges starting below the box go to the bottom side, left of its
					// leftmost port, which is its last edge.
					edgeList = array[1][2];
					if (!edgeList.IsEmpty())
					{
						EdgeList edgeList5 = array[2][1];
						double num18 = num5 - x;
						if (!edgeList5.IsEmpty())
						{
							num18 = this.graph.GetSourcePointAbs(edgeList5.LastEdge()).X - x;
						}
						double num19 = num18 / (double)edgeList.Count;
						double num20 = x + num18 - 0.5 * num19;
						while (!edgeList.IsEmpty())
						{
							Edge edge11 = (Edge)edgeList.Pop();
							YList pathList7 = this.graph.GetPathList(edge11);
							YPoint ypoint8 = (YPoint)pathList7.Pop();
							pathList7.Push(new YPoint(num20, ypoint8.Y));
							pathList7.Push(new YPoint(num20, num6));
							this.SetEdgePath(edge11, pathList7);
							edgeList5.AddLast(edge11);
							num20 -= num19;
						}
					}
					// Rightward edges starting above the box go to the top side, right of its
					// rightmost port, filled left to right from the span's start.
					edgeList = array[3][0];
					if (!edgeList.IsEmpty())
					{
						EdgeList edgeList6 = array[0][1];
						double num21 = num5 - x;
						if (!edgeList6.IsEmpty())
						{
							num21 = num5 - this.graph.GetSourcePointAbs(edgeList6.LastEdge()).X;
						}
						double num22 = num21 / (double)edgeList.Count;
						double num23 = num5 - num21 + 0.5 * num22;
						while (!edgeList.IsEmpty())
						{
							Edge edge12 = (Edge)edgeList.Pop();
							YList pathList8 = this.graph.GetPathList(edge12);
							YPoint ypoint9 = (YPoint)pathList8.Pop();
							pathList8.Push(new YPoint(num23, ypoint9.Y));
							pathList8.Push(new YPoint(num23, y));
							this.SetEdgePath(edge12, pathList8);
							edgeList6.AddLast(edge12);
							num23 += num22;
						}
					}
					// Rightward edges starting below the box go to the bottom side, right of its
					// rightmost port, which is its first edge.
					edgeList = array[3][2];
					if (!edgeList.IsEmpty())
					{
						EdgeList edgeList7 = array[2][1];
						double num24 = num5 - x;
						if (!edgeList7.IsEmpty())
						{
							num24 = num5 - this.graph.GetSourcePointAbs(edgeList7.FirstEdge()).X;
						}
						double num25 = num24 / (double)edgeList.Count;
						double num26 = num5 - num24 + 0.5 * num25;
						while (!edgeList.IsEmpty())
						{
							Edge edge13 = (Edge)edgeList.PopLast();
							YList pathList9 = this.graph.GetPathList(edge13);
							YPoint ypoint10 = (YPoint)pathList9.Pop();
							pathList9.Push(new YPoint(num26, ypoint10.Y));
							pathList9.Push(new YPoint(num26, num6));
							this.SetEdgePath(edge13, pathList9);
							edgeList7.AddLast(edge13);
							num26 += num25;
						}
					}
					// Downward edges starting left of the box go to the left side, below its
					// bottommost port, which is its first edge.
					edgeList = array[2][0];
					if (!edgeList.IsEmpty())
					{
						EdgeList edgeList8 = array[1][1];
						double num27 = num6 - y;
						if (!edgeList8.IsEmpty())
						{
							num27 = num6 - this.graph.GetSourcePointAbs(edgeList8.FirstEdge()).Y;
						}
						double num28 = num27 / (double)edgeList.Count;
						double num29 = num6 - num27 + 0.5 * num28;
						while (!edgeList.IsEmpty())
						{
							Edge edge14 = (Edge)edgeList.PopLast();
							YList pathList10 = this.graph.GetPathList(edge14);
							YPoint ypoint11 = (YPoint)pathList10.Pop();
							pathList10.Push(new YPoint(ypoint11.X, num29));
							pathList10.Push(new YPoint(x, num29));
							this.SetEdgePath(edge14, pathList10);
							edgeList8.AddLast(edge14);
							num29 += num28;
						}
					}
					// Downward edges starting right of the box go to the right side, below its
					// bottommost port, which is its last edge.
					edgeList = array[2][2];
					if (!edgeList.IsEmpty())
					{
						EdgeList edgeList9 = array[3][1];
						double num30 = num6 - y;
						if (!edgeList9.IsEmpty())
						{
							num30 = num6 - this.graph.GetSourcePointAbs(edgeList9.LastEdge()).Y;
						}
						double num31 = num30 / (double)edgeList.Count;
						double num32 = num6 - num30 + 0.5 * num31;
						while (!edgeList.IsEmpty())
						{
							Edge edge15 = (Edge)edgeList.Pop();
							YList pathList11 = this.graph.GetPathList(edge15);
							YPoint ypoint12 = (YPoint)pathList11.Pop();
							pathList11.Push(new YPoint(ypoint12.X, num32));
							pathList11.Push(new YPoint(num5, num32));
							this.SetEdgePath(edge15, pathList11);
							edgeList9.AddLast(edge15);
							num32 += num31;
						}
					}
				}
				nodeCursor4.Next();
			}
		}
		this.graph.DisposeNodeMap(nodeMap);
		// nodeSizes is created in Clear; it is disposed here and reset so that a repeated Trim
		// skips it.
		if (this.nodeSizes != null)
		{
			this.auxEmbedding.Graph().DisposeNodeMap(this.nodeSizes);
			this.nodeSizes = null;
		}
	}

	internal virtual void SetEdgePath(Edge edge, YList path)
	{
		// Sets the path on the edge, then reverses the same list in place and sets it on the
		// linked twin.
		this.graph.SetPath(edge, path);
		edge = this.embedding.GetLinkedEdge(edge);
		path.Reverse();
		this.graph.SetPath(edge, path);
	}

	private int Median(YList lowSidePoints, YList highSidePoints, int low, int high)
	{
		// Pools both border lists; when both are empty it falls back to the midpoint, e.g. low 0
		// and high 100 give 50.
		YList yList = new YList();
		yList.AddAll(lowSidePoints);
		yList.AddAll(highSidePoints);
		if (yList.Count == 0)
		{
			return (high + low) / 2;
		}
		yList.Sort();
		return this.GetMedian(yList);
	}

	private int ComputeCenter(YList lowSidePoints, YList highSidePoints, int low, int high, int extent)
	{
		// If the node is at least as long as the span, it is aligned at low. Otherwise the median
		// is clamped so the node stays inside. E.g. low 0, high 100, extent 40, median 10: 10-20 <
		// 0, so the result is 20.
		if (extent >= high - low)
		{
			return low + extent / 2;
		}
		int num = this.Median(lowSidePoints, highSidePoints, low, high);
		if (num - extent / 2 < low)
		{
			num = low + extent / 2;
		}
		else if (num + extent / 2 > high)
		{
			num = high - extent / 2;
		}
		return num;
	}

	private int GetMedian(YList values)
	{
		values.Sort(new FixedSizeDegreeReducer.NullableIntComparer(this));
		ICursor cursor = values.Cursor();
		// Steps count/2 places into the sorted list, so even counts yield the upper median:
		// {3,7,9,12} gives 9.
		for (int i = 0; i < values.Count / 2; i++)
		{
			cursor.Next();
		}
		return LangSupport.ConvertToInt32((IConvertible)(int?)cursor.Current);
	}

	public FixedSizeDegreeReducer()
	{
	}

	/// <summary>
	/// Trim sets node centres and adjusts only edge end points from the auxiliary nodes.
	/// </summary>
	public const short ModeNodeBoxes = 2;

	/// <summary>
	/// Trim sets node centres and copies full edge paths, then spreads ports along node sides.
	/// </summary>
	public const short ModeEdgePaths = 3;

	public static readonly NodeDpKey<object> NodeSizeDpKey = new NodeDpKey<object>(typeof(FixedSizeDegreeReducer), "NodeSizeDpKey");

	private LayoutGraph graph;

	private PlanarEmbedding embedding;

	private LayoutGraph auxGraph;

	private PlanarizedEmbedding auxEmbedding;

	private short mode;

	private int maxDegree;

	/// <summary>
	/// After Clear, holds an auxiliary Node for each low-degree node and a Face for each
	/// high-degree node.
	/// </summary>
	private INodeMap nodeMapping;

	private IEdgeMap edgeMapping;

	/// <summary>
	/// Auxiliary end nodes per original edge; targetNodes holds the twin's source.
	/// </summary>
	private IEdgeMap sourceNodes;

	private IEdgeMap targetNodes;

	/// <summary>
	/// Nodes with more out-edges than this are expanded into faces.
	/// </summary>
	private int degreeThreshold = 4;

	private INodeMap nodeSizes;

	private OrthogonalParallelEdgeRouter router;

	internal class NodeDataProvider
		: DataProviderAdapter
	{
		/// <summary>
		/// Faces answer with their int[] width and height, nodes with their stored size; any other
		/// key throws.
		/// </summary>
		public override object Get(object dataHolder)
		{
			IBendDataProvider provider = this.faceData;
			INodeMap map = this.nodeMap;
			object result;
			if (dataHolder is Face)
			{
				result = provider.Get(dataHolder);
			}
			else
			{
				if (!(dataHolder is Node))
				{
					throw new InvalidOperationException("Illegal Type " + dataHolder);
				}
				result = map.Get(dataHolder);
			}
			return result;
		}

		internal NodeDataProvider(IBendDataProvider faceData, INodeMap nodeMap)
		{
			this.faceData = faceData;
			this.nodeMap = nodeMap;
		}

		internal IBendDataProvider faceData;

		internal INodeMap nodeMap;
	}

	internal class EdgeSourceComparer : IComparer<object>
	{
		public virtual int Compare(object edge1, object edge2)
		{
			// Reads ports through the owner's graph. sortMode picks the axis and direction,
			// matching the side indices used in Trim.
			YPoint sourcePointAbs = this.owner.graph.GetSourcePointAbs((Edge)edge1);
			YPoint sourcePointAbs2 = this.owner.graph.GetSourcePointAbs((Edge)edge2);
			int result = 0;
			switch (this.sortMode)
			{
			case 0:
				result = Comparers.Compare(sourcePointAbs.X, sourcePointAbs2.X);
				break;
			case 1:
				result = Comparers.Compare(sourcePointAbs2.Y, sourcePointAbs.Y);
				break;
			case 2:
				result = Comparers.Compare(sourcePointAbs2.X, sourcePointAbs.X);
				break;
			case 3:
				result = Comparers.Compare(sourcePointAbs.Y, sourcePointAbs2.Y);
				break;
			}
			return result;
		}

		internal EdgeSourceComparer(FixedSizeDegreeReducer owner)
		{
			this.owner = owner;
		}

		internal Graph graph;

		internal int sortMode;

		private readonly FixedSizeDegreeReducer owner;
	}

	internal class NullableIntComparer : IComparer<object>
	{
		public virtual int Compare(object edge1, object edge2)
		{
			// Unboxes both values and compares them as ints; used by GetMedian.
			int? num = (int?)edge1;
			int? num2 = (int?)edge2;
			return Comparers.CompareInts(LangSupport.ConvertToInt32((IConvertible)num), LangSupport.ConvertToInt32((IConvertible)num2));
		}

		internal NullableIntComparer(FixedSizeDegreeReducer owner)
		{
			this.owner = owner;
		}

		private readonly FixedSizeDegreeReducer owner;
	}
}
