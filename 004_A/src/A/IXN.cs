/*
 * Sbyte enum whose three values step by two: 0, 2 and 4.
 */
namespace A
{
  public enum IXN : sbyte
  {
    W = 0x0,
    S = 0x2,
    H = 0x4
  }
}
