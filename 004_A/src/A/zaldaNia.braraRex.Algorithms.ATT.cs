/*
 * Single operation T that takes a TWT, a CIT and two BIT arguments.
 */
using System.Runtime.CompilerServices;

namespace A
{
    public interface ATT
    {
        void T(TWT S, CIT T, BIT Q, BIT Z);
    }
}
