/*
 * Sbyte enum with three consecutive values, 0 through 2.
 */
namespace A
{
  public enum LUN : sbyte
  {
    W = 0x0,
    S = 0x1,
    H = 0x2
  }
}
