/*
 * Single SpecialName-marked member U that yields a GCQ.
 */
using System.Runtime.CompilerServices;

namespace A
{
    internal interface BCQ
    {
        [SpecialName]
        GCQ U();
    }
}
