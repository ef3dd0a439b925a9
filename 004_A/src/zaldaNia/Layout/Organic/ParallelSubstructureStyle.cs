/*
 * Lists parallel styles; StraightLine is 2 and Radial is 3, against declaration order.
 */
namespace zaldaNia.Layout.Organic
{
  public enum ParallelSubstructureStyle : sbyte
  {
    None,
    Rectangular,
    Radial = 3,
    StraightLine = 2,
  }
}
