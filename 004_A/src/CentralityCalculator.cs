/*
 * Stores at each node the reciprocal of the largest shortest-path distance from that node. The
 * weighted variant copies edge costs into an array in edge-cursor order. It then fills a
 * node-by-node distance matrix with one all-pairs run and reads row i for the cursor's i-th node.
 * The uniform variant runs one unweighted single-source search per node instead.
 */
using zaldaNia.Algorithms;

internal static class CentralityCalculator
{
	internal static void SetInverseEccentricities(Graph graph, INodeMap result, IDataProvider edgeCosts, bool directed)
	{
		double[] costs = new double[graph.EdgeCount];
		int index = 0;
		IEdgeCursor edges = graph.GetEdgeCursor();
		while (edges.Ok)
		{
			costs[index] = edgeCosts.GetDouble(edges.Edge);
			index++;
			edges.Next();
		}
		int nodeCount = graph.NodeCount;
		double[][] distances = (double[][]) LangSupport.NewJaggedArray(typeof(double), nodeCount, nodeCount);
		ShortestPaths.AllPairs(graph, directed, costs, distances);
		INodeCursor nodes = graph.GetNodeCursor();
		for (int i = 0; i != nodeCount; i++)
		{
			double maxDistance = 0.0;
			for (int j = 0; j != nodeCount; j++)
			{
				if (distances[i][j] > maxDistance)
				{
					maxDistance = distances[i][j];
				}
			}
			// If no distance in the row is above zero, as for a lone node, maxDistance stays 0.0
			// and the stored value is positive infinity.
			result.SetDouble(nodes.Node, 1.0 / maxDistance);
			nodes.Next();
		}
	}

	internal static void SetUniformInverseEccentricities(Graph graph, INodeMap result, bool directed)
	{
		double[] distances = new double[graph.NodeCount];
		INodeCursor nodes = graph.GetNodeCursor();
		while (nodes.Ok)
		{
			Node node = nodes.Node;
			double maxDistance = 0.0;
			// One distances array is reused for every source, and after each search it is scanned
			// in full.
			ShortestPaths.Uniform(graph, node, directed, distances, null);
			for (int i = 0; i != graph.NodeCount; i++)
			{
				if (distances[i] > maxDistance)
				{
					maxDistance = distances[i];
				}
			}
			result.SetDouble(node, 1.0 / maxDistance);
			nodes.Next();
		}
	}
}
