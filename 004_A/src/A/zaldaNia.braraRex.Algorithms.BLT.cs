/*
 * One SpecialName-marked void member S that takes a bool.
 */
using System.Runtime.CompilerServices;

namespace A
{
    internal interface BLT
    {
        [SpecialName]
        void S(bool S);
    }
}
