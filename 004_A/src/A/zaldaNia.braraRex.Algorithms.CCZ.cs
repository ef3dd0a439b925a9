/*
 * Two sbyte values: S is 0 and T is 1.
 */
namespace A
{
    public enum CCZ : sbyte
    {
        S = 0,
        T = 1
    }
}
