/*
 * Sbyte enum whose values run 1, 3, 2, 0 in declaration order; K is 0 and so the default.
 */
namespace A
{
  public enum RLH : sbyte
  {
    W = 0x1,
    S = 0x3,
    H = 0x2,
    K = 0x0
  }
}
