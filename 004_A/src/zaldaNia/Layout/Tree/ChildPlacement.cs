/*
 * Lists child placements with explicit values; HorizontalDownward is 0, so it is the default.
 */
namespace zaldaNia.Layout.Tree
{
  public enum ChildPlacement : sbyte
  {
    VerticalToLeft = 1,
    VerticalToRight = 3,
    HorizontalUpward = 2,
    HorizontalDownward = 0,
  }
}
