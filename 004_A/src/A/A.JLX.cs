/*
 * Declares sbyte enum RDR with consecutive values zero through two.
 */
namespace A
{
 public enum RDR : sbyte
 {
  R = 0, L = 1, S = 2
 }
}
