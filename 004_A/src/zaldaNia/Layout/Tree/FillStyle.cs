/*
 * Lists fill styles valued 1 to 4, so the default value 0 is unnamed.
 */
namespace zaldaNia.Layout.Tree
{
  public enum FillStyle : sbyte
  {
    Leading = 1,
    Centered = 4,
    Justify = 3,
    Trailing = 2,
  }
}
