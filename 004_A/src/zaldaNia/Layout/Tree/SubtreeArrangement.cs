/*
 * Lists two arrangements, Horizontal as 1 and Vertical as 2; zero is unnamed.
 */
namespace zaldaNia.Layout.Tree
{
  public enum SubtreeArrangement : sbyte
  {
    Horizontal = 1,
    Vertical = 2,
  }
}
