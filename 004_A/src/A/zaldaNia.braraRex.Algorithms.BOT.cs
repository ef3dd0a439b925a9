/*
 * Three sequential sbyte values, S through Q, numbered 0 to 2.
 */
namespace A
{
    public enum BOT : sbyte
    {
        S = 0,
        T = 1,
        Q = 2
    }
}
