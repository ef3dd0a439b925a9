/*
 * Declares sbyte enum RUR with consecutive values zero through five.
 */
namespace A
{
 public enum RUR : sbyte
 {
  R = 0, L = 1, S = 2, U = 3, W = 4, M = 5
 }
}
