/*
 * Scores how well a node-to-cluster index map fits a graph's edges. Factories return coverage,
 * modularity, performance, raw intra- or inter-cluster edge counts, or a weighted sum of the first
 * three (default 0.2, 0.4, 0.4). Each cluster index must lie in 0 to clusterCount - 1, since it
 * indexes the count arrays.
 */
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

namespace A
{
	internal abstract class LBS
	{
		internal abstract double F(ABE[] edges, OBE clustering, int clusterCount);
		
		internal static LBS K()
		{
			return new WeightedQuality(0.2, 0.4, 0.4);
		}
		
		internal static LBS S(double coverageWeight, double performanceWeight, double modularityWeight)
		{
			return new WeightedQuality(coverageWeight, performanceWeight, modularityWeight);
		}
		
		internal static LBS R()
		{
			return new Coverage();
		}
		
		internal static LBS T()
		{
			return new Modularity();
		}
		
		internal static LBS L()
		{
			return new InterEdgeCount();
		}
		
		internal static LBS P()
		{
			return new IntraEdgeCount();
		}
		
		internal static LBS S()
		{
			return new Performance();
		}
		
		/// <summary>
		/// Counts nodes per cluster over every node of the graph.
		/// </summary>
		internal static int[] S(Graph graph, OBE clustering, int clusterCount)
		{
			int[] result = new int[clusterCount];
			REE nodeCursor = graph.IS();
			while (nodeCursor.O)
			{
				var index = clustering.J(nodeCursor.RE);
				(result[index])++;
				nodeCursor.G();
			}
			return result;
		}
		
		/// <summary>
		/// Row 0 counts edges inside each cluster; row 1 counts crossing-edge endpoints, so one
		/// crossing edge adds 1 to both of its clusters.
		/// </summary>
		internal static double[][] S(ABE[] edges, OBE clustering, int clusterCount)
		{
			var arr = (double[][])MAC.S(typeof(double), 2, clusterCount);
			for (int i = 0; i < edges.Length; i++)
			{
				var edge = edges[i];
				var index = clustering.J(edge.O);
				var index2 = clustering.J(edge.G);
				if (index == index2)
					(arr[0][index])++;
				else
				{
					(arr[1][index])++;
					(arr[1][index2])++;
				}
			}
			return arr;
		}
		
		private class WeightedQuality : LBS
		{
			private readonly double coverageWeight;
			private readonly double performanceWeight;
			private readonly double modularityWeight;
			private readonly Coverage coverage;
			private readonly Performance performance;
			private readonly Modularity modularity;
			
			internal WeightedQuality(double coverageWeight, double performanceWeight, double modularityWeight)
			{
				this.coverageWeight = coverageWeight;
				this.performanceWeight = performanceWeight;
				this.modularityWeight = modularityWeight;
				coverage = new Coverage();
				performance = new Performance();
				modularity = new Modularity();
			}
			
			internal override double F(ABE[] edges, OBE clustering, int clusterCount)
			{
				return coverageWeight * coverage.F(edges, clustering, clusterCount) +
					performanceWeight * performance.F(edges, clustering, clusterCount) +
					modularityWeight * modularity.F(edges, clustering, clusterCount);
			}
		}
		
		private class Coverage : LBS
		{
			internal override double F(ABE[] edges, OBE clustering, int clusterCount)
			{
				if (edges.Length == 0)
					return 0.0;
				// Share of edges inside clusters, e.g. 3 of 4 gives 0.75.
				double num = P().F(edges, clustering, clusterCount);
				return num / (double)edges.Length;
			}
		}
		
		// Modularity
		private class Modularity : LBS
		{
			/// <summary>
			/// With no edges it returns -0.5. Each cluster adds intra/m and subtracts (2 * intra +
			/// inter)^2 / (4m^2). For example, one edge inside a single cluster gives 1 - 4/4 =
			/// 0.
			/// </summary>
			internal override double F(ABE[] edges, OBE clustering, int clusterCount)
			{
				if (edges.Length == 0)
					return -0.5;
				double num = 0.0;
				double[][] array = S(edges, clustering, clusterCount);
				for (int i = 0; i < clusterCount; i++)
				{
					num += array[0][i] / (double)edges.Length;
					// The cluster's degree sum: two endpoints per inner edge plus one per crossing
					// edge.
					double num2 = 2.0 * array[0][i] + array[1][i];
					num -= num2 * num2 / (4.0 * (double)edges.Length * (double)edges.Length);
				}
				return num;
			}
		}
		
		private class InterEdgeCount : LBS
		{
			internal override double F(ABE[] edges, OBE clustering, int clusterCount)
			{
				int num = 0;
				for (int i = 0; i < edges.Length; i++)
				{
					var edge = edges[i];
					var index = clustering.J(edge.O);
					var index2 = clustering.J(edge.G);
					if (index != index2)
						num++;
				}
				return num;
			}
		}
		
		private class IntraEdgeCount : LBS
		{
			internal override double F(ABE[] edges, OBE clustering, int clusterCount)
			{
				int num = 0;
				for (int i = 0; i < edges.Length; i++)
				{
					var edge = edges[i];
					var index = clustering.J(edge.O);
					var index2 = clustering.J(edge.G);
					if (index == index2)
						num++;
				}
				return num;
			}
		}
		
		private class Performance : LBS
		{
			internal override double F(ABE[] edges, OBE clustering, int clusterCount)
			{
				if (edges.Length == 0)
					return 0.0;

				// The graph is taken from the first edge's O node, so every edge is assumed to
				// belong to that graph.
				Graph graph = edges[0].O.H;
				double num2 = P().F(edges, clustering, clusterCount);
				int[] nodeDistribution = S(graph, clustering, clusterCount);
				int num3 = 0;
				for (int i = 0; i < nodeDistribution.Length; i++)
				{
					if (nodeDistribution[i] <= 0)
						continue;
					// Ordered pairs within a cluster; the 0.5 below turns them into unordered
					// pairs.
					num3 += nodeDistribution[i] * (nodeDistribution[i] - 1);
				}
				// The penalty counts crossing edges plus same-cluster pairs without an edge, i.e.
				// m - 2*intra + pairs, over n(n-1)/2 pairs. E.g. 4 nodes in two pairs, each joined
				// by one edge: -2 + 2 = 0, so 1.0.
				return 1.0 - 2.0 / ((double)graph.XE * ((double)graph.XE - 1.0)) * ((1.0 - 2.0 * num2 / (double)edges.Length) * (double)edges.Length + 0.5 * (double)num3);
			}
		}
	}
}
