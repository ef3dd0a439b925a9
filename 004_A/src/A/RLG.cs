/*
 * Gives each node a closeness value equal to one over the sum of its row of distances. The first S
 * packs edge weights into an array in cursor order, passes them and a node-by-node matrix to
 * RMG.H, then pairs row i with the i-th node the cursor yields; the second S asks RMG.S for one
 * node's row at a time.
 */
namespace A
{
	internal class RLG
	{
		public RLG()
		{
		}

		internal static void S(zaldaNia.jalsaTro.Algorithms.Graph graph, BGG closeness, YSG weights, bool directed)
		{
			double[] edgeWeights = new double[graph.MM];
			int index = 0;
			NSG edgeCursor = graph.BM();
			while (edgeCursor.Z)
			{
				edgeWeights[index] = weights.O(edgeCursor.WG);
				index++;
				edgeCursor.R();
			}
			int nodeCount = graph.SM;
			double[][] distances = (double[][])AQT.S(typeof(double), nodeCount, nodeCount);
			RMG.H(graph, directed, edgeWeights, distances);
			FGG nodeCursor = graph.OM();
			int row = 0;
			while (row != nodeCount)
			{
				double sum = 0.0;
				for (int column = 0; column != nodeCount; column++)
				{
					sum += distances[row][column];
				}
				// A row summing to 4 stores 0.25; a zero sum yields positive infinity.
				closeness.Z(nodeCursor.HG, 1.0 / sum);
				nodeCursor.R();
				row++;
			}
		}

		internal static void S(zaldaNia.jalsaTro.Algorithms.Graph graph, BGG closeness, bool directed)
		{
			double[] distances = new double[graph.SM];
			FGG nodeCursor = graph.OM();
			while (nodeCursor.Z)
			{
				VMG node = nodeCursor.HG;
				double sum = 0.0;
				RMG.S(graph, node, directed, distances);
				for (int i = 0; i != graph.SM; i++)
				{
					sum += distances[i];
				}
				closeness.Z(node, 1.0 / sum);
				nodeCursor.R();
			}
		}
	}
}
