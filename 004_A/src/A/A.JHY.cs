/*
 * Declares internal int enum QAL, where R is one and L is zero.
 */
namespace A
{
 internal enum QAL : int
 { R = 1, L = 0 }
}
