/*
 * Flags enum MFR: T=18 is L|W, K=63 is R through M, G=448 is I|V|J, and O equals V.
 */
using System;
namespace A
{

 [Flags]
  public enum MFR : int { R = 1, L = 2, S = 4, U = 8, W = 16, M = 32, I = 64, V = 128, J = 256,
   T = 18, O = 128, K = 63, G = 448
  }
}
