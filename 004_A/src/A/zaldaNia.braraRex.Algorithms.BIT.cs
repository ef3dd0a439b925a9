/*
 * An int-returning H, two lookups that yield MIT, a void U, and Z returning another BIT.
 */
using System.Runtime.CompilerServices;

namespace A
{
    public interface BIT
    {
        int H();

        MIT G(int S);

        MIT I(FQT S, int T);

        void U(int S);

        BIT Z();
    }
}
