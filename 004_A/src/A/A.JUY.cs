/*
 * Declares sbyte enum UBR with the even values 0, 2 and 4.
 */
namespace A
{
 public enum UBR : sbyte
 {
  R = 0, L = 2, S = 4
 }
}
