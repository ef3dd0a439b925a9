/*
 * Four sequential int values, S through Z, numbered 0 to 3.
 */
namespace A
{
    public enum ECZ : int
    {
        S,
        T,
        Q,
        Z
    }
}
