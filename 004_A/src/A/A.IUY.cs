/*
 * Declares sbyte enum MUR with values one and two and no zero member.
 */
namespace A
{
 public enum MUR : sbyte
 { R = 1, L = 2 }
}
