/*
 * Three members combine two CDT values into a new CDT; the others return an int or a double.
 */
using System.Runtime.CompilerServices;

namespace A
{
    internal interface CDT
    {
        CDT H(CDT S);

        CDT W(CDT S);

        CDT O(CDT S);

        int K();

        CDT F();

        int M(object S);

        double P();
    }
}
