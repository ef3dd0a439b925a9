/*
 * Seven sequential sbyte values, S through U, numbered 0 to 6.
 */
namespace A
{
    public enum DCT : sbyte
    {
        S = 0,
        T = 1,
        Q = 2,
        Z = 3,
        G = 4,
        I = 5,
        U = 6
    }
}
