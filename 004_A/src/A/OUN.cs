/*
 * Sbyte enum holding 0 followed by the powers of two 1, 2, 4 and 8.
 */
namespace A
{
  public enum OUN : sbyte
  {
    W = 0x0,
    S = 0x1,
    H = 0x2,
    K = 0x4,
    F = 0x8
  }
}
