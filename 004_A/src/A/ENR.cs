/*
 * Gives each node a closeness of one over the sum of the distances that EAR writes for it; a sum
 * of zero makes the value positive infinity. The weighted overload copies the weights into an
 * array in edge-cursor order and reads one matrix row per node, pairing rows with the node cursor
 * in step. The unweighted overload refills one shared array for each node.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	internal class ENR
	{
		public ENR()
		{
		}
		internal static void R(Graph graph, KRR closeness, BXR weights, bool directed)
		{
			double[] edgeWeights = new double[graph.LA];
			int index = 0;
			PXR edgeCursor = graph.GA();
			while (edgeCursor.Q)
			{
				edgeWeights[index] = weights.G(edgeCursor.UR);
				index++;
				edgeCursor.P();
			}
			int nodeCount = graph.RA;
			double[][] distances = (double[][])DOL.R(typeof(double), nodeCount, nodeCount);
			EAR.V(graph, directed, edgeWeights, distances);
			IRR nodeCursor = graph.CA();
			for (int row = 0; row != nodeCount; row++)
			{
				double sum = 0.0;
				for (int column = 0; column != nodeCount; column++)
				{
					sum += distances[row][column];
				}
				// Example: a row of 0, 1, 2 and 3 gives 1/6.
				closeness.Q(nodeCursor.IR, 1.0 / sum);
				nodeCursor.P();
			}
		}
		internal static void R(Graph graph, KRR closeness, bool directed)
		{
			double[] distances = new double[graph.RA];
			IRR nodeCursor = graph.CA();
			while (nodeCursor.Q)
			{
				VAR node = nodeCursor.IR;
				double sum = 0.0;
				EAR.R(graph, node, directed, distances);
				for (int i = 0; i < graph.RA; i++)
				{
					sum += distances[i];
				}
				closeness.Q(node, 1.0 / sum);
				nodeCursor.P();
			}
		}
	}
}
