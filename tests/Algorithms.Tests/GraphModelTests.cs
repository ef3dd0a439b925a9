using System.Linq;
using Xunit;
using zaldaNia.Geometry;
using zaldaNia.Graph;

namespace Algorithms.Tests
{
  /// <summary>
  /// The interactive graph model of 003: grouping on the project's graph class.
  /// </summary>
  public class GraphModelTests
  {
    [Fact]
    public void GroupingGivesParentsAndChildrenAsSet()
    {
      var graph = new DefaultGraph();
      INode outer = graph.CreateGroupNode(null, new RectD(0, 0, 300, 300), "outer");
      INode inner = graph.CreateGroupNode(outer, new RectD(10, 10, 200, 200), "inner");
      INode a = graph.CreateNode(inner, new RectD(20, 20, 30, 30), "a");
      INode b = graph.CreateNode(outer, new RectD(250, 250, 30, 30), "b");
      INode c = graph.CreateNode(new RectD(400, 0, 30, 30), "c");
      INode empty = graph.CreateGroupNode(null, new RectD(500, 0, 30, 30), "empty");

      Assert.Equal(new[] { outer, c, empty }, graph.GetChildren(null));
      Assert.Equal(new[] { inner, b }, graph.GetChildren(outer));
      Assert.Equal(new[] { a }, graph.GetChildren(inner));
      Assert.Null(graph.GetParent(outer));
      Assert.Same(outer, graph.GetParent(inner));
      Assert.Same(inner, graph.GetParent(a));
      Assert.True(graph.IsGroupNode(empty));
      Assert.False(graph.IsGroupNode(a));
      Assert.Equal(new[] { inner, a, b }, graph.GetGroupingSupport().GetDescendants(outer));

      // moving a node into a plain node makes that node a group node
      graph.SetParent(a, c);
      Assert.Same(c, graph.GetParent(a));
      Assert.Empty(graph.GetChildren(inner));
      Assert.True(graph.IsGroupNode(c));
      Assert.Equal(new[] { outer, inner, c, a, b, empty }.OrderBy(n => n.Tag), graph.GetGroupingSupport().GetDescendants(null).OrderBy(n => n.Tag));
      Assert.Throws<System.ArgumentException>(() => graph.SetParent(outer, inner));
    }
  }
}
