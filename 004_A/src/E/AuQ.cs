/*
 * Declares an sbyte enumeration with the values 0, 3 and 4, leaving 1 and 2 unnamed.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace E
{
    public enum AuQ : sbyte
    {
        J = 0,
        o = 3,
        l = 4
    }
}
