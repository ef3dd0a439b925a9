/*
 * Static entry points that pass a graph's ranking data to one of two solvers, FCS or ICS, and
 * return that solver's integer result. The shorter S overloads fill in null tree edges, a null
 * root and false for validRanking, and the P overloads without a duration pass long.MaxValue. The
 * map-based P copies ranks and minimal lengths into arrays keyed by node and edge U, runs ICS on
 * the arrays, then writes the array ranks back into the map.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	/// <summary> Assigns ranks to the nodes of a graph.
	/// </summary>
	public class OSE
	{
		public OSE()
		{
		}
		
		public static int S(Graph graph, IEE ranks, OBE weights, OBE minLengths)
		{
			return OSE.S(graph, ranks, weights, minLengths, null, null, false);
		}
		
		public static int S(Graph graph, IEE ranks, OBE weights, OBE minLengths, long maximalDuration)
		{
			return OSE.S(graph, ranks, weights, minLengths, null, null, false, maximalDuration);
		}
		
		public static int S(Graph graph, IEE ranks, OBE weights, OBE minLengths, XBE treeEdges, KSE root, bool validRanking)
		{
			FCS solver = new FCS();
			// The tree edge map is handed on through a cast to OBE.
			return solver.S(graph, ranks, weights, minLengths, (OBE) treeEdges, root, validRanking);
		}
		
		public static int S(Graph graph, IEE ranks, OBE weights, OBE minLengths, XBE treeEdges, KSE root, bool validRanking, long maximalDuration)
		{
			FCS solver = new FCS();
			return solver.S(graph, ranks, weights, minLengths, (OBE) treeEdges, root, validRanking, maximalDuration);
		}
		
		public static int P(Graph graph, IEE ranks, XBE minLengths)
		{
			return OSE.P(graph, ranks, minLengths, long.MaxValue);
		}
		
		public static int P(Graph graph, IEE ranks, XBE minLengths, long maximalDuration)
		{
			ICS solver = new ICS();
			// Indexing by node.U assumes every U is below graph.BS; lengthArray likewise needs
			// edge U below graph.SS.
			int[] rankArray = new int[graph.BS];
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				rankArray[node.U] = ranks.J(node);
				nodes.G();
			}
			int[] lengthArray = new int[graph.SS];
			YBE edges = graph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				lengthArray[edge.U] = minLengths.J(edge);
				edges.G();
			}
			// The ranks map is only updated after the solver returns, through the copy loop below.
			int result = solver.S(graph, rankArray, lengthArray, maximalDuration);
			nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				ranks.G(node, rankArray[node.U]);
				nodes.G();
			}
			return result;
		}
		
		public static int P(Graph graph, int[] ranks, int[] minLengths)
		{
			return OSE.P(graph, ranks, minLengths, long.MaxValue);
		}
		
		public static int P(Graph graph, int[] ranks, int[] minLengths, long maximalDuration)
		{
			ICS solver = new ICS();
			return solver.S(graph, ranks, minLengths, maximalDuration);
		}
	}
}
