/*
 * SpecialName-marked ZT taking an SPQ and IT returning an int, plus a plain GT.
 */
using System.Runtime.CompilerServices;

namespace A
{
    internal interface EFQ
    {
        [SpecialName]
        void ZT(SPQ S);

        void GT();

        [SpecialName]
        int IT();
    }
}
