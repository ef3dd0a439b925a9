/*
 * Contract over JJN values: G, U and Z read a double, double or QR from a JJN; M and L build a JJN
 * from two doubles or a QR.
 */
using System.Collections;

namespace A
{
  internal interface RJN
  {
    double G(JJN W);
    double U(JJN W);
    QR Z(JJN W);
    JJN M(double W, double S);
    JJN L(QR W);
    /// <summary>
    /// R, T, P and NN, all four marked SpecialName, each return an IComparer.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    IComparer R();
    [System.Runtime.CompilerServices.SpecialName]
    IComparer T();
    [System.Runtime.CompilerServices.SpecialName]
    IComparer P();
    /// <summary>
    /// J, Q, V and D each take three JJN arguments, returning int for J and bool for the others.
    /// </summary>
    int J(JJN W, JJN S, JJN H);
    int I(YJN W, JJN S);
    bool Q(JJN W, JJN S, JJN H);
    bool V(JJN W, JJN S, JJN H);
    bool D(JJN W, JJN S, JJN H);
    YJN WN(JJN W, JJN S);
    [System.Runtime.CompilerServices.SpecialName]
    IComparer NN();
    bool SN(JJN[] W, JJN S);
  }
}
