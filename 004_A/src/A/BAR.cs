/*
 * Static entry points that build a new JLA or KLA solver on each call and forward to its R method.
 * The map-based L overload copies node and edge values into arrays indexed by each element's Z,
 * runs KLA on them, and copies only the node array back into the map.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	public class BAR
	{

		public static int R(Graph graph, KRR ranks, BXR minLengths, BXR weights)
		{
			// Passes null edge data, a null root and false, and leaves the limit to the solver
			// overload that takes none.
			return R(graph, ranks, minLengths, weights, (NXR)null, (VAR)null, false);
		}

		public static int R(Graph graph, KRR ranks, BXR minLengths, BXR weights, long limit)
		{
			return R(graph, ranks, minLengths, weights, (NXR)null, (VAR)null, false, limit);
		}

		public static int R(Graph graph, KRR ranks, BXR minLengths, BXR weights, NXR edgeData, VAR root, bool flag)
		{
			JLA solver = new JLA();
			// The explicit cast lets null through; a non-null NXR that is not a BXR throws
			// InvalidCastException here.
			return solver.R(graph, ranks, minLengths, weights, (BXR)edgeData, root, flag);
		}

		public static int R(Graph graph, KRR ranks, BXR minLengths, BXR weights, NXR edgeData, VAR root, bool flag, long limit)
		{
			JLA solver = new JLA();
			return solver.R(graph, ranks, minLengths, weights, (BXR)edgeData, root, flag, limit);
		}

		public static int L(Graph graph, KRR nodeValues, NXR edgeValues)
		{
			return L(graph, nodeValues, edgeValues, long.MaxValue);
		}

		public static int L(Graph graph, KRR nodeValues, NXR edgeValues, long limit)
		{
			KLA solver = new KLA();
			int[] nodeArray = new int[graph.RA];
			IRR nodes = graph.CA();
			while (nodes.Q)
			{
				VAR node = nodes.IR;
				nodeArray[node.Z] = nodeValues.F(node);
				nodes.P();
			}
			int[] edgeArray = new int[graph.LA];
			PXR edges = graph.GA();
			while (edges.Q)
			{
				OXR edge = edges.UR;
				edgeArray[edge.Z] = edgeValues.F(edge);
				edges.P();
			}
			int result = solver.R(graph, nodeArray, edgeArray, limit);
			// nodeArray is copied back by Z, so any change the solver makes to a node entry
			// reaches the caller's map; edgeArray is never written back to edgeValues.
			IRR cursor = graph.CA();
			while (cursor.Q)
			{
				VAR node = cursor.IR;
				nodeValues.P(node, nodeArray[node.Z]);
				cursor.P();
			}
			return result;
		}

		public static int L(Graph graph, int[] nodeValues, int[] edgeValues)
		{
			return L(graph, nodeValues, edgeValues, long.MaxValue);
		}

		public static int L(Graph graph, int[] nodeValues, int[] edgeValues, long limit)
		{
			KLA solver = new KLA();
			return solver.R(graph, nodeValues, edgeValues, limit);
		}
	}
}
