/*
 * Declares int enum XVR with two values, zero and one.
 */
namespace A
{
 public enum XVR : int
 {
  R = 0, L = 1
 }
}
