/*
 * Declares sbyte enum VFR, valued one through five, with no zero member.
 */
namespace A
{
 public enum VFR : sbyte
 { R = 1, L = 2, S = 3, U = 4, W = 5 }
}
