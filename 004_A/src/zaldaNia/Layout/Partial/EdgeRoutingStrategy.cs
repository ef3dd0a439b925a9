/*
 * Lists five edge routing strategies, valued 0 to 4 in order.
 */
namespace zaldaNia.Layout.Partial
{
  public enum EdgeRoutingStrategy : sbyte
  {
    Orthogonal,
    Straightline,
    Automatic,
    Organic,
    Octilinear,
  }
}
