/*
 * Declares sbyte enum SBR with consecutive values zero through three.
 */
namespace A
{
 public enum SBR : sbyte
 {
  R = 0, L = 1, S = 2, U = 3
 }
}
