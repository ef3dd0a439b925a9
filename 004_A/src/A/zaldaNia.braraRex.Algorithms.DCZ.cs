/*
 * Four single-bit sbyte flags, 1, 2, 4 and 8, which can be combined with OR.
 */
using System;

namespace A
{
    [System.Flags]
    public enum DCZ : sbyte
    {
        S = 1,
        T = 2,
        Q = 4,
        Z = 8
    }
}
