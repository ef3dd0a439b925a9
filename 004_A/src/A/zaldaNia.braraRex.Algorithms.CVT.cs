/*
 * Three operations on a TWT; T also takes a TD and returns a VE.
 */
using System.Runtime.CompilerServices;

namespace A
{
    internal interface CVT
    {
        void S(TWT S, ZE T, ZE Q);

        VE T(TWT S, TD T, ZE Q, ZE Z);

        void Q(TWT S, ZE T, ZE Q);
    }
}
