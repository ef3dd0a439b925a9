/*
 * Lists three multi-parent routing styles, Polyline, Orthogonal and Straight, valued 0 to 2.
 */
namespace zaldaNia.Layout.Tree
{
  public enum MultiParentRoutingStyle : sbyte
  {
    Polyline,
    Orthogonal,
    Straight,
  }
}
