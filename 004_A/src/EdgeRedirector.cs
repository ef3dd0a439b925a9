/*
 * Redirects each edge whose endpoint items in the node-group tree are not at end to the node of
 * the first leaf below that item. The original is hidden and linked to a new edge flagged as
 * removed. After routing, RestoreOriginalEdges follows those links to mark the route segments that
 * lie before the start node or from the end node onward as processed.
 */
using zaldaNia.Algorithms;

internal class EdgeRedirector {
	public static void RedirectEdges(EdgeContext context, IEdgeMap firstMap, IEdgeMap secondMap) {
		zaldaNia.Algorithms.Graph graph = context.GetGraph();
		GroupTree groupTree = context.GetNodeGroups();
		bool flag;
		// The edge array is taken before any new edge is created, so the new edges are not
		// redirected again.
		Edge[] edgeArray = graph.GetEdgeArray();
		for (int i = 0; i < edgeArray.Length; i++) {
			flag = false;
			Edge edge = edgeArray[i];
			Node node = edge.Source;
			Node node2 = edge.Target;
			GroupTreeNode sourceItem = groupTree.GetItem(node);
			GroupTreeNode targetItem = groupTree.GetItem(node2);
			if (!sourceItem.IsAtEnd()) {
				node = ((GroupTreeNode)TreeUtil.FindFirstLeaf(sourceItem)).GetNode();
				flag = true;
			}
			if (!targetItem.IsAtEnd()) {
				node2 = ((GroupTreeNode)TreeUtil.FindFirstLeaf(targetItem)).GetNode();
				flag = true;
			}
			if (flag) {
				Edge edge2 = graph.CreateEdge(node, node2);
				context.SetRemoved(edge2);
				context.SetLinkedEdge(edge, edge2);
				// Each optional map copies the original edge's value onto the new edge;
				// RedirectAllEdges passes null for both.
				if (firstMap != null) {
					firstMap.Set(edge2, firstMap.Get(edge));
				}
				if (secondMap != null) {
					secondMap.Set(edge2, secondMap.Get(edge));
				}
				graph.Hide(edge);
			}
		}
	}

	public static void RedirectAllEdges(EdgeContext context) {
		EdgeRedirector.RedirectEdges(context, null, null);
	}

	public static void RestoreOriginalEdges(EdgeContext context, zaldaNia.Algorithms.EdgeList edges) {
		IEdgeCursor edgeCursor = edges.Edges();
		while (edgeCursor.Ok) {
			Edge edge = edgeCursor.Edge;
			// When the edge has a secondary list, both its last and its first edge are traced to
			// their linked edges; otherwise the edge itself is traced.
			zaldaNia.Algorithms.EdgeList edgeList = context.GetSecondaryEdgeList(edge);
			if (edgeList != null) {
				Edge edge2 = (Edge)edgeList.Last;
				Edge edge3 = context.GetLinkedEdge(edge2);
				if (edge3 != null) {
					EdgeRedirector.MarkOutsideSegment(context, context.GetEdgeList(edge3), edge2.Source, edge2.Target);
				}
				edge2 = (Edge)edgeList.First;
				edge3 = context.GetLinkedEdge(edge2);
				if (edge3 != null) {
					EdgeRedirector.MarkOutsideSegment(context, context.GetEdgeList(edge3), edge2.Source, edge2.Target);
				}
			} else {
				Edge edge3 = context.GetLinkedEdge(edge);
				if (edge3 != null) {
					EdgeRedirector.MarkOutsideSegment(context, context.GetEdgeList(edge3), edge.Source, edge.Target);
				}
			}
			edgeCursor.Next();
		}
	}

	/// <summary>
	/// Example: with the list a→b, b→c, c→d, d→e, start b and end d, the edges a→b and d→e are
	/// marked processed and b→c and c→d are kept. If start never appears as a source, every edge is
	/// marked.
	/// </summary>
	private static void MarkOutsideSegment(EdgeContext context, zaldaNia.Algorithms.EdgeList edges, Node startNode, Node endNode) {
		IEdgeCursor edgeCursor = edges.Edges();
		while (edgeCursor.Ok && !(edgeCursor.Edge.Source == startNode)) {
			context.SetProcessed(edgeCursor.Edge);
			edgeCursor.Next();
		}
		while (edgeCursor.Ok && !(edgeCursor.Edge.Source == endNode)) {
			edgeCursor.Next();
		}
		while (edgeCursor.Ok) {
			context.SetProcessed(edgeCursor.Edge);
			edgeCursor.Next();
		}
	}
}
