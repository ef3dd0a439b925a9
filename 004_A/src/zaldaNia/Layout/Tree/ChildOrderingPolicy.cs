/*
 * Lists two child orderings: Compact is 0 and Symmetric is 1.
 */
namespace zaldaNia.Layout.Tree
{
  public enum ChildOrderingPolicy : sbyte
  {
    Compact,
    Symmetric,
  }
}
