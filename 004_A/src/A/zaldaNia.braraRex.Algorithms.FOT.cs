/*
 * Two sbyte bit flags, S 1 and T 2, which can be combined with OR.
 */
using System;

namespace A
{
    [System.Flags]
    public enum FOT : sbyte
    {
        S = 0x1,
        T = 0x2
    }
}
