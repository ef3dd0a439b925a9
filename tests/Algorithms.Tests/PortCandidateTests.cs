using System.Collections.Generic;
using Xunit;
using zaldaNia.Algorithms;
using zaldaNia.Geometry;
using zaldaNia.Graph;
using zaldaNia.Layout;
using zaldaNia.Layout.Hierarchic;
using zaldaNia.Layout.Orthogonal;
using static Algorithms.Tests.HierarchicLayoutTests;

namespace Algorithms.Tests
{

  /// <summary>
  /// PartitionLayoutData hands its port constraints and port candidates to a layout
  /// that reads them (HierarchicLayout), behind the licence check.
  /// </summary>
  [Collection("Licence")]
  public class PortCandidateTests : System.IDisposable
  {
    public PortCandidateTests()
    {
      LicenseChecker.Result = new LicenseChecker.LicenseResult(LicenseChecker.LicenseStatus.Valid);
    }

    public void Dispose()
    {
      LicenseChecker.Result = null;
    }

    [Fact]
    public void PartitionLayoutDataPortConstraintsAndCandidatesReachTheLayout()
    {
      var graph = new DefaultGraph();
      INode a = graph.CreateNode(new RectD(0, 0, 30, 30));
      INode b = graph.CreateNode(new RectD(100, 0, 30, 30));
      IEdge ab = graph.CreateEdge(a, b);

      // the source end by a constraint, the target end by a candidate: both sides against the flow
      var partition = new PartitionLayoutData();
      partition.SourcePortConstraints.Mapper[ab] = PortConstraint.Create(PortSide.West);
      partition.TargetPortCandidates.Mapper[ab] = new List<PortCandidate> { PortCandidate.CreateCandidate(PortDirections.East) };

      LayoutGraphAdapter.ApplyLayout(graph, new HierarchicLayout { OrthogonalRouting = true }, partition);

      Assert.Equal(a.Layout.X, ab.SourcePort.GetLocation().X, 6);
      Assert.Equal(b.Layout.X + b.Layout.Width, ab.TargetPort.GetLocation().X, 6);
    }
      [Fact]
    public void CompactOrthogonalLayoutRoutesEveryEdgeOrthogonally()
    {
      var graph = new DefaultGraph();
      var nodes = new List<INode>();
      for (int i = 0; i < 8; i++) nodes.Add(graph.CreateNode(new RectD(i * 5, i * 3, 30, 30)));
      // two squares joined by one edge, so the partition finder has parts to place and an edge between them
      for (int i = 0; i < 4; i++)
      {
        graph.CreateEdge(nodes[i], nodes[(i + 1) % 4]);
        graph.CreateEdge(nodes[4 + i], nodes[4 + (i + 1) % 4]);
      }
      graph.CreateEdge(nodes[0], nodes[4]);

      LayoutGraphAdapter.ApplyLayout(graph, new CompactOrthogonalLayout());

      foreach (IEdge edge in graph.Edges)
      {
        AssertOrthogonal(edge);
      }
      AssertNoOverlaps(graph);
    }
      [Fact]
    public void CompactOrthogonalLayoutPacksThePartsTowardTheAspectRatio()
    {
      RectD Bounds(double aspectRatio)
      {
        var graph = new DefaultGraph();
        // nine separate triangles: the parts the placer arranges on its grid
        for (int i = 0; i < 9; i++)
        {
          INode a = graph.CreateNode(new RectD(0, 0, 30, 30));
          INode b = graph.CreateNode(new RectD(0, 0, 30, 30));
          INode c = graph.CreateNode(new RectD(0, 0, 30, 30));
          graph.CreateEdge(a, b);
          graph.CreateEdge(b, c);
          graph.CreateEdge(c, a);
        }
        LayoutGraphAdapter.ApplyLayout(graph, new CompactOrthogonalLayout { AspectRatio = aspectRatio });
        double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
        foreach (INode node in graph.Nodes)
        {
          minX = System.Math.Min(minX, node.Layout.X);
          minY = System.Math.Min(minY, node.Layout.Y);
          maxX = System.Math.Max(maxX, node.Layout.X + node.Layout.Width);
          maxY = System.Math.Max(maxY, node.Layout.Y + node.Layout.Height);
        }
        return new RectD(minX, minY, maxX - minX, maxY - minY);
      }

      RectD wide = Bounds(5);
      RectD tall = Bounds(0.2);
      Assert.True(wide.Width > wide.Height, wide.ToString());
      Assert.True(tall.Height > tall.Width, tall.ToString());
      Assert.Throws<System.ArgumentException>(() => new CompactOrthogonalLayout { GridSpacing = 0 });
    }

    [Fact]
    public void PortCandidateSetRemoveLowersTheConnectionCount()
    {
      var set = new PortCandidateSet();
      set.Add(PortCandidate.CreateCandidate(PortDirections.East), 2);
      set.Add(PortCandidate.CreateCandidate(PortDirections.West), 3);
      IEnumerator<object> entries = set.Entries;
      entries.MoveNext();
      set.Remove((PortCandidateSet.IEntry)entries.Current);
      Assert.Equal(3, set.ConnectionCount);
    }
  }
}
