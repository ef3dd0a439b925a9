/*
 * Seventeen single-bit flags from 0x1 to 0x10000 plus composites: V is 0x21, and D covers every
 * bit from 0x100 through 0x10000, which is 0x1FF00.
 */
using System;

namespace A
{
  [Flags]
  public enum VGN : int
  {
    W = 0x1,
    S = 0x2,
    H = 0x4,
    K = 0x8,
    F = 0x10,
    O = 0x20,
    G = 0x40,
    U = 0x80,
    Z = 0x100,
    M = 0x200,
    L = 0x400,
    R = 0x800,
    T = 0x1000,
    P = 0x2000,
    J = 0x4000,
    I = 0x8000,
    Q = 0x10000,
    V = W | O,
    D = Z | M | L | R | T | P | J | I | Q,
    /// <summary>
    /// WN is 0x39 and NN is 0xC6; they share no bit, and together they make SN, 0xFF, the eight low
    /// bits.
    /// </summary>
    WN = W | K | F | O,
    NN = S | H | G | U,
    SN = W | S | H | K | F | O | G | U
  }
}
