/*
 * Lists layering strategies with explicit values 0 to 6, plus Unknown at -1, which the signed
 * sbyte base type allows.
 */
namespace zaldaNia.Layout.Hierarchic
{
  /// <summary>
  /// Predefined layering strategies.
  /// </summary>
  public enum LayeringStrategy : sbyte
  {
    HierarchicalTopmost = 0,
    HierarchicalOptimal = 1,
    HierarchicalTightTree = 2,
    HierarchicalDownshift = 3,
    Bfs = 4,
    FromSketch = 5,
    UserDefined = 6,
    Unknown = -1,
  }
}
