/*
 * Five int values 0 to 4 that select JMZ's operation: mirror vertically, mirror horizontally,
 * rotate, scale or translate.
 */
using System.Runtime.CompilerServices;

namespace A
{
    public enum AMZ : int
    {
        S,
        T,
        Q,
        Z,
        G
    }
}
