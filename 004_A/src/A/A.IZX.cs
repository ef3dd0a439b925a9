/*
 * Declares int enum OFR, valued one through four, with no zero member.
 */
namespace A
{
 public enum OFR : int
 { R = 1, L = 2, S = 3, U = 4 }
}
