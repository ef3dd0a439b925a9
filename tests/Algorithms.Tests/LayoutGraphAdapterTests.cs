using System.Collections.Generic;
using System.Linq;
using Xunit;
using zaldaNia.Algorithms;
using zaldaNia.Geometry;
using zaldaNia.Graph;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;

namespace Algorithms.Tests
{

  /// <summary>
  /// LayoutGraphAdapter.ApplyLayout copies an IGraph into a CopiedLayoutGraph, runs a stage with the
  /// LayoutData's per-item values and writes the result back; behind the licence check.
  /// </summary>
  [Collection("Licence")]
  public class LayoutGraphAdapterTests : System.IDisposable
  {
    public LayoutGraphAdapterTests()
    {
      LicenseChecker.Result = new LicenseChecker.LicenseResult(LicenseChecker.LicenseStatus.Valid);
    }

    public void Dispose()
    {
      LicenseChecker.Result = null;
    }

    [Fact]
    public void GivenCoordinatesMoveNodesAndSetBends()
    {
      var graph = new DefaultGraph();
      INode a = graph.CreateNode(new RectD(0, 0, 30, 30));
      INode b = graph.CreateNode(new RectD(100, 0, 30, 30));
      IEdge ab = graph.CreateEdge(a, b);

      var data = new GivenCoordinatesStageData();
      data.NodeLocations.Mapper[a] = new PointD(200, 300);
      data.NodeLocations.Mapper[b] = new PointD(400, 300);
      // a path runs from the source end through the bends to the target end
      data.EdgePaths.Mapper[ab] = new List<IPoint>
      {
        new PointD(215, 315), new PointD(215, 500), new PointD(415, 500), new PointD(415, 315)
      };

      LayoutGraphAdapter.ApplyLayout(graph, new GivenCoordinatesStage(), data);

      Assert.Equal(200, a.Layout.X, 6);
      Assert.Equal(300, a.Layout.Y, 6);
      Assert.Equal(400, b.Layout.X, 6);
      Assert.Equal(30, b.Layout.Width, 6);
      Assert.Equal(new[] { new PointD(215, 500), new PointD(415, 500) },
                   ab.Bends.Select(bend => new PointD(bend.Location.X, bend.Location.Y)).ToArray());
    }
  
    [Fact]
    public void GivenCoordinatesPassOverAMappingWithNothingSet()
    {
      var graph = new DefaultGraph();
      INode a = graph.CreateNode(new RectD(0, 0, 30, 30));
      graph.CreateEdge(a, graph.CreateNode(new RectD(100, 0, 30, 30)));

      var data = new GivenCoordinatesStageData();
      data.NodeLocations.Mapper[a] = new PointD(200, 300);
      data.EdgePaths.Delegate = null;

      LayoutGraphAdapter.ApplyLayout(graph, new GivenCoordinatesStage(), data);

      Assert.Equal(new RectD(200, 300, 30, 30), a.Layout.ToRectD());
    }

    [Fact]
    public void FixNodeLayoutKeepsTheFixedNodeWhileTheCoreMovesTheRest()
    {
      var graph = new DefaultGraph();
      INode a = graph.CreateNode(new RectD(10, 20, 30, 30));
      INode b = graph.CreateNode(new RectD(100, 0, 30, 30));
      INode c = graph.CreateNode(new RectD(0, 100, 30, 30));
      graph.CreateEdge(a, b);
      graph.CreateEdge(b, c);

      // the core layout puts every node somewhere else; both LayoutData are honoured together
      var core = new GivenCoordinatesStageData();
      core.NodeLocations.Mapper[a] = new PointD(500, 500);
      core.NodeLocations.Mapper[b] = new PointD(700, 500);
      core.NodeLocations.Mapper[c] = new PointD(500, 650);
      var fix = new FixNodeLayoutData();
      fix.FixedNodes.Item = a;

      LayoutGraphAdapter.ApplyLayout(graph, new FixNodeLayoutStage(new GivenCoordinatesStage()), fix.CombineWith(core));

      Assert.Equal(new RectD(10, 20, 30, 30), a.Layout.ToRectD());
      // the others keep their places relative to the fixed node that the core layout gave them
      Assert.Equal(new RectD(210, 20, 30, 30), b.Layout.ToRectD());
      Assert.Equal(new RectD(10, 170, 30, 30), c.Layout.ToRectD());
    }

    [Fact]
    public void GivenCoordinatesComeBackForGroupsPortsAndLabels()
    {
      var graph = new DefaultGraph();
      INode group = graph.CreateGroupNode(null, new RectD(0, 0, 200, 200));
      INode a = graph.CreateNode(group, new RectD(10, 10, 30, 30));
      INode b = graph.CreateNode(new RectD(300, 0, 40, 40));
      IPort pa = graph.AddPort(a, new PointD(40, 25));
      IPort pb = graph.AddPort(b, new PointD(300, 20));
      IEdge ab = graph.CreateEdge(pa, pb);
      ILabel label = graph.AddLabel(a, "a", new SizeD(20, 10));
      PointD labelOffset = label.GetLayout().GetBounds().GetCenter() - a.Layout.GetCenter();

      var data = new GivenCoordinatesStageData();
      data.NodeLocations.Mapper[group] = new PointD(1000, 0);
      data.NodeLocations.Mapper[a] = new PointD(1050, 50);
      data.NodeLocations.Mapper[b] = new PointD(1300, 300);
      data.EdgePaths.Mapper[ab] = new List<IPoint> { new PointD(1080, 60), new PointD(1310, 60), new PointD(1310, 300) };

      LayoutGraphAdapter.ApplyLayout(graph, new GivenCoordinatesStage(), data);

      Assert.Equal(new RectD(1000, 0, 200, 200), group.Layout.ToRectD());
      Assert.Same(group, graph.GetParent(a));
      Assert.Equal(new RectD(1050, 50, 30, 30), a.Layout.ToRectD());
      Assert.Equal(new PointD(1080, 60), pa.GetLocation());
      Assert.Equal(new PointD(1310, 300), pb.GetLocation());
      Assert.Equal(new[] { new PointD(1310, 60) }, ab.Bends.Select(bend => new PointD(bend.Location.X, bend.Location.Y)).ToArray());
      // the node's label keeps its place relative to the node
      PointD newOffset = label.GetLayout().GetBounds().GetCenter() - a.Layout.GetCenter();
      Assert.Equal(labelOffset.X, newOffset.X, 6);
      Assert.Equal(labelOffset.Y, newOffset.Y, 6);
    }

    [Fact]
    public void PlaceNodesAtBarycenterPutsTheAffectedNodeBetweenItsNeighbours()
    {
      var graph = new DefaultGraph();
      INode a = graph.CreateNode(new RectD(0, 0, 30, 30));
      INode b = graph.CreateNode(new RectD(200, 100, 30, 30));
      INode c = graph.CreateNode(new RectD(500, 500, 10, 10));
      graph.CreateEdge(a, c);
      graph.CreateEdge(c, b);

      var data = new PlaceNodesAtBarycenterStageData();
      data.AffectedNodes.Item = c;
      data.AffectedNodesSizes.Mapper[c] = new SizeD(40, 20);

      LayoutGraphAdapter.ApplyLayout(graph, new PlaceNodesAtBarycenterStage(), data);

      Assert.Equal(new RectD(0, 0, 30, 30), a.Layout.ToRectD());
      Assert.Equal(new RectD(95, 55, 40, 20), c.Layout.ToRectD());
    }

    [Fact]
    public void ReverseEdgesLetsTheCoreLayoutSeeTheAffectedEdgesReversed()
    {
      var graph = new DefaultGraph();
      INode a = graph.CreateNode(new RectD(0, 0, 30, 30));
      INode b = graph.CreateNode(new RectD(200, 0, 30, 30));
      INode c = graph.CreateNode(new RectD(400, 0, 30, 30));
      IEdge ab = graph.CreateEdge(a, b);
      IEdge bc = graph.CreateEdge(b, c);

      // the core layout lays out ab as an edge from b to a, and bc as it is
      var core = new GivenCoordinatesStageData();
      core.EdgePaths.Mapper[ab] = new List<IPoint> { new PointD(215, 15), new PointD(215, 100), new PointD(15, 100), new PointD(15, 15) };
      core.EdgePaths.Mapper[bc] = new List<IPoint> { new PointD(215, 15), new PointD(215, -50), new PointD(415, -50), new PointD(415, 15) };
      var reverse = new ReverseEdgesStageData();
      reverse.AffectedEdges.Item = ab;

      LayoutGraphAdapter.ApplyLayout(graph, new ReverseEdgesStage(new GivenCoordinatesStage()), reverse.CombineWith(core));

      Assert.Same(a, ab.GetSourceNode());
      Assert.Equal(new[] { new PointD(15, 100), new PointD(215, 100) }, ab.Bends.Select(bend => new PointD(bend.Location.X, bend.Location.Y)).ToArray());
      Assert.Equal(new[] { new PointD(215, -50), new PointD(415, -50) }, bc.Bends.Select(bend => new PointD(bend.Location.X, bend.Location.Y)).ToArray());
    }

    [Fact]
    public void FixPortLocationKeepsStronglyConstrainedPortsWhereTheyWere()
    {
      var graph = new DefaultGraph();
      INode a = graph.CreateNode(new RectD(10, 10, 30, 30));
      INode b = graph.CreateNode(new RectD(200, 10, 30, 30));
      IPort pa = graph.AddPort(a, new PointD(40, 25));
      IPort pb = graph.AddPort(b, new PointD(200, 25));
      IEdge ab = graph.CreateEdge(pa, pb);

      // the core layout moves both ports to the node centers
      var core = new GivenCoordinatesStageData();
      core.EdgePaths.Mapper[ab] = new List<IPoint> { new PointD(25, 25), new PointD(25, 100), new PointD(215, 100), new PointD(215, 25) };
      var fix = new FixPortLocationStageData();
      fix.SourcePortConstraints.Mapper[ab] = PortConstraint.Create(PortSide.East, true);
      fix.TargetPortConstraints.Mapper[ab] = PortConstraint.Create(PortSide.West, false);

      var stage = new FixPortLocationStage(new GivenCoordinatesStage()) { KeepCalculatedPorts = false };
      LayoutGraphAdapter.ApplyLayout(graph, stage, fix.CombineWith(core));

      Assert.Equal(new PointD(40, 25), pa.GetLocation());
      Assert.Equal(new PointD(215, 25), pb.GetLocation());
      Assert.Equal(new[] { new PointD(25, 100), new PointD(215, 100) }, ab.Bends.Select(bend => new PointD(bend.Location.X, bend.Location.Y)).ToArray());
    }

    [Fact]
    public void TemporaryGroupNodeInsertionLaysOutAComponentWithItsOwnAlgorithm()
    {
      var graph = new DefaultGraph();
      INode a = graph.CreateNode(new RectD(0, 0, 30, 30));
      INode b = graph.CreateNode(new RectD(100, 0, 30, 30));
      INode c = graph.CreateNode(new RectD(0, 300, 30, 30));
      graph.CreateEdge(a, b);
      graph.CreateEdge(b, c);

      // a and b form a component laid out by its own algorithm, which puts b below a
      var coordinates = new GivenCoordinatesStageData();
      coordinates.NodeLocations.Mapper[a] = new PointD(0, 0);
      coordinates.NodeLocations.Mapper[b] = new PointD(0, 100);
      var components = new TemporaryGroupNodeInsertionData();
      ItemCollection<INode> component = components.Components.Add(new GivenCoordinatesStage());
      component.Items.Add(a);
      component.Items.Add(b);

      var stage = new TemporaryGroupNodeInsertionStage(new RecursiveGroupLayout());
      LayoutGraphAdapter.ApplyLayout(graph, stage, components.CombineWith(coordinates));

      Assert.Equal(3, graph.Nodes.Count);
      Assert.Equal(a.Layout.X, b.Layout.X, 6);
      Assert.Equal(a.Layout.Y + 100, b.Layout.Y, 6);
      Assert.Equal(new RectD(0, 300, 30, 30), c.Layout.ToRectD());
    }

    [Fact]
    public void TemporaryGroupNodeInsertionPassesOverAComponentWithNoNodes()
    {
      var graph = new DefaultGraph();
      INode a = graph.CreateNode(new RectD(0, 0, 30, 30));
      INode b = graph.CreateNode(new RectD(100, 0, 30, 30));
      graph.CreateEdge(a, b);

      var components = new TemporaryGroupNodeInsertionData();
      components.Components.Add(new GivenCoordinatesStage());

      LayoutGraphAdapter.ApplyLayout(graph, new TemporaryGroupNodeInsertionStage(new RecursiveGroupLayout()), components);

      Assert.Equal(new RectD(100, 0, 30, 30), b.Layout.ToRectD());
    }

    [Fact]
    public void RecursiveGroupLayoutPassesOverGroupPartitionGridsWithNothingSet()
    {
      var graph = new DefaultGraph();
      INode group = graph.CreateGroupNode(null, new RectD(0, 0, 50, 50));
      INode a = graph.CreateNode(group, new RectD(200, 200, 30, 30));

      var data = new RecursiveGroupLayoutData();
      data.GroupNodePartitionGrids.Delegate = null;

      LayoutGraphAdapter.ApplyLayout(graph, new RecursiveGroupLayout(), data);

      RectD g = group.Layout.ToRectD(), r = a.Layout.ToRectD();
      Assert.True(g.X <= r.X && g.Y <= r.Y && r.X + r.Width <= g.X + g.Width && r.Y + r.Height <= g.Y + g.Height, $"{r} outside {g}");
    }

    [Fact]
    public void PartitionLayoutDataPortConstraintsReachTheStage()
    {
      var graph = new DefaultGraph();
      INode a = graph.CreateNode(new RectD(10, 10, 30, 30));
      INode b = graph.CreateNode(new RectD(200, 10, 30, 30));
      IPort pa = graph.AddPort(a, new PointD(40, 25));
      IPort pb = graph.AddPort(b, new PointD(215, 10));
      IEdge ab = graph.CreateEdge(pa, pb);

      var core = new GivenCoordinatesStageData();
      core.EdgePaths.Mapper[ab] = new List<IPoint> { new PointD(25, 25), new PointD(215, 25) };
      var partition = new PartitionLayoutData();
      partition.TargetPortConstraints.Mapper[ab] = PortConstraint.Create(PortSide.North, true);

      var stage = new FixPortLocationStage(new GivenCoordinatesStage()) { KeepCalculatedPorts = false };
      LayoutGraphAdapter.ApplyLayout(graph, stage, partition.CombineWith(core));

      // only the strongly constrained target port goes back to its old place
      Assert.Equal(new PointD(25, 25), pa.GetLocation());
      Assert.Equal(new PointD(215, 10), pb.GetLocation());
    }

    [Fact]
    public void LayoutAnimationMovesTheGraphFromItsOldToItsNewLayout()
    {
      var graph = new DefaultGraph();
      INode a = graph.CreateNode(new RectD(0, 0, 30, 30));
      INode b = graph.CreateNode(new RectD(100, 0, 30, 30));
      graph.CreateEdge(a, b);

      // the new layout is computed on a copy; the animation carries it over to the graph
      var adapter = new LayoutGraphAdapter(graph, null);
      var copy = new CopiedLayoutGraph(adapter, adapter, false);
      var layout = new GivenCoordinatesStage();
      var data = new GivenCoordinatesStageData();
      data.NodeLocations.Mapper[a] = new PointD(200, 100);
      data.Apply(adapter, layout, copy);
      copy.PrepareForLayout(LayoutGraphAdapter.EdgeLabelLayoutPreferredPlacementDescriptorDpKey);
      layout.ApplyLayout(copy);

      var animation = new LayoutAnimation(graph, copy, System.TimeSpan.FromSeconds(1));
      animation.Initialize();
      animation.Animate(0);
      Assert.Equal(new RectD(0, 0, 30, 30), a.Layout.ToRectD());
      animation.Animate(0.5);
      Assert.Equal(100, a.Layout.X, 6);
      Assert.Equal(50, a.Layout.Y, 6);
      animation.Animate(1);
      animation.CleanUp();
      Assert.Equal(new RectD(200, 100, 30, 30), a.Layout.ToRectD());
      Assert.Equal(new RectD(100, 0, 30, 30), b.Layout.ToRectD());
    }
}
}
