/*
 * Declares sbyte enum OCL with consecutive values zero through two.
 */
namespace A
{
 public enum OCL : sbyte
 {
  R = 0, L = 1, S = 2
 }
}
