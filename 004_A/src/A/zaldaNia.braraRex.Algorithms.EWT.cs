/*
 * Indexed list of points: JMZ reads Z() as the count and G(i) for each i below it.
 */
using System.Runtime.CompilerServices;

namespace A
{
    public interface EWT
    {
        int Z();

        AB G(int S);

        void I(int S, double T, double Q);

        void U(double S, double T);

        void H();

        AB O { get; set; }
        AB W { get; set; }
    }
}
