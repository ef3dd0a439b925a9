using System;
using System.Linq;
using Xunit;
using zaldaNia.Analysis;
using zaldaNia.Geometry;
using zaldaNia.Graph;

namespace Algorithms.Tests
{
  /// <summary>
  /// The structure tests of GraphStructureAnalyzer (through
  /// IGraph.GetStructureAnalyzer), TreeAnalyzer, independent sets and the three clusterings, which
  /// reach 004's GraphChecker, Trees, PlanarityTester, IndependentSets and Groups.
  /// </summary>
  public partial class AnalysisTests
  {
    [Fact]
    public void StructureTestsOfAGraph()
    {
      // a triangle a-b-c, a triangle c-d-e on the cut node c, and a pendant f
      var g = new G("ab bc ca cd de ec ef");
      var a = g.Graph.GetStructureAnalyzer();
      Assert.True(a.IsConnected());
      Assert.False(a.IsStronglyConnected());
      Assert.False(a.IsBiconnected());
      Assert.False(a.IsBipartite());
      Assert.True(a.IsPlanar());
      Assert.True(a.IsCyclic());
      Assert.False(a.IsAcyclic());
      Assert.False(a.HasSelfLoops());
      Assert.False(a.HasMultipleEdges());
      Assert.True(new G("ab bc ca").Graph.GetStructureAnalyzer().IsStronglyConnected());
      Assert.True(new G("ab bc cd da").Graph.GetStructureAnalyzer().IsBipartite());
      Assert.True(new G("ab bc ca").Graph.GetStructureAnalyzer().IsBiconnected());
      Assert.False(new G("ab c").Graph.GetStructureAnalyzer().IsConnected());
    }

    [Fact]
    public void PlanarityOfTheKuratowskiGraphs()
    {
      Assert.True(new G("ab ac ad bc bd cd").Graph.GetStructureAnalyzer().IsPlanar());
      Assert.False(new G("ab ac ad ae bc bd be cd ce de").Graph.GetStructureAnalyzer().IsPlanar());
      Assert.False(new G("ax ay az bx by bz cx cy cz").Graph.GetStructureAnalyzer().IsPlanar());
      // the cube is planar, the Petersen graph (outer cycle a..e, inner pentagram f..j) is not
      Assert.True(new G("ab bc cd da ef fg gh he ae bf cg dh").Graph.GetStructureAnalyzer().IsPlanar());
      Assert.False(new G("ab bc cd de ea fh hj jg gi if af bg ch di ej").Graph.GetStructureAnalyzer().IsPlanar());
    }

    [Fact]
    public void TreesForestsAndTopologicalOrder()
    {
      var t = new GraphStructureAnalyzer(new G("ab ac bd be cf").Graph);
      Assert.True(t.IsTree());
      Assert.True(t.IsNaryTree(2));
      Assert.False(t.IsNaryTree(1));
      Assert.True(t.IsForest());
      Assert.True(t.IsAcyclic());
      var order = Seq(t.GetTopologicalOrder());
      Assert.Equal(6, order.Length);
      foreach (string edge in new[] { "ab", "ac", "bd", "be", "cf" })
      {
        Assert.True(order.IndexOf(edge[0]) < order.IndexOf(edge[1]), edge);
      }
      var forest = new GraphStructureAnalyzer(new G("ab cd").Graph);
      Assert.False(forest.IsTree());
      Assert.True(forest.IsForest());
      // an edge against the direction: a tree only when undirected
      var undirected = new GraphStructureAnalyzer(new G("ab cb").Graph);
      Assert.False(undirected.IsTree());
      Assert.True(undirected.IsTree(false));
      var loops = new G("ab ab bb").Graph.GetStructureAnalyzer();
      Assert.True(loops.HasSelfLoops());
      Assert.True(loops.HasMultipleEdges());
    }

    [Fact]
    public void TopologicalOrderPassesOverASelfLoop()
    {
      Assert.Equal("ab", Seq(new G("ab bb").Graph.GetStructureAnalyzer().GetTopologicalOrder()));
    }

    [Fact]
    public void TreeAnalyzerAnswersTreeQueries()
    {
      var g = new G("ab ac bd be cf");
      var tree = new TreeAnalyzer(g.Graph);
      Assert.Same(g["a"], tree.GetRoot());
      Assert.Same(g["b"], tree.GetParent(g["e"]));
      Assert.Null(tree.GetParent(g["a"]));
      Assert.Equal("d e", Set(tree.GetChildren(g["b"])));
      Assert.Equal("b d e", Set(tree.GetSubtree(g["b"])));
      Assert.Equal(2, tree.GetDepth(g["f"]));
      Assert.Same(g["a"], tree.GetNearestCommonAncestor(g["d"], g["f"]));
      Assert.Same(g["b"], tree.GetNearestCommonAncestor(g["d"], g["e"]));
      Assert.Equal("d e f", Set(tree.GetLeafNodes()));
    }

    [Fact]
    public void TreeAnalyzerFindsNoCommonAncestorInTwoTrees()
    {
      var forest = new G("ab cd");
      Assert.Null(new TreeAnalyzer(forest.Graph).GetNearestCommonAncestor(forest["b"], forest["d"]));
    }

    [Fact]
    public void TreeAnalyzerRejectsNoTreeAndForeignNodes()
    {
      var dag = new G("ab ac bd cd");
      Assert.Throws<InvalidOperationException>(() => new TreeAnalyzer(dag.Graph).GetParent(dag["d"]));
      var other = new G("xy");
      Assert.Throws<ArgumentException>(() => new TreeAnalyzer(dag.Graph).GetParent(other["x"]));
    }

    [Fact]
    public void IndependentSetsColourTheGraph()
    {
      var g = new G("ab bc ca cd de ec ef");
      var sets = new IndependentSets().Run(g.Graph);
      Assert.Equal(g.Graph.Nodes.Count, sets.IndependentSets.Sum(s => s.Nodes.Count));
      foreach (var set in sets.IndependentSets)
      {
        Assert.DoesNotContain(g.Graph.Edges, e => set.Nodes.Contains(e.GetSourceNode()) && set.Nodes.Contains(e.GetTargetNode()));
      }
      // two triangles need three sets
      Assert.Equal(3, sets.IndependentSets.Count);
    }

    [Fact]
    public void BiconnectedComponentClustering()
    {
      // triangle a-b-c and square c-d-e-g share c; the cut node joins the larger component, and
      // f, reached only over the bridge e-f, is a cluster of its own
      var g = new G("ab bc ca cd de eg gc ef");
      var bcc = new BiconnectedComponentClustering().Run(g.Graph);
      Assert.Equal("a b | c d e g | f", Groups(bcc.Clusters.Select(c => c.Nodes)));
      var async = new BiconnectedComponentClustering().RunAsync(g.Graph).Result;
      Assert.Equal(Groups(bcc.Clusters.Select(c => c.Nodes)), Groups(async.Clusters.Select(c => c.Nodes)));
    }

    [Fact]
    public void HierarchicalClusteringSplitsAtTheWidestGap()
    {
      // nodes on a line at x = position; two clusters split at the widest gap
      var line = new G("ab bc cd de");
      double[] x = { 0, 1, 2, 10, 11 };
      Func<INode, double> pos = n => x["abcde".IndexOf((string)n.Tag)];
      var linkages = new[] { HierarchicalClustering.LinkageMethod.Single, HierarchicalClustering.LinkageMethod.Complete, HierarchicalClustering.LinkageMethod.Average };
      foreach (var linkage in linkages)
      {
        var h = new HierarchicalClustering { ClusterCount = 2, Linkage = linkage, Metric = (p, q) => Math.Abs(pos(p) - pos(q)) }.Run(line.Graph);
        Assert.Equal("a b c | d e", Groups(h.Clusters.Select(c => c.Nodes)));
        Assert.Equal(5, h.DendrogramRoot.ClusterNodes.Count);
      }
    }

    [Fact]
    public void HierarchicalClusteringLinksSingleByTheNearestAndCompleteByTheFarthestPair()
    {
      var line = new G("ab bc cd de");
      double[] x = { 0, 1, 3, 6.5, 11 };
      Func<INode, double> pos = n => x["abcde".IndexOf((string)n.Tag)];
      var cases = new[] { (HierarchicalClustering.LinkageMethod.Single, "a b c d | e"), (HierarchicalClustering.LinkageMethod.Complete, "a b c | d e") };
      foreach (var (linkage, clusters) in cases)
      {
        var h = new HierarchicalClustering { ClusterCount = 2, Linkage = linkage, Metric = (p, q) => Math.Abs(pos(p) - pos(q)) }.Run(line.Graph);
        Assert.Equal(clusters, Groups(h.Clusters.Select(c => c.Nodes)));
      }
    }

    [Fact]
    public void HierarchicalClusteringCutsEqualMergesIntoTheGivenCount()
    {
      // nine nodes all at distance 1: every merge has the same dissimilarity
      var g = new G("a b c d e f g h i");
      var h = new HierarchicalClustering { ClusterCount = 5, Metric = (p, q) => p == q ? 0 : 1 }.Run(g.Graph);
      Assert.Equal(5, h.Clusters.Count());
      Assert.Equal(9, h.Clusters.Sum(c => c.Nodes.Count()));
    }

    [Fact]
    public void HierarchicalClusteringPutsEveryLeafOnLevelZero()
    {
      // three nodes give two merges on levels 1 and 2 above the leaves
      var g = new G("ab bc");
      double[] x = { 0, 1, 3 };
      Func<INode, double> pos = n => x["abc".IndexOf((string)n.Tag)];
      var h = new HierarchicalClustering { ClusterCount = 2, Metric = (p, q) => Math.Abs(pos(p) - pos(q)) }.Run(g.Graph);
      Assert.Equal(new[] { 0, 0, 0 }, g.Graph.Nodes.Select(n => h.GetDendrogramNode(n).Level));
      Assert.Equal(2, h.DendrogramRoot.Level);
    }

    [Fact]
    public void AverageLinkageKeepsTheWholeAverageDistance()
    {
      var g = new G("ab");
      var h = new HierarchicalClustering { Cutoff = 0.75, Linkage = HierarchicalClustering.LinkageMethod.Average, Metric = (p, q) => p == q ? 0 : 1 }.Run(g.Graph);
      Assert.Equal(1, h.DendrogramRoot.DissimilarityValue);
      Assert.Equal("a | b", Groups(h.Clusters.Select(c => c.Nodes)));
    }

    [Fact]
    public void EdgeBetweennessClusteringCutsAPathInTheMiddle()
    {
      // a-b-c-d: two clusters {a, b}, {c, d} have modularity 1/6, one cluster 0
      zaldaNia.Algorithms.LicenseChecker.Result = new zaldaNia.Algorithms.LicenseChecker.LicenseResult(zaldaNia.Algorithms.LicenseChecker.LicenseStatus.Valid);
      var graph = new zaldaNia.Algorithms.Graph();
      var n = new[] { graph.CreateNode(), graph.CreateNode(), graph.CreateNode(), graph.CreateNode() };
      for (int i = 0; i < 3; i++)
      {
        graph.CreateEdge(n[i], n[i + 1]);
      }
      Assert.Equal(2, zaldaNia.Algorithms.Groups.EdgeBetweennessClustering(graph, graph.CreateNodeMap(), false, 1, 4, null));
    }

    [Fact]
    public void FastEdgeBetweennessClusteringSplitsARingOfTrianglesIntoTheTriangles()
    {
      // three triangles in a ring, each joined to the next by two edges; ratio 0.1 is the local mode
      zaldaNia.Algorithms.LicenseChecker.Result = new zaldaNia.Algorithms.LicenseChecker.LicenseResult(zaldaNia.Algorithms.LicenseChecker.LicenseStatus.Valid);
      var graph = new zaldaNia.Algorithms.Graph();
      var n = Enumerable.Range(0, 9).Select(i => graph.CreateNode()).ToArray();
      for (int t = 0; t < 9; t += 3)
      {
        graph.CreateEdge(n[t], n[t + 1]);
        graph.CreateEdge(n[t], n[t + 2]);
        graph.CreateEdge(n[t + 1], n[t + 2]);
      }
      for (int t = 0; t < 9; t += 3)
      {
        graph.CreateEdge(n[t], n[(t + 5) % 9]);
        graph.CreateEdge(n[t + 1], n[(t + 4) % 9]);
      }
      var ids = graph.CreateNodeMap();
      Assert.Equal(3, zaldaNia.Algorithms.Groups.EdgeBetweennessClustering(graph, ids, 0.1, 1, 9, false));
      Assert.Equal(3, n.Select(ids.GetInt).Distinct().Count());
      for (int i = 0; i < 9; i++)
      {
        Assert.Equal(ids.GetInt(n[i - i % 3]), ids.GetInt(n[i]));
      }
    }

    [Fact]
    public void KMeansClusteringGroupsNearNodes()
    {
      var g = new G("ab bc cd de");
      double[] x = { 0, 10, 20, 500, 510 };
      foreach (string n in new[] { "a", "b", "c", "d", "e" })
      {
        g.Graph.SetNodeLayout(g[n], new RectD(x["abcde".IndexOf(n)], 0, 30, 30));
      }
      var k = new KMeansClustering { K = 2 }.Run(g.Graph);
      Assert.Equal("a b c | d e", Groups(k.Clusters.Select(c => c.Nodes)));
      Assert.Throws<ArgumentException>(() => new KMeansClustering { K = 0 });
    }
  }
}
