/*
 * Maps a VE to an NIT and a TD to an OIT.
 */
using System.Runtime.CompilerServices;

namespace A
{
    public interface CIT
    {
        NIT Z(VE S);

        OIT Q(TD S);
    }
}
