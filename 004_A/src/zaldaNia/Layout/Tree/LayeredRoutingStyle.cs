/*
 * Lists two layered routing styles: Straight is 0 and Orthogonal is 1.
 */
namespace zaldaNia.Layout.Tree
{
  public enum LayeredRoutingStyle
  {
    Straight,
    Orthogonal,
  }
}
