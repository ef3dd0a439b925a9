namespace zaldaNia.Layout
{
	using System;
	using Node = zaldaNia.Algorithms.Node;
	using Edge = zaldaNia.Algorithms.Edge;
	using Graph = zaldaNia.Algorithms.Graph;
	using NodeDpKey = zaldaNia.Algorithms.NodeDpKey<System.IComparable>;
	using EdgeDpKey = zaldaNia.Algorithms.EdgeDpKey<System.IComparable>;
	using IDataProvider = zaldaNia.Algorithms.IDataProvider;
	using IDataMap = zaldaNia.Algorithms.IDataMap;
	/// <summary>
	/// Puts nodes and edges into the order given by their comparable keys before running the core
	/// layout, so results do not depend on the order in which elements were created.
	/// </summary>
	public class NormalizeGraphElementOrderStage : LayoutStageBase
	{
		public static readonly NodeDpKey NodeComparableDpKey = new NodeDpKey(typeof(NormalizeGraphElementOrderStage), "NodeComparableDpKey");
		public static readonly EdgeDpKey EdgeComparableDpKey = new EdgeDpKey(typeof(NormalizeGraphElementOrderStage), "EdgeComparableDpKey");

		public NormalizeGraphElementOrderStage(ILayoutAlgorithm coreLayouter = null) : base(coreLayouter)
		{
		}

		public override void ApplyLayout(LayoutGraph graph)
		{
			Node[] nodes = graph.GetNodeArray();
			Edge[] edges = graph.GetEdgeArray();

			// Both providers must be present; the stage throws before the graph is modified, so a
			// missing key leaves the graph untouched.
			IDataProvider comparableNodeDp = graph.GetDataProvider(NodeComparableDpKey);
			IDataProvider comparableEdgeDp = graph.GetDataProvider(EdgeComparableDpKey);
			if (comparableNodeDp == null)
			{
				throw new InvalidOperationException("Required DataProvider not registered with graph using key COMPARABLE_NODE_DPKEY.");
			}
			if (comparableEdgeDp == null)
			{
				throw new InvalidOperationException("Required DataProvider not registered with graph using key COMPARABLE_EDGE_DPKEY.");
			}
			System.Collections.Generic.IComparer<object> comparator = zaldaNia.Algorithms.Util.Comparers.CreateComparableDataComparer(comparableNodeDp);
			ArrayUtilities.SortArrayWithComparer(nodes, comparator);
			System.Collections.Generic.IComparer<object> comp = zaldaNia.Algorithms.Util.Comparers.CreateComparableDataComparer(comparableEdgeDp);
			ArrayUtilities.SortArrayWithComparer(edges, comp);

			// remove all edges and nodes
			for (int i = 0; i < edges.Length; i++)
			{
				graph.Hide(edges[i]);
			}
			for (int i = 0; i < nodes.Length; i++)
			{
				graph.Hide(nodes[i]);
			}
			// reinsert nodes
			for (int i = 0; i < nodes.Length; i++)
			{
				graph.Unhide(nodes[i]);
			}
			// re-insert edges with ascending ID (insertion) order.
			for (int i = 0; i < edges.Length; i++)
			{
				graph.Unhide(edges[i]);
			}
			// move the edges to the end of the edge list in sorted order
			for (int i = 0; i < edges.Length; i++)
			{
				graph.MoveToLast(edges[i]);
			}
			ApplyLayoutCore(graph);
		}

		/// <summary>
		/// Fills a node and an edge data map with Integer values representing the nodes/edges
		/// index values.
		/// </summary>
		/// <param name="graph"> the graph providing zero-based node/edge index values </param>
		/// <param name="comparableNodeMap"> the empty node data map that will be filled with node index data </param>
		/// <param name="comparableEdgeMap"> the empty edge data map that will be filled with edge index data
		/// </param>
		public static void FillComparableMapFromGraph(Graph graph, IDataMap comparableNodeMap, IDataMap comparableEdgeMap)
		{
			zaldaNia.Algorithms.INodeCursor nc = graph.GetNodeCursor();
			while (nc.Ok)
			{
				Node n = nc.Node;
				comparableNodeMap.Set(n, n.Index);
				nc.Next();
			}
			zaldaNia.Algorithms.IEdgeCursor ec = graph.GetEdgeCursor();
			while (ec.Ok)
			{
				Edge e = ec.Edge;
				comparableEdgeMap.Set(e, e.Index);
				ec.Next();
			}
		}
	}
}
