/*
 * Two-valued int enumeration: S is 0 and T is 1.
 */
namespace A
{
    public enum ACZ : int
    {
        S,
        T
    }
}
