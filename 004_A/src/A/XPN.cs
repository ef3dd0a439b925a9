/*
 * Flags sbyte enum with three bits, 1, 2 and 4; no member names 0.
 */
namespace A
{
  [System.Flags]
  public enum XPN : sbyte
  {
    W = 0x1,
    S = 0x2,
    H = 0x4
  }
}
