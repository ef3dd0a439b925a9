/*
 * Flags enum WFR: R through F count from 0 to 13, D=31 sets the five low bits, and Z=32 and Q=64
 * are single bits above them.
 */
using System;
namespace A
{

 [Flags]
  public enum WFR : sbyte
  { R = 0, L = 1, S = 2, U = 3, W = 4, M = 5, I = 6, V = 7, J = 8, T = 9, O = 10, K = 11, G = 12,
   F = 13, D = 31, Z = 32, Q = 64 }
}
