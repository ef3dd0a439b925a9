/*
 * Lists cycle styles; Circular is 5, so values 1 to 4 are unnamed.
 */
namespace zaldaNia.Layout.Organic
{
  public enum CycleSubstructureStyle : sbyte
  {
    None,
    Circular = 5,
  }
}
