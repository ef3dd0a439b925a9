/*
 * Computes closeness for every node as the reciprocal of the sum of its shortest-path distances to
 * all nodes. It uses either a weighted all-pairs distance matrix or one unweighted single-source
 * run per node. A zero sum yields positive infinity instead of a division by zero.
 */
#pragma warning disable 1591
internal static class ClosenessCentrality
{
    internal static void SetClosenessFromAllPairs(zaldaNia.Algorithms.Graph graph, zaldaNia.Algorithms.INodeMap closeness, zaldaNia.Algorithms.IDataProvider edgeCosts, bool directed)
    {
        // Costs are copied in edge-cursor order, so position k holds the cost of the k-th edge the
        // cursor yields.
        double[] costs = new double[graph.EdgeCount];
        int index = 0;
        int nodeCount;
        double[][] distances;
        zaldaNia.Algorithms.INodeCursor nodeCursor;
        zaldaNia.Algorithms.IEdgeCursor edgeCursor = graph.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
            costs[index] = edgeCosts.GetDouble(edgeCursor.Edge);
            index++;
            edgeCursor.Next();
        }
        nodeCount = graph.NodeCount;
        distances = (double[][])LangSupport.NewJaggedArray(typeof(double), nodeCount, nodeCount);
        zaldaNia.Algorithms.ShortestPaths.AllPairs(graph, directed, costs, distances);
        nodeCursor = graph.GetNodeCursor();
        // Row i of the matrix is paired with the i-th node of the cursor; a row of 0, 1, 2 sums to
        // 3 and gives closeness 1/3.
        for (int i = 0; i != nodeCount; i++)
        {
            double sum = 0d;
            for (int j = 0; j != nodeCount; j++)
            {
                sum += distances[i][j];
            }
            closeness.SetDouble(nodeCursor.Node, sum == 0d ? double.PositiveInfinity : 1d / sum);
            nodeCursor.Next();
        }
    }

    internal static void SetClosenessFromUniform(zaldaNia.Algorithms.Graph graph, zaldaNia.Algorithms.INodeMap closeness, bool directed)
    {
        double[] distances = new double[graph.NodeCount];
        zaldaNia.Algorithms.INodeCursor cursor = graph.GetNodeCursor();
        while (cursor.Ok)
        {
            zaldaNia.Algorithms.Node node = cursor.Node;
            double sum = 0d;
            zaldaNia.Algorithms.ShortestPaths.Uniform(graph, node, directed, distances, null);
            for (int i = 0; i != graph.NodeCount; i++)
            {
                sum += distances[i];
            }
            closeness.SetDouble(node, sum == 0d ? double.PositiveInfinity : 1d / sum);
            cursor.Next();
        }
    }
}
#pragma warning restore 1591
