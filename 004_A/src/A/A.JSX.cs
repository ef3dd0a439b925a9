/*
 * Declares sbyte enum SUR with two values, zero and one.
 */
namespace A
{
 public enum SUR : sbyte
 {
  R = 0, L = 1
 }
}
