/*
 * Flags enum JFR: U=7 combines R, L and S; V=56 combines W, M and I; J is zero.
 */
using System;
namespace A
{

 [Flags]
 public enum JFR : sbyte
 { R = 1, L = 2, S = 4, U = 7, W = 8, M = 16, I = 32, V = 56, J = 0 }
}
