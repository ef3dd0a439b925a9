/*
 * Enumerates simple paths between two nodes with a depth-first search. The search keeps an
 * explicit node stack and one resumable edge cursor per node. Before the search, an edge mask
 * marks edges that cannot lie on any source-target path. In the directed case these are edges
 * outside the strongly connected component that joins both ends. In the undirected case they are
 * edges in biconnected components not crossed by one found path. PathCursor returns each accepted
 * path as a fresh EdgeList, and CollectPathEdges drains the cursor into an array.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;

internal static class EdgePathHelper
{
	internal static EdgeList[] CollectPathEdges(Graph graph, Node source, Node target, bool directed, Predicate<EdgeList> filter)
	{
		ObjectArrayList paths = new ObjectArrayList();
		ICursor cursor = new PathCursor(graph, source, target, directed, filter);
		while (cursor.Ok)
		{
			paths.Add(cursor.Current);
			cursor.Next();
		}
		return (EdgeList[]) paths.ToArray(new EdgeList[paths.Count]);
	}

	internal static ICursor EnumeratePaths(Graph graph, Node source, Node target, bool directed)
	{
		return new PathCursor(graph, source, target, directed, null);
	}

	internal static IDataProvider CreateEdgeSelection(Graph graph, Node source, Node target, bool directed)
	{
		IEdgeMap excluded = Maps.CreateIndexEdgeMap(new bool[graph.E]);
		if (directed)
		{
			MarkEdgesOutsideComponent(graph, source, target, excluded);
		}
		else
		{
			MarkEdgesOutsideBlocks(graph, source, target, excluded);
		}
		return excluded;
	}

	private static void MarkEdgesOutsideComponent(Graph graph, Node source, Node target, IEdgeMap excluded)
	{
		// The temporary target-to-source edge closes every source-to-target path into a cycle, so
		// all nodes of such paths share the source's component. The edge is removed right after
		// the components are computed.
		Edge backEdge = graph.CreateEdge(target, source);
		INodeMap components = Maps.CreateIndexNodeMap(new int[graph.N]);
		GraphConnectivity.StronglyConnectedComponents(graph, components);
		graph.RemoveEdge(backEdge);
		int sourceComponent = components.GetInt(source);
		int targetComponent = components.GetInt(target);
		IEdgeCursor edges = graph.GetEdgeCursor();
		while (edges.Ok)
		{
			Edge edge = edges.Edge;
			// When the two ends fall in different components no path exists, so every edge is
			// excluded. Otherwise an edge is kept only if both of its endpoints lie in the
			// source's component.
			if (targetComponent != sourceComponent || components.GetInt(edge.Source) != sourceComponent || components.GetInt(edge.Target) != sourceComponent)
			{
				excluded.SetBool(edge, true);
			}
			edges.Next();
		}
	}

	private static void MarkEdgesOutsideBlocks(Graph graph, Node source, Node target, IEdgeMap excluded)
	{
		IEdgeMap components = Maps.CreateIndexEdgeMap(new int[graph.E]);
		GraphConnectivity.BiconnectedComponents(graph, components, null);
		EdgeList path = null;
		// When source equals target, the source's incident edges stand in for a path, so that
		// every block touching the source is kept.
		if (target == source)
		{
			path = new EdgeList(source.GetEdgeCursor());
		}
		else
		{
			path = Paths.FindPath(graph, source, target, false);
		}
		// This set collects the ids of the biconnected components that the found path crosses. Any
		// simple path between the two nodes passes through the same chain of blocks, so edges in
		// other components can be masked.
		IObjectSet usedComponents = new HashSet();
		IEdgeCursor pathEdges = path.Edges();
		while (pathEdges.Ok)
		{
			Edge edge = pathEdges.Edge;
			usedComponents.TryAdd(components.GetInt(edge));
			pathEdges.Next();
		}
		IEdgeCursor edges = graph.GetEdgeCursor();
		while (edges.Ok)
		{
			Edge edge = edges.Edge;
			if (!usedComponents.Contains(components.GetInt(edge)))
			{
				excluded.SetBool(edge, true);
			}
			edges.Next();
		}
	}

	internal class PathCursor : ICursor
	{
		internal readonly Graph Graph;

		internal readonly Node Source;

		internal readonly Node Target;

		internal readonly bool Directed;

		internal EdgeList CurrentPath;

		private EdgeList partialPath;

		private NodeList nodeStack;

		private INodeMap visited;

		/// <summary>
		/// Each node keeps one edge cursor for the whole enumeration, so a node popped off the
		/// stack resumes scanning after the last edge it tried.
		/// </summary>
		private INodeMap edgeCursors;

		private Predicate<EdgeList> filter;

		private IDataProvider excludedEdges;

		internal PathCursor(Graph graph, Node source, Node target, bool directed, Predicate<EdgeList> filter)
		{
			if (graph == null || source == null || target == null)
			{
				throw new ArgumentException("Arguments need to be non-null");
			}
			// The mask is built once per cursor, and ToFirst reuses it.
			excludedEdges = EdgePathHelper.CreateEdgeSelection(graph, source, target, directed);
			Graph = graph;
			Source = source;
			Target = target;
			Directed = directed;
			this.filter = filter;
			ToFirst();
		}

		public virtual void ToFirst()
		{
			visited = Maps.CreateIndexNodeMap(new bool[Graph.N]);
			edgeCursors = Maps.CreateIndexNodeMap(new IEdgeCursor[Graph.N]);
			INodeCursor nodes = Graph.GetNodeCursor();
			while (nodes.Ok)
			{
				Node node = nodes.Node;
				edgeCursors.Set(node, Directed ? node.GetOutEdgeCursor(null) : node.GetEdgeCursor());
				nodes.Next();
			}
			nodeStack = new NodeList();
			// The source is marked visited so it never reappears inside a path. The target is
			// never marked, because reaching it is handled before the visited check.
			visited.SetBool(Source, true);
			nodeStack.Push(Source);
			partialPath = new EdgeList();
			CurrentPath = FindNextPath();
		}

		public virtual void Next()
		{
			CurrentPath = FindNextPath();
		}

		private EdgeList FindNextPath()
		{
			// The stack holds the nodes of the current partial path. The popped node is the
			// deepest one, and partialPath ends with the edge that entered it.
			while (!nodeStack.IsEmpty())
			{
				Node node = nodeStack.PopNode();
				IEdgeCursor edges = (IEdgeCursor) edgeCursors.Get(node);
				while (edges.Ok)
				{
					Edge edge = edges.Edge;
					if (excludedEdges != null && excludedEdges.GetBool(edge))
					{
						edges.Next();
						continue;
					}
					Node opposite = edge.Opposite(node);
					if (opposite == Target)
					{
						// In a cycle search this stops the edge that entered the node from closing
						// the cycle. For example, s to a over edge e would otherwise report
						// s-e-a-e-s.
						if (Source == Target && !partialPath.IsEmpty() && edge == partialPath.LastEdge())
						{
							edges.Next();
							continue;
						}
						partialPath.Add(edge);
						edges.Next();
						if (filter == null || filter(partialPath))
						{
							// The node is pushed back so the next call resumes its cursor, which
							// has already moved past the closing edge. A copy is returned and the
							// closing edge is popped, so partialPath again ends at node.
							nodeStack.Push(node);
							EdgeList result = new EdgeList(partialPath);
							partialPath.PopLast();
							return result;
						}
						partialPath.PopLast();
						continue;
					}
					if (!visited.GetBool(opposite))
					{
						visited.SetBool(opposite, true);
						// Descending: the current node is pushed for later resumption, and its
						// cursor is advanced past the edge now taken.
						nodeStack.Push(node);
						partialPath.Add(edge);
						edges.Next();
						edges = (IEdgeCursor) edgeCursors.Get(opposite);
						node = opposite;
						continue;
					}
					edges.Next();
				}
				// The node's cursor is exhausted, so the search backtracks. It drops the entering
				// edge, unmarks the node and rewinds its cursor, so a later route reaching this
				// node can try all its edges again.
				if (!partialPath.IsEmpty())
				{
					partialPath.RemoveCell(partialPath.LastCell);
				}
				visited.SetBool(node, false);
				edges.ToFirst();
			}
			return null;
		}

		public virtual object Current => CurrentPath;

		public virtual bool Ok => CurrentPath != null;

		public virtual int Size
		{
			get
			{
				// The count comes from enumerating a fresh cursor built without the filter, so
				// filtered-out paths are counted too and this cursor's position is untouched.
				int count = 0;
				ICursor cursor = new PathCursor(Graph, Source, Target, Directed, null);
				while (cursor.Ok)
				{
					count++;
					cursor.Next();
				}
				return count;
			}
		}

		public virtual void ToLast()
		{
			throw new NotSupportedException();
		}

		public virtual void Prev()
		{
			throw new NotSupportedException();
		}
	}
}
