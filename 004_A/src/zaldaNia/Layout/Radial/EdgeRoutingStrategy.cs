/*
 * Lists two routing strategies with explicit values: Polyline is 1 and Arc is 5.
 */
namespace zaldaNia.Layout.Radial
{
  public enum EdgeRoutingStrategy : sbyte
  {
    Polyline = 1,
    Arc = 5,
  }
}
