/*
 * Sbyte enum with four consecutive values, 0 through 3.
 */
namespace A
{
  public enum JXN : sbyte
  {
    W = 0x0,
    S = 0x1,
    H = 0x2,
    K = 0x3
  }
}
