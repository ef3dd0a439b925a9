/*
 * Bit flags. O equals T or G, F covers S through I, M covers U, H and W, and K repeats the value
 * of H.
 */
namespace A
{
    [System.Flags]
    public enum COT : int
    {
        S = 0x1,
        T = 0x2,
        Q = 0x4,
        Z = 0x8,
        G = 0x10,
        I = 0x20,
        U = 0x40,
        H = 0x80,
        W = 0x100,
        O = 0x12,
        K = 0x80,
        F = 0x3F,
        M = 0x1C0
    }
}
