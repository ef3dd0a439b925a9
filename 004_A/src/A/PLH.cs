/*
 * Sbyte enum of values 1 to 5, with O declared last; O is 0, so it is also the default value.
 */
namespace A
{
  public enum PLH : sbyte
  {
    W = 0x1,
    S = 0x2,
    H = 0x3,
    K = 0x4,
    F = 0x5,
    O = 0x0
  }
}
