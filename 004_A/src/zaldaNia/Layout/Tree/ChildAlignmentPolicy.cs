/*
 * Lists four child alignment policies, valued 0 to 3 in order.
 */
namespace zaldaNia.Layout.Tree
{
  public enum ChildAlignmentPolicy : sbyte
  {
    Plain,
    SameCenter,
    Compact,
    Smart,
  }
}
