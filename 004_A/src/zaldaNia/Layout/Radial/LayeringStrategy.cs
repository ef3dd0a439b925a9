/*
 * Lists two layering strategies; Bfs is 4, as in the hierarchic enum.
 */
namespace zaldaNia.Layout.Radial
{
  public enum LayeringStrategy : sbyte
  {
    Bfs = 4,
    Hierarchical = 1,
  }
}
