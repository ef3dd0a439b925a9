using Xunit;
using zaldaNia.Algorithms;
using zaldaNia.Analysis;
using zaldaNia.Geometry;
using zaldaNia.Graph;
using zaldaNia.Layout;

namespace Algorithms.Tests
{
  /// <summary>
  /// TelriVanAdapter copies an IGraph into the algorithm graph, behind the licence check: the test
  /// puts a valid licence result where Graph's constructor reads it (internal access).
  /// </summary>
  [Collection("Licence")]
  public class TelriVanAdapterTests
  {
    [Fact]
    public void CopiesNodesAndEdgesAndMapsThemBack()
    {
      LicenseChecker.Result = new LicenseChecker.LicenseResult(LicenseChecker.LicenseStatus.Valid);

      var graph = new DefaultGraph();
      INode a = graph.CreateNode(new RectD(0, 0, 30, 30), "a");
      INode b = graph.CreateNode(new RectD(100, 0, 30, 30), "b");
      INode c = graph.CreateNode(new RectD(0, 100, 30, 30), "c");
      IEdge ab = graph.CreateEdge(a, b, "ab");
      IEdge ab2 = graph.CreateEdge(a, b, "ab2");
      IEdge bc = graph.CreateEdge(b, c, "bc");
      IEdge cc = graph.CreateEdge(c, c, "cc");

      var adapter = new TelriVanAdapter(graph);

      Assert.Equal(3, adapter.TelriVan.NodeCount);
      Assert.Equal(4, adapter.TelriVan.EdgeCount);
      foreach (INode node in graph.Nodes)
      {
        Assert.Same(node, adapter.GetOriginalNode(adapter.GetCopiedNode(node)));
      }
      foreach (IEdge edge in graph.Edges)
      {
        Edge copy = adapter.GetCopiedEdge(edge);
        Assert.Same(edge, adapter.GetOriginalEdge(copy));
        Assert.Same(adapter.GetCopiedNode(edge.GetSourceNode()), copy.Source);
        Assert.Same(adapter.GetCopiedNode(edge.GetTargetNode()), copy.Target);
      }
      Assert.NotSame(adapter.GetCopiedEdge(ab), adapter.GetCopiedEdge(ab2));
      Assert.True(adapter.GetCopiedEdge(cc).SelfLoop);

      // a mapper over the IGraph comes back as a data provider over the copy
      var weights = new DictionaryMapper<IEdge, double>();
      weights[ab] = 1.5;
      weights[bc] = 2;
      IDataProvider provider = adapter.CreateDataProvider(weights);
      Assert.Equal(1.5, provider.GetDouble(adapter.GetCopiedEdge(ab)));
      Assert.Equal(2.0, provider.GetDouble(adapter.GetCopiedEdge(bc)));
      Assert.Equal(0.0, provider.GetDouble(adapter.GetCopiedEdge(cc)));
    }

    [Fact]
    public void ReadmeExampleBehindTheLicence()
    {
      LicenseChecker.Result = new LicenseChecker.LicenseResult(LicenseChecker.LicenseStatus.Valid);
      var graph = new DefaultGraph();
      INode a = graph.CreateNode(new RectD(0, 0, 30, 30), "a");
      INode b = graph.CreateNode(new RectD(100, 0, 30, 30), "b");
      INode c = graph.CreateNode(new RectD(50, 100, 30, 30), "c");
      graph.CreateEdge(a, b);
      graph.CreateEdge(b, c);
      graph.CreateEdge(c, a);

      // a triangle has an odd cycle; without a licence the job sees an empty graph and says true
      Assert.False(new Bipartition().Run(graph).IsBipartite);
    }
  }
}
