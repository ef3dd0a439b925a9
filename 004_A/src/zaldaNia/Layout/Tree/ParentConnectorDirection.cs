/*
 * Lists the directions North to West as 0 to 3; None and Any are negative.
 */
namespace zaldaNia.Layout.Tree
{
  public enum ParentConnectorDirection : sbyte
  {
    None = -2,
    Any = -1,
    North = 0,
    East = 1,
    South = 2,
    West = 3,
  }
}
