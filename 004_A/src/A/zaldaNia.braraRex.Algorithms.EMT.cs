/*
 * Four sequential sbyte values, S through Z, numbered 0 to 3.
 */
namespace A
{
    public enum EMT : sbyte
    {
        S = 0,
        T = 1,
        Q = 2,
        Z = 3
    }
}
