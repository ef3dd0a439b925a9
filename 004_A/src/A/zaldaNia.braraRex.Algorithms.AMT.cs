/*
 * Three sbyte values spaced two apart: S 0, T 2, Q 4.
 */
namespace A
{
    public enum AMT : sbyte
    {
        S = 0,
        T = 2,
        Q = 4
    }
}
