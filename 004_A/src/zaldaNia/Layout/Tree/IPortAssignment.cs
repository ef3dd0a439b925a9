/*
 * Declares port assignment for one node, with the same signature as its series-parallel
 * counterpart.
 */
using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Tree
{
  public interface IPortAssignment
  {
    void AssignPorts(LayoutGraph graph, Node node);
  }
}
