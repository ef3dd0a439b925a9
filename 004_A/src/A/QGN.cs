/*
 * Nine single-bit flags, 0x1 to 0x100, with the same composites as MUN: M 0x12, R 0x3F, T 0x1C0, L
 * equal to U.
 */
using System;

namespace A
{
  [Flags]
  public enum QGN : int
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
    M = S | F,
    L = U,
    R = W | S | H | K | F | O,
    T = G | U | Z
  }
}
