/*
 * Extends CWQ with members that change state: void operations taking doubles or another CWQ,
 * SpecialName-marked double getters O, K and F, and void members ST, TT and QT that each take one
 * double.
 */
using System.Runtime.CompilerServices;

namespace A
{
    internal interface BWQ : CWQ
    {
        void P();

        void R(CWQ S);

        void D(double S, double T, double Q);

        void L(CWQ S, double T);

        void J();

        void V(double S);

        [SpecialName]
        double O();

        [SpecialName]
        void ST(double S);

        [SpecialName]
        double K();

        [SpecialName]
        void TT(double S);

        [SpecialName]
        double F();

        [SpecialName]
        void QT(double S);

        void ZT(double S, double T, double Q);

        void GT(double S);
    }
}
