/*
 * Lists routing styles valued 1 to 4, so the default value 0 is unnamed.
 */
namespace zaldaNia.Layout.Tree
{
  public enum RoutingStyle : sbyte
  {
    Fork = 1,
    ForkAtRoot = 2,
    Straight = 3,
    Polyline = 4,
  }
}
