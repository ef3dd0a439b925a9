/*
 * Sixteen sequential sbyte values, S through D, numbered 0 to 15, so every value fits in four
 * bits.
 */
using System.Runtime.CompilerServices;

namespace A
{
    public enum CQT : sbyte
    {
        S = 0,
        T = 1,
        Q = 2,
        Z = 3,
        G = 4,
        I = 5,
        U = 6,
        H = 7,
        W = 8,
        O = 9,
        K = 10,
        F = 11,
        M = 12,
        P = 13,
        R = 14,
        D = 15
    }
}
