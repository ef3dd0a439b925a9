/*
 * Declares internal short enum ZAL with two values, zero and one.
 */
namespace A
{
 internal enum ZAL : short
 {
  R = 0, L = 1
 }
}
