/*
 * One method GT that combines a KHQ, a QUQ and a BWQ into a CWQ.
 */
using System.Runtime.CompilerServices;

namespace A
{
    internal interface BJT
    {
        CWQ GT(KHQ S, QUQ T, BWQ Q);
    }
}
