/*
 * Two operations on a TWT with a CIT and a BIT; HT also takes an MTT.
 */
using System.Runtime.CompilerServices;

namespace A
{
    public interface DIT
    {
        void UT(TWT S, CIT T, BIT Q);

        void HT(TWT S, CIT T, BIT Q, MTT Z);
    }
}
