/*
 * Three operations on a TWT with a CIT; T also receives a TD.
 */
using System.Runtime.CompilerServices;

namespace A
{
    public interface FIT
    {
        void S(TWT S, CIT T);

        void T(TWT S, CIT T, TD Q);

        void Q(TWT S, CIT T);
    }
}
