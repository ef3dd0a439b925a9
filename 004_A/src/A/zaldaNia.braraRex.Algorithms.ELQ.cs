/*
 * One method G that takes an HD and an array of JLQ and returns an HD.
 */
using System.Runtime.CompilerServices;

namespace A
{
    internal interface ELQ
    {
        HD G(HD S, JLQ[] T);
    }
}
