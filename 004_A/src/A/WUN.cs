/*
 * Flags sbyte enum: bits 1, 2 and 4 combine to K, 7, bits 8, 16 and 32 to U, 0x38, and Z names 0.
 */
using System;

namespace A
{
  [Flags]
  public enum WUN : sbyte
  {
    W = 0x1,
    S = 0x2,
    H = 0x4,
    K = W | S | H,
    F = 0x8,
    O = 0x10,
    G = 0x20,
    U = F | O | G,
    Z = 0x0
  }
}
