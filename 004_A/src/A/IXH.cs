/*
 * Int-backed enum with five consecutive values, 0 through 4.
 */
namespace A
{
  public enum IXH : int
  {
    W = 0x0,
    S = 0x1,
    H = 0x2,
    K = 0x3,
    F = 0x4
  }
}
