/*
 * Flags enum ZFR with three single bits: R=1, L=2 and S=4.
 */
using System;
namespace A
{
 [Flags]
 public enum ZFR : sbyte
 {
  R = 1, L = 2, S = 4
 }
}
