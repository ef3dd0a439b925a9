/*
 * Declares sbyte enum KFR: W is -1, then L through S run from 0 to 3.
 */
namespace A
{
 public enum KFR : sbyte
 {
  W = -1, L = 0, U = 1, R = 2, S = 3
 }
}
