/*
 * Flags enum QFR with two single bits, R=1 and L=2.
 */
using System;
namespace A
{
 [Flags]
 public enum QFR : sbyte
 { R = 1, L = 2 }
}
