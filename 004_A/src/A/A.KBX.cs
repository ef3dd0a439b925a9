/*
 * Declares sbyte enum XDR with consecutive values zero through four.
 */
namespace A
{
 public enum XDR : sbyte
 {
  R = 0, L = 1, S = 2, U = 3, W = 4
 }
}
