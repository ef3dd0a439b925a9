using System.Collections.Generic;
using Xunit;
using zaldaNia.Algorithms;
using zaldaNia.Geometry;
using zaldaNia.Graph;
using zaldaNia.Layout;
using zaldaNia.Layout.Hierarchic;

namespace Algorithms.Tests
{
  using LayoutGraphAdapter = zaldaNia.Layout.LayoutGraphAdapter;

  /// <summary>
  /// Issue 6, item 3: PartitionLayoutData hands its port constraints and port candidates to a layout
  /// that reads them (HierarchicLayout), behind the licence check.
  /// </summary>
  [Collection("Licence")]
  public class PortCandidateTests
  {
    [Fact]
    public void PartitionLayoutDataPortConstraintsAndCandidatesReachTheLayout()
    {
      LicenseChecker.Result = new LicenseChecker.LicenseResult(LicenseChecker.LicenseStatus.Valid);
      try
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
      finally
      {
        LicenseChecker.Result = null;
      }
    }
  }
}
