/*
 * Declares sbyte enum XRR, valued one through three, with no zero member.
 */
namespace A
{
 public enum XRR : sbyte
 { R = 1, L = 2, S = 3 }
}
