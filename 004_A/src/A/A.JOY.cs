/*
 * Declares sbyte enum RYL, valued one through four, with no zero member.
 */
namespace A
{
 public enum RYL : sbyte
 {
  R = 1, L = 2, S = 3, U = 4
 }
}
