using zaldaNia.Annotations;
using zaldaNia.Geometry;

namespace zaldaNia.Graph
{
  /// <summary>
  /// Gives the smallest size of a node, found through the node's lookup.
  /// </summary>
  public interface INodeSizeConstraintProvider
  {
    /// <summary>Returns the smallest size <paramref name="node"/> may have.</summary>
    SizeD GetMinimumSize([NotNull] INode node);
  }

  /// <summary>
  /// Gives the insets of a group node that its children keep free, found through the node's lookup.
  /// </summary>
  public interface INodeInsetsProvider
  {
    /// <summary>Returns the insets of <paramref name="node"/>.</summary>
    InsetsD GetInsets([NotNull] INode node);
  }
}
