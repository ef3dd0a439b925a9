/*
 * Extends FD with four IAQ-keyed methods that take an object, bool, double or int.
 */
using System.Runtime.CompilerServices;

namespace A
{
    internal interface FAQ : FD
    {
        void TT(IAQ S, object T);

        void QT(IAQ S, bool T);

        void ZT(IAQ S, double T);

        void GT(IAQ S, int T);
    }
}
