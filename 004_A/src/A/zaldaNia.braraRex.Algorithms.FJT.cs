/*
 * One method ZT that takes a QUQ and an NHQ.
 */
using System.Runtime.CompilerServices;

namespace A
{
    internal interface FJT
    {
        void ZT(QUQ S, NHQ T);
    }
}
