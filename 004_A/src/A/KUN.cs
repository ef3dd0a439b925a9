/*
 * Flags enum holding zero plus the single bits 1, 2, 4 and 8, which combine freely.
 */
using System;

namespace A
{
  [Flags]
  public enum KUN : int
  {
    W = 0x0,
    S = 0x1,
    H = 0x2,
    K = 0x4,
    F = 0x8
  }
}
