/*
 * Declares sbyte enum WUR with values 18, 66 and 34, equal to QIR's S, W and U.
 */
namespace A
{
 public enum WUR : sbyte
 {
  R = 18, L = 66, S = 34
 }
}
