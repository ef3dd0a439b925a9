/*
 * Returns nodes in reverse finishing order of an iterative depth-first search started from each
 * node with no incoming active edge; on an acyclic graph this is a topological order. When
 * activeEdges is given, only edges it flags true count for in-degree and traversal; otherwise
 * every edge does.
 */
using zaldaNia.Algorithms;

internal class TopologicalSorter
{
	/// <summary>
	/// Unset node-map entries read as null, so every node starts as Unvisited.
	/// </summary>
	private static readonly object Unvisited = null;

	private static readonly object InProgress = new object();

	private static readonly object Finished = new object();

	public static NodeList SortTopologically(Graph graph, IEdgeMap activeEdges)
	{
		NodeList stack = new zaldaNia.Algorithms.NodeList();
		NodeList result = new zaldaNia.Algorithms.NodeList();
		INodeMap states = graph.CreateNodeMap();
		for (zaldaNia.Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next())
		{
			zaldaNia.Algorithms.Node node = nodeCursor.Node;
			int inDegree = 0;
			if (activeEdges != null)
			{
				for (zaldaNia.Algorithms.IEdgeCursor inEdgeCursor = node.GetInEdgeCursor(null); inEdgeCursor.Ok; inEdgeCursor.Next())
				{
					if (activeEdges.GetBool(inEdgeCursor.Edge))
					{
						inDegree++;
					}
				}
			}
			else
			{
				inDegree = node.InDegree;
			}
			// Only nodes without incoming active edges start a search; nodes reachable from none
			// of them are left out of the result.
			if (inDegree != 0)
			{
				continue;
			}
			stack.Push(node);
			while (!stack.IsEmpty())
			{
				zaldaNia.Algorithms.Node current = (zaldaNia.Algorithms.Node)stack.Pop();
				// A node is pushed back beneath its children on its first visit. Meeting it again
				// as InProgress means its descendants are done, so it is added at the front of the
				// result.
				if (states.Get(current) == InProgress)
				{
					states.Set(current, Finished);
					result.AddFirst(current);
					continue;
				}
				// Skips finished nodes and duplicate stack entries left by nodes pushed from
				// several parents.
				if (states.Get(current) != Unvisited)
				{
					continue;
				}
				states.Set(current, InProgress);
				stack.Push(current);
				for (zaldaNia.Algorithms.IEdgeCursor outEdgeCursor = current.GetOutEdgeCursor(null); outEdgeCursor.Ok; outEdgeCursor.Next())
				{
					zaldaNia.Algorithms.Edge edge = outEdgeCursor.Edge;
					if (activeEdges == null || activeEdges.GetBool(edge))
					{
						zaldaNia.Algorithms.Node target = edge.Target;
						// Targets already in progress are not pushed, so a cycle ends the descent
						// instead of looping.
						if (states.Get(target) == Unvisited)
						{
							stack.Push(target);
						}
					}
				}
			}
		}
		graph.DisposeNodeMap(states);
		return result;
	}
}
