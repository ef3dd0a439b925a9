/*
 * Sbyte enum with values -1, 0, 1, 4, 5 and 6; S is 0 and so the default, and 2 and 3 have no
 * names.
 */
namespace A
{
  public enum ZSN : sbyte
  {
    W = -0x1,
    S = 0x0,
    H = 0x1,
    K = 0x4,
    F = 0x5,
    O = 0x6
  }
}
