/*
 * Lists three routing styles, Orthogonal, Octilinear and Polyline, valued 0 to 2.
 */
namespace zaldaNia.Layout.SeriesParallel
{
  public enum RoutingStyle : sbyte
  {
    Orthogonal,
    Octilinear,
    Polyline,
  }
}
