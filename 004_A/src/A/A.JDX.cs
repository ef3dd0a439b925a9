/*
 * Flags enum PFR with two single bits, R=1 and L=2.
 */
using System;
namespace A
{

 [Flags]
 public enum PFR : sbyte
 { R = 1, L = 2 }
}
