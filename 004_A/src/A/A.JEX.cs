/*
 * Declares sbyte enum PIR, listed out of order: R=-1, L=0, S=1, then U, W and M run from 4 to 6.
 */
namespace A
{
 public enum PIR : sbyte
 {
  S = 1, L = 0, R = -1, U = 4, W = 5, M = 6
 }
}
