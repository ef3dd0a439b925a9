/*
 * Internal contract of two boolean checks, one on a Graph and one on an AGS.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
    internal interface DCC
    {
        bool V(zaldaNia.jalsaTro.Algorithms.Graph S);
        bool I(AGS S);
    }
}
