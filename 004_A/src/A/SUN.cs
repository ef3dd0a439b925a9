/*
 * Int-backed enum of values 1 to 4; no member is 0, so the default has no name.
 */
namespace A
{
  public enum SUN : int
  {
    W = 0x1,
    S = 0x2,
    H = 0x3,
    K = 0x4
  }
}
