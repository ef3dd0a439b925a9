/*
 * Declares sbyte enum LBR with two values, zero and one.
 */
namespace A
{
 public enum LBR : sbyte
 {
  R = 0, L = 1
 }
}
