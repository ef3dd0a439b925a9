/*
 * Sbyte enum where H is 3 and K is 2, so declaration order differs from value order.
 */
namespace A
{
  public enum NUN : sbyte
  {
    W = 0x0,
    S = 0x1,
    H = 0x3,
    K = 0x2
  }
}
