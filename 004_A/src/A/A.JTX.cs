/*
 * Declares sbyte enum TFR, where S is 3 and U is 2, the reverse of their declaration order.
 */
namespace A
{
 public enum TFR : sbyte
 {
  R = 0, L = 1, S = 3, U = 2
 }
}
