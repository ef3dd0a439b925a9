/*
 * One operation S that takes an SXT.
 */
using System.Runtime.CompilerServices;

namespace A
{
    public interface EPT
    {
        void S(SXT S);
    }
}
