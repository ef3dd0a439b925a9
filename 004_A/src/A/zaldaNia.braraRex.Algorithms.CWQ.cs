/*
 * Double-valued measures of itself or against another CWQ, a bool M, and U, which produces a BWQ
 * from another CWQ and a BWQ.
 */
using System.Runtime.CompilerServices;

namespace A
{
    internal interface CWQ
    {
        double G(CWQ S);

        double I();

        [SpecialName]
        double O();

        [SpecialName]
        double K();

        BWQ U(CWQ S, BWQ T);

        double H(CWQ S);

        double W(CWQ S);

        [SpecialName]
        double F();

        [SpecialName]
        bool M();
    }
}
