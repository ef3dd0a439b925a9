/*
 * Sbyte enum running from -2 to 3; H is 0 and therefore the default value.
 */
namespace A
{
  public enum YLH : sbyte
  {
    W = -0x2,
    S = -0x1,
    H = 0x0,
    K = 0x1,
    F = 0x2,
    O = 0x3
  }
}
