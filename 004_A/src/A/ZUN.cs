/*
 * Flags sbyte enum with two bits, 1 and 2; no member names 0.
 */
using System;

namespace A
{
  [Flags]
  public enum ZUN : sbyte
  {
    W = 0x1,
    S = 0x2
  }
}
