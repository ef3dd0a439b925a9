/*
 * Read-only view that exposes one PPT, two VE values (K and R), an int F and an untyped object P.
 */
using System.Runtime.CompilerServices;

namespace A
{
    public interface APT
    {
        PPT M { get; }

        VE K
        {
            get;
        }

        int F
        {
            get;
        }

        VE R
        {
            get;
        }

        object P
        {
            get;
        }
    }
}
