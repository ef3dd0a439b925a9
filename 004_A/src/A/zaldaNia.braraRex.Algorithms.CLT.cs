/*
 * One SpecialName-marked member S that returns a bool.
 */
using System.Runtime.CompilerServices;

namespace A
{
    internal interface CLT
    {
        [SpecialName]
        bool S();
    }
}
