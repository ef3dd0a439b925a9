/*
 * Declares the flags enum IFR with seventeen single bits and five masks. For example, AR=255
 * covers R through V, and P=33 is R|M.
 */
using System;
namespace A
{

 [Flags]
  public enum IFR : int { R = 1, L = 2, S = 4, U = 8, W = 16, M = 32, I = 64, V = 128,
   J = 256, T = 512, O = 1024, K = 2048, G = 4096, F = 8192, D = 16384, Z = 32768, Q = 65536,
   P = 33, H = 130816, XR = 57, RR = 198, AR = 255 }
}
