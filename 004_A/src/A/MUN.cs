/*
 * Nine single-bit flags from 0x1 to 0x100, plus composites: M is 0x12, R is 0x3F, T is 0x1C0, and
 * L has the same value as U.
 */
using System;

namespace A
{
  [Flags]
  public enum MUN : int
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
