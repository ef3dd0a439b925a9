/*
 * Sbyte enum with values 0, 2, 1, 3, 5 and O at -1; 4 has no name.
 */
namespace A
{
  public enum UXH : sbyte
  {
    W = 0x0,
    S = 0x2,
    H = 0x1,
    K = 0x3,
    F = 0x5,
    O = -0x1
  }
}
