/*
 * Internal short-backed enum with two values, 0 and 1.
 */
namespace A
{
  internal enum UYS : short
  {
    W = 0x0,
    S = 0x1
  }
}
