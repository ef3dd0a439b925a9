/*
 * Declares the sbyte enum IUR with consecutive values zero through two.
 */
namespace A
{
 public enum IUR : sbyte
 {
  R = 0, L = 1, S = 2
 }
}
