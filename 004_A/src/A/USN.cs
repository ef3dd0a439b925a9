/*
 * Sbyte enum of eight consecutive values, 0 through 7, which fit in three bits.
 */
namespace A
{
  public enum USN : sbyte
  {
    W = 0x0,
    S = 0x1,
    H = 0x2,
    K = 0x3,
    F = 0x4,
    O = 0x5,
    G = 0x6,
    U = 0x7
  }
}
