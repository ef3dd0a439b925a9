/*
 * Sbyte enum with two values, 0 and 1.
 */
namespace A
{
  public enum MLH : sbyte
  {
    W = 0x0,
    S = 0x1
  }
}
