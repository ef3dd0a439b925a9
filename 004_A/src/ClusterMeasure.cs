/*
 * Scores how well an assignment of nodes to clusters fits a set of edges. Each score comes from
 * the Evaluate method of a nested subclass, which reads each node's cluster id from the data
 * provider. The factory methods return these subclasses, and the combined measure owns one
 * instance each of three others and adds up their weighted results. Two static helpers count nodes
 * and edges per cluster for the measures that need them. Every cluster id read must lie between 0
 * and clusterCount - 1, because the helpers index arrays of that length.
 */
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;

internal abstract class ClusterMeasure
{
	/// <summary>
	/// Adds the intra-ratio, pair-count and modularity scores, each times its weight. The weights
	/// are not normalised; the default 0.2/0.4/0.4 sums to 1, so it gives a weighted average.
	/// </summary>
	private class WeightedCombinedMeasure : ClusterMeasure
	{
		private readonly double intraRatioWeight;

		private readonly double pairCountWeight;

		private readonly double modularityWeight;

		private readonly ClusterMeasure.IntraRatioMeasure intraRatio;

		private readonly ClusterMeasure.PairCountMeasure pairCount;

		private readonly ClusterMeasure.ModularityMeasure modularity;

		internal WeightedCombinedMeasure(double intraRatioWeight, double pairCountWeight, double modularityWeight)
		{
			this.intraRatioWeight = intraRatioWeight;
			this.pairCountWeight = pairCountWeight;
			this.modularityWeight = modularityWeight;
			intraRatio = new ClusterMeasure.IntraRatioMeasure();
			pairCount = new ClusterMeasure.PairCountMeasure();
			modularity = new ClusterMeasure.ModularityMeasure();
		}

		internal override double Evaluate(zaldaNia.Algorithms.Edge[] edges, IDataProvider clusterIds, int clusterCount)
		{
			return intraRatioWeight * intraRatio.Evaluate(edges, clusterIds, clusterCount) + pairCountWeight * pairCount.Evaluate(edges, clusterIds, clusterCount) + modularityWeight * modularity.Evaluate(edges, clusterIds, clusterCount);
		}
	}

	/// <summary>
	/// Share of edges whose two ends lie in the same cluster; for example, 2 intra edges out of 3
	/// give 0.667.
	/// </summary>
	private class IntraRatioMeasure : ClusterMeasure
	{
		internal override double Evaluate(zaldaNia.Algorithms.Edge[] edges, IDataProvider clusterIds, int clusterCount)
		{
			if (edges.Length == 0)
			{
				return 0d;
			}
			return ClusterMeasure.CreateIntraEdgeCount().Evaluate(edges, clusterIds, clusterCount) / edges.Length;
		}
	}

	private class InterClusterEdgeCount : ClusterMeasure
	{
		internal override double Evaluate(zaldaNia.Algorithms.Edge[] edges, IDataProvider clusterIds, int clusterCount)
		{
			int num = 0;
			for (int i = 0; i < edges.Length; i++)
			{
				zaldaNia.Algorithms.Edge edge = edges[i];
				if (clusterIds.GetInt(edge.Source) != clusterIds.GetInt(edge.Target))
				{
					num++;
				}
			}
			return num;
		}
	}

	private class ModularityMeasure : ClusterMeasure
	{
		/// <summary>
		/// Row 0 holds the intra-cluster edge counts and row 1 the inter-cluster edge endpoints per
		/// cluster. Twice row 0 plus row 1 is the cluster's degree, so each cluster subtracts
		/// (degree/2m)^2.
		/// </summary>
		internal override double Evaluate(zaldaNia.Algorithms.Edge[] edges, IDataProvider clusterIds, int clusterCount)
		{
			if (edges.Length == 0)
			{
				return -0.5;
			}
			double num = 0.0;
			double[][] array = ClusterMeasure.BuildEdgeClusterMatrix(edges, clusterIds, clusterCount);
			// Example: two clusters and three edges, one inside each cluster and one between them.
			// Both rows are [1,1], so each cluster adds 1/3 - 3*3/36 = 1/12 and the total is 1/6.
			for (int i = 0; i < clusterCount; i++)
			{
				num += array[0][i] / edges.Length;
				double num2 = 2.0 * array[0][i] + array[1][i];
				num -= num2 * num2 / (4.0 * edges.Length * edges.Length);
			}
			return num;
		}
	}

	private class IntraClusterEdgeCount : ClusterMeasure
	{
		internal override double Evaluate(zaldaNia.Algorithms.Edge[] edges, IDataProvider clusterIds, int clusterCount)
		{
			int num = 0;
			for (int i = 0; i < edges.Length; i++)
			{
				zaldaNia.Algorithms.Edge edge = edges[i];
				if (clusterIds.GetInt(edge.Source) == clusterIds.GetInt(edge.Target))
				{
					num++;
				}
			}
			return num;
		}
	}

	/// <summary>
	/// Share of node pairs on which edges and clusters agree: a pair agrees if it is joined and
	/// shares a cluster, or is not joined and is split. The node count comes from the graph of the
	/// first edge.
	/// </summary>
	private class PairCountMeasure : ClusterMeasure
	{
		internal override double Evaluate(zaldaNia.Algorithms.Edge[] edges, IDataProvider clusterIds, int clusterCount)
		{
			if (edges.Length == 0)
			{
				return 0d;
			}
			zaldaNia.Algorithms.Graph graph = edges[0].Source.Graph;
			double num = ClusterMeasure.CreateIntraEdgeCount().Evaluate(edges, clusterIds, clusterCount);
			int[] array = ClusterMeasure.CountNodesPerCluster(graph, clusterIds, clusterCount);
			// Sums n*(n-1) over the clusters, which counts each pair inside a cluster twice.
			int num2 = 0;
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i] > 0)
				{
					num2 += array[i] * (array[i] - 1);
				}
			}
			// The bracket reduces to m - 2*intra + num2/2, the number of disagreeing pairs when no
			// two edges join the same pair. Example: four nodes in two clusters of two, with 2
			// intra edges and 1 between them, gives 3 - 4 + 2 = 1 and 1 - 2/12 = 5/6.
			return 1.0 - 2.0 / (graph.N * (graph.N - 1)) * ((1.0 - 2.0 * num / edges.Length) * edges.Length + 0.5 * num2);
		}
	}

	internal abstract double Evaluate(zaldaNia.Algorithms.Edge[] edges, IDataProvider clusterIds, int clusterCount);

	internal static ClusterMeasure CreateDefault()
	{
		return new ClusterMeasure.WeightedCombinedMeasure(0.2, 0.4, 0.4);
	}

	internal static ClusterMeasure CreateWeighted(double intraRatioWeight, double pairCountWeight, double modularityWeight)
	{
		return new ClusterMeasure.WeightedCombinedMeasure(intraRatioWeight, pairCountWeight, modularityWeight);
	}

	internal static ClusterMeasure CreateIntraRatio()
	{
		return new ClusterMeasure.IntraRatioMeasure();
	}

	internal static ClusterMeasure CreateModularity()
	{
		return new ClusterMeasure.ModularityMeasure();
	}

	internal static ClusterMeasure CreateInterEdgeCount()
	{
		return new ClusterMeasure.InterClusterEdgeCount();
	}

	internal static ClusterMeasure CreateIntraEdgeCount()
	{
		return new ClusterMeasure.IntraClusterEdgeCount();
	}

	internal static ClusterMeasure CreatePairCount()
	{
		return new ClusterMeasure.PairCountMeasure();
	}

	/// <summary>
	/// Counts every node of the graph under its cluster id; an id outside 0 to clusterCount - 1
	/// fails the array index.
	/// </summary>
	internal static int[] CountNodesPerCluster(zaldaNia.Algorithms.Graph graph, IDataProvider clusterIds, int clusterCount)
	{
		int[] array = new int[clusterCount];
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			array[clusterIds.GetInt(nodeCursor.Node)]++;
			nodeCursor.Next();
		}
		return array;
	}

	/// <summary>
	/// A crossing edge adds one to row 1 under the cluster of each end, so it counts twice in that
	/// row, once per cluster.
	/// </summary>
	internal static double[][] BuildEdgeClusterMatrix(zaldaNia.Algorithms.Edge[] edges, IDataProvider clusterIds, int clusterCount)
	{
		double[][] array = (double[][])LangSupport.NewJaggedArray(typeof(double), 2, clusterCount);
		for (int i = 0; i < edges.Length; i++)
		{
			zaldaNia.Algorithms.Edge edge = edges[i];
			if (clusterIds.GetInt(edge.Source) == clusterIds.GetInt(edge.Target))
			{
				double[] array2 = array[0];
				int num = clusterIds.GetInt(edge.Source);
				array2[num]++;
			}
			else
			{
				double[] array3 = array[1];
				int num2 = clusterIds.GetInt(edge.Source);
				array3[num2]++;
				double[] array4 = array[1];
				int num3 = clusterIds.GetInt(edge.Target);
				array4[num3]++;
			}
		}
		return array;
	}

	protected ClusterMeasure()
	{
	}
}
