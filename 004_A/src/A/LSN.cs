/*
 * Sbyte enum of sixteen consecutive values, 0 through 15, so every member fits in four bits.
 */
namespace A
{
  public enum LSN : sbyte
  {
    W = 0x0,
    S = 0x1,
    H = 0x2,
    K = 0x3,
    F = 0x4,
    O = 0x5,
    G = 0x6,
    U = 0x7,
    Z = 0x8,
    M = 0x9,
    L = 0xA,
    R = 0xB,
    T = 0xC,
    P = 0xD,
    J = 0xE,
    I = 0xF
  }
}
