using System.Collections.Generic;
using System.Linq;
using zaldaNia.Algorithms;
using Xunit;
using zaldaNia.Geometry;
using zaldaNia.Graph;
using zaldaNia.Graph.LabelModels;
using zaldaNia.Layout;
using zaldaNia.Layout.Router;
using zaldaNia.Layout.Router.Polyline;
using static Algorithms.Tests.HierarchicLayoutTests;

namespace Algorithms.Tests
{

  /// <summary>The polyline EdgeRouter through LayoutGraphAdapter.ApplyLayout, behind the licence check.</summary>
  [Collection("Licence")]
  public class PolylineEdgeRouterTests : System.IDisposable
  {
    public PolylineEdgeRouterTests()
    {
      LicenseChecker.Result = new LicenseChecker.LicenseResult(LicenseChecker.LicenseStatus.Valid);
    }

    public void Dispose()
    {
      LicenseChecker.Result = null;
    }

    // Whether the segment p-q passes through the inside of r (Liang-Barsky clipping).
    private static bool Crosses(PointD p, PointD q, RectD r)
    {
      double t0 = 0, t1 = 1, dx = q.X - p.X, dy = q.Y - p.Y;
      double[] pp = { -dx, dx, -dy, dy };
      double[] qq = { p.X - r.X, r.X + r.Width - p.X, p.Y - r.Y, r.Y + r.Height - p.Y };
      for (int i = 0; i < 4; i++)
      {
        if (pp[i] == 0) { if (qq[i] <= 0) return false; continue; }
        double t = qq[i] / pp[i];
        if (pp[i] < 0) t0 = System.Math.Max(t0, t); else t1 = System.Math.Min(t1, t);
      }
      return t1 - t0 > 1e-9;
    }

    [Fact]
    public void AnEdgeIsRoutedAroundTheNodeInItsWay()
    {
      var graph = new DefaultGraph();
      INode a = graph.CreateNode(new RectD(0, 0, 30, 30));
      INode b = graph.CreateNode(new RectD(300, 0, 30, 30));
      INode blocker = graph.CreateNode(new RectD(130, -40, 60, 110));
      IEdge ab = graph.CreateEdge(a, b);

      LayoutGraphAdapter.ApplyLayout(graph, new EdgeRouter(), new PolylineEdgeRouterData());

      List<PointD> path = Path(ab);
      Assert.True(path.Count > 2);
      for (int i = 0; i + 1 < path.Count; i++)
      {
        Assert.False(Crosses(path[i], path[i + 1], blocker.Layout.ToRectD()));
      }
    }

    [Fact]
    public void TheDetourKeepsTheMinimumNodeToEdgeDistance()
    {
      var graph = new DefaultGraph();
      INode a = graph.CreateNode(new RectD(0, 0, 30, 30));
      INode b = graph.CreateNode(new RectD(300, 0, 30, 30));
      INode blocker = graph.CreateNode(new RectD(130, -40, 60, 110));
      IEdge ab = graph.CreateEdge(a, b);

      LayoutGraphAdapter.ApplyLayout(graph, new EdgeRouter { MinimumNodeToEdgeDistance = 15 }, new PolylineEdgeRouterData());

      // the blocker grown by the distance (less rounding) is still not crossed
      RectD band = new RectD(130 - 14.9, -40 - 14.9, 60 + 29.8, 110 + 29.8);
      List<PointD> path = Path(ab);
      for (int i = 0; i + 1 < path.Count; i++)
      {
        Assert.False(Crosses(path[i], path[i + 1], band));
      }
    }

    [Fact]
    public void NodeLabelsAreAvoidedOnlyWhenConsidered()
    {
      var graph = new DefaultGraph();
      INode a = graph.CreateNode(new RectD(0, 0, 30, 30));
      INode b = graph.CreateNode(new RectD(300, 0, 30, 30));
      INode c = graph.CreateNode(new RectD(140, -200, 40, 20));
      // c's label hangs far below c, across the straight line from a to b
      ILabel label = graph.AddLabel(c, "c", FreeLabelModel.Instance.CreateParameter(new PointD(0, 205)), new SizeD(40, 40));
      IEdge ab = graph.CreateEdge(a, b);
      RectD labelBounds = label.GetLayout().GetBounds();

      LayoutGraphAdapter.ApplyLayout(graph, new EdgeRouter(), new PolylineEdgeRouterData());
      List<PointD> straight = Path(ab);
      LayoutGraphAdapter.ApplyLayout(graph, new EdgeRouter { ConsiderNodeLabels = true }, new PolylineEdgeRouterData());
      List<PointD> detour = Path(ab);

      Assert.Equal(2, straight.Count);
      Assert.True(Crosses(straight[0], straight[1], labelBounds));
      for (int i = 0; i + 1 < detour.Count; i++)
      {
        Assert.False(Crosses(detour[i], detour[i + 1], labelBounds));
      }
    }

    [Fact]
    public void PortConstraintsChooseTheSidesTheEdgeLeavesAndEntersBy()
    {
      var graph = new DefaultGraph();
      INode a = graph.CreateNode(new RectD(0, 0, 30, 30));
      INode b = graph.CreateNode(new RectD(300, 0, 30, 30));
      IEdge ab = graph.CreateEdge(a, b);
      var data = new PolylineEdgeRouterData();
      data.SourcePortConstraints.Mapper[ab] = PortConstraint.Create(PortSide.North);
      data.TargetPortConstraints.Mapper[ab] = PortConstraint.Create(PortSide.South);

      LayoutGraphAdapter.ApplyLayout(graph, new EdgeRouter(), data);

      List<PointD> path = Path(ab);
      // out of a's top border upwards, into b's bottom border upwards
      Assert.Equal(0, path[0].Y, 6);
      Assert.True(path[1].Y < 0);
      Assert.Equal(30, path[path.Count - 1].Y, 6);
      Assert.True(path[path.Count - 2].Y > 30);
    }

    [Fact]
    public void OnlyTheAffectedEdgesAreRouted()
    {
      var graph = new DefaultGraph();
      INode a = graph.CreateNode(new RectD(0, 0, 30, 30));
      INode b = graph.CreateNode(new RectD(300, 0, 30, 30));
      graph.CreateNode(new RectD(130, -40, 60, 110));
      INode c = graph.CreateNode(new RectD(0, 200, 30, 30));
      INode d = graph.CreateNode(new RectD(300, 200, 30, 30));
      IEdge ab = graph.CreateEdge(a, b);
      IEdge cd = graph.CreateEdge(c, d);
      graph.AddBend(cd, new PointD(15, 300), 0);
      graph.AddBend(cd, new PointD(315, 300), 1);

      var router = new EdgeRouter { Scope = Scope.RouteAffectedEdges };
      var data = new PolylineEdgeRouterData();
      data.AffectedEdges.Item = ab;
      LayoutGraphAdapter.ApplyLayout(graph, router, data);

      Assert.True(ab.Bends.Count > 0);
      Assert.Equal(new[] { new PointD(15, 300), new PointD(315, 300) },
                   cd.Bends.Select(p => new PointD(p.Location.X, p.Location.Y)).ToArray());
    }

    [Fact]
    public void DetourShorteningKeepsSegmentsThatDoNotCross()
    {
      // the vertical segment x = 0 ends at y = 50, above the horizontal one at y = 100
      var graph = new DefaultLayoutGraph();
      Node a = graph.CreateNode(), b = graph.CreateNode();
      graph.SetCenter(a, 0, 0);
      graph.SetCenter(b, 100, 100);
      Edge e = graph.CreateEdge(a, b);
      var bends = new[] { new zaldaNia.Algorithms.Geometry.YPoint(0, 50), new zaldaNia.Algorithms.Geometry.YPoint(-50, 100) };
      graph.SetPath(e, new YList(new object[] { new zaldaNia.Algorithms.Geometry.YPoint(0, 0), bends[0], bends[1], new zaldaNia.Algorithms.Geometry.YPoint(100, 100) }));

      new CrossingRemovalStage(true).ApplyLayout(graph);

      Assert.Equal(bends, graph.GetPoints(e).ToArray());
    }

    [Fact]
    public void PolylineRoutingRoutesAroundTheNodesInTheWay()
    {
      var graph = new DefaultGraph();
      INode a = graph.CreateNode(new RectD(0, 0, 30, 30));
      INode b = graph.CreateNode(new RectD(300, 0, 30, 30));
      INode c = graph.CreateNode(new RectD(0, 200, 30, 30));
      graph.CreateNode(new RectD(130, -40, 60, 110));
      graph.CreateNode(new RectD(130, 150, 60, 110));
      graph.CreateEdge(a, b);
      graph.CreateEdge(c, b);

      LayoutGraphAdapter.ApplyLayout(graph, new EdgeRouter { PolylineRouting = true }, new PolylineEdgeRouterData());

      foreach (IEdge edge in graph.Edges)
      {
        List<PointD> path = Path(edge);
        Assert.True(edge.GetSourceNode().Layout.ToRectD().Contains(path[0]));
        Assert.True(edge.GetTargetNode().Layout.ToRectD().Contains(path[path.Count - 1]));
        foreach (INode node in graph.Nodes.Where(n => n != edge.GetSourceNode() && n != edge.GetTargetNode()))
        {
          for (int i = 0; i + 1 < path.Count; i++)
          {
            Assert.False(Crosses(path[i], path[i + 1], node.Layout.ToRectD()), string.Join(" ", path));
          }
        }
      }
    }
  }
}
