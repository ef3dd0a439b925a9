/*
 * Declares sbyte enum YIR with consecutive values zero through seven.
 */
namespace A
{
 public enum YIR : sbyte
 { R = 0, L = 1, S = 2, U = 3, W = 4, M = 5, I = 6, V = 7 }
}
