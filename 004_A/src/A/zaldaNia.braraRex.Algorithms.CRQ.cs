/*
 * Extends QBQ with SpecialName-marked members that return OD, KD and two VE values, and members
 * that take a ZDQ or an MD.
 */
using System.Runtime.CompilerServices;

namespace A
{
    internal interface CRQ : QBQ
    {
        [SpecialName]
        OD PT();

        [SpecialName]
        KD XT();

        [SpecialName]
        void RT(ZDQ S);

        [SpecialName]
        void DT(MD S);

        [SpecialName]
        VE KT();

        [SpecialName]
        VE OT();
    }
}
