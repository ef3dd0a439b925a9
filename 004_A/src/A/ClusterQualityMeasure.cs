// Type: A.ClusterQualityMeasure
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
  internal abstract class ClusterQualityMeasure
  {
    protected ClusterQualityMeasure()
    {
    }

    internal static ClusterQualityMeasure CreateDefault()
    {
      // Default weights 0.2, 0.4 and 0.4 add up to 1. CreateWeighted does not rescale its weights,
      // so the caller sets the scale of the result.
      return new ClusterQualityMeasure.WeightedMeasure(0.2, 0.4, 0.4);
    }

    internal static ClusterQualityMeasure CreateWeighted(double coverageWeight, double performanceWeight, double modularityWeight)
    {
      return new ClusterQualityMeasure.WeightedMeasure(coverageWeight, performanceWeight, modularityWeight);
    }

    internal static ClusterQualityMeasure CreateCoverage()
    {
      return new ClusterQualityMeasure.CoverageMeasure();
    }

    internal static ClusterQualityMeasure CreateModularity()
    {
      return new ClusterQualityMeasure.ModularityMeasure();
    }

    internal static ClusterQualityMeasure CreateInterClusterEdgeCount()
    {
      return new ClusterQualityMeasure.InterClusterEdgeCountMeasure();
    }

    internal static ClusterQualityMeasure CreateIntraClusterEdgeCount()
    {
      return new ClusterQualityMeasure.IntraClusterEdgeCountMeasure();
    }

    internal static ClusterQualityMeasure CreatePerformance()
    {
      return new ClusterQualityMeasure.PerformanceMeasure();
    }

    internal abstract double Evaluate(WIQ[] edges, MQQ clusterIds, int clusterCount);

    /// <summary>
    /// Counts, per cluster index, how many items the graph's cursor yields with that index in
    /// clusterIds. Every index clusterIds returns must lie in 0..clusterCount-1, or the increment
    /// throws IndexOutOfRangeException.
    /// </summary>
    internal static int[] GetClusterSizes(Graph graph, MQQ clusterIds, int clusterCount)
    {
      int[] sizes = new int[clusterCount];
      LQQ lqq = graph.OD();
      while (lqq.V)
      {
        ++sizes[clusterIds.U(lqq.SQ)];
        lqq.J();
      }
      return sizes;
    }

    /// <summary>
    /// Row 0 counts, per cluster, the edges whose two ends share that cluster. Row 1 counts cut
    /// edges, adding one to the cluster at each end, so row 1 sums to twice the number of cut
    /// edges. Example: a and b in cluster 0, c in cluster 1, edges a-b and b-c give row 0 = [1, 0]
    /// and row 1 = [1, 1].
    /// </summary>
    internal static double[][] GetEdgeCountsPerCluster(WIQ[] edges, MQQ clusterIds, int clusterCount)
    {
      double[][] counts = (double[][]) YEM.I(typeof (double), 2, clusterCount);
      int index = 0;
      while (index < edges.Length)
      {
        WIQ edge = edges[index];
        int cluster = clusterIds.U(edge.V);
        if (cluster == clusterIds.U(edge.J))
        {
          ++counts[0][cluster];
        }
        else
        {
          ++counts[1][clusterIds.U(edge.V)];
          ++counts[1][clusterIds.U(edge.J)];
        }
        ++index;
      }
      return counts;
    }

    private class WeightedMeasure : ClusterQualityMeasure
    {
      private readonly double coverageWeight;
      private readonly double performanceWeight;
      private readonly double modularityWeight;
      private readonly ClusterQualityMeasure.CoverageMeasure coverage;
      private readonly ClusterQualityMeasure.PerformanceMeasure performance;
      private readonly ClusterQualityMeasure.ModularityMeasure modularity;

      internal WeightedMeasure(double coverageWeight, double performanceWeight, double modularityWeight)
      {
        this.coverageWeight = coverageWeight;
        this.performanceWeight = performanceWeight;
        this.modularityWeight = modularityWeight;
        this.coverage = new ClusterQualityMeasure.CoverageMeasure();
        this.performance = new ClusterQualityMeasure.PerformanceMeasure();
        this.modularity = new ClusterQualityMeasure.ModularityMeasure();
      }

      /// <summary>
      /// Evaluates the three sub-measures independently and adds them with the stored weights. On
      /// an empty edge array coverage and performance give 0 and modularity gives -0.5, so the
      /// default weights return 0.4 * -0.5 = -0.2.
      /// </summary>
      internal override double Evaluate(WIQ[] edges, MQQ clusterIds, int clusterCount)
      {
        return this.coverageWeight * this.coverage.Evaluate(edges, clusterIds, clusterCount) + this.performanceWeight * this.performance.Evaluate(edges, clusterIds, clusterCount) + this.modularityWeight * this.modularity.Evaluate(edges, clusterIds, clusterCount);
      }
    }

    private class CoverageMeasure : ClusterQualityMeasure
    {
      internal override double Evaluate(WIQ[] edges, MQQ clusterIds, int clusterCount)
      {
        // Coverage is the share of edges inside a cluster, from 0 to 1; the empty check keeps it
        // from dividing by zero. Example: 3 of 4 edges inside clusters gives 0.75.
        if (edges.Length == 0)
          return 0.0;
        return ClusterQualityMeasure.CreateIntraClusterEdgeCount().Evaluate(edges, clusterIds, clusterCount) / (double) edges.Length;
      }
    }

    /// <summary>
    /// Modularity Q = sum over clusters of (e_c/m - (d_c/2m)^2), where d_c = 2*e_c + cut edges;
    /// since row 0 counts each inner edge once, it is doubled for the degree, and the 4m^2 divisor
    /// uses that.
    /// </summary>
    private class ModularityMeasure : ClusterQualityMeasure
    {
      internal override double Evaluate(WIQ[] edges, MQQ clusterIds, int clusterCount)
      {
        // Every term below divides by the edge count, so with no edges a fixed -0.5 is returned
        // instead.
        if (edges.Length == 0)
          return -0.5;
        double modularity = 0.0;
        double[][] edgeCounts = ClusterQualityMeasure.GetEdgeCountsPerCluster(edges, clusterIds, clusterCount);
        for (int index = 0; index < clusterCount; ++index)
        {
          modularity += edgeCounts[0][index] / (double) edges.Length;
          double degree = 2.0 * edgeCounts[0][index] + edgeCounts[1][index];
          // Example: m = 4, one cluster with 3 inner and 1 cut edge gives 3/4 - 49/64 = -1/64 from
          // that cluster.
          modularity -= degree * degree / (4.0 * (double) edges.Length * (double) edges.Length);
        }
        return modularity;
      }
    }

    private class InterClusterEdgeCountMeasure : ClusterQualityMeasure
    {
      /// <summary>
      /// Counts edges whose two ends get different values from clusterIds and returns the count as
      /// a double to fit Evaluate.
      /// </summary>
      internal override double Evaluate(WIQ[] edges, MQQ clusterIds, int clusterCount)
      {
        int count = 0;
        int index = 0;
        while (index < edges.Length)
        {
          WIQ edge = edges[index];
          if (clusterIds.U(edge.V) != clusterIds.U(edge.J))
            ++count;
          ++index;
        }
        return (double) count;
      }
    }

    private class IntraClusterEdgeCountMeasure : ClusterQualityMeasure
    {
      /// <summary>
      /// Counts edges whose two ends get the same value from clusterIds. CoverageMeasure and
      /// PerformanceMeasure each build a fresh instance of this on every call.
      /// </summary>
      internal override double Evaluate(WIQ[] edges, MQQ clusterIds, int clusterCount)
      {
        int count = 0;
        int index = 0;
        while (index < edges.Length)
        {
          WIQ edge = edges[index];
          if (clusterIds.U(edge.V) == clusterIds.U(edge.J))
            ++count;
          ++index;
        }
        return (double) count;
      }
    }

    private class PerformanceMeasure : ClusterQualityMeasure
    {
      internal override double Evaluate(WIQ[] edges, MQQ clusterIds, int clusterCount)
      {
        if (edges.Length == 0)
          return 0.0;
        // The graph is taken from the first edge and then used for the whole array.
        Graph graph = edges[0].V.W;
        double intraClusterEdges = ClusterQualityMeasure.CreateIntraClusterEdgeCount().Evaluate(edges, clusterIds, clusterCount);
        int[] clusterSizes = ClusterQualityMeasure.GetClusterSizes(graph, clusterIds, clusterCount);
        int pairCount = 0;
        // Sums s*(s-1) over cluster sizes, which counts each same-cluster node pair twice; the 0.5
        // below halves it.
        for (int index = 0; index < clusterSizes.Length; ++index)
        {
          if (clusterSizes[index] > 0)
            pairCount += clusterSizes[index] * (clusterSizes[index] - 1);
        }
        // (1 - 2*intra/m)*m equals inter - intra, so the result is 1 - (inter - intra + samePairs)
        // / (n(n-1)/2) with n = graph.YQ. Example: n = 4, two clusters of 2, 2 inner edges and 1
        // cut edge give samePairs 2 and inter - intra = -1, so 1 - 1/6 = 5/6.
        return 1.0 - 2.0 / ((double) graph.YQ * ((double) graph.YQ - 1.0)) * ((1.0 - 2.0 * intraClusterEdges / (double) edges.Length) * (double) edges.Length + 0.5 * (double) pairCount);
      }
    }
  }
}
