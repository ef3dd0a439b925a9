/*
 * U, Z and M each take an MJN and return one, R returns an MJN without arguments, and the rest
 * yield int or double.
 */
namespace A
{
  internal interface MJN
  {
    MJN U(MJN W);
    MJN Z(MJN W);
    MJN M(MJN W);
    int L();
    MJN R();
    int T(object W);
    double P();
  }
}
