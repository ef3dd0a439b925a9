/*
 * Declares int enum RRR, where R is one and L is zero.
 */
namespace A
{
 public enum RRR : int
 {
  R = 1, L = 0
 }
}
