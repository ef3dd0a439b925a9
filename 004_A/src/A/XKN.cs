/*
 * RKN.F and RKN.O return this type; it offers methods taking a VI, an NJ or a KJ, two G overloads
 * with and without a VI, read-only KJ, WY, MSN and int properties, and a read-write NQ property U.
 */
using ComponentModel = System.ComponentModel;
using IEnumerator = System.Collections.IEnumerator;
using ICloneable = System.ICloneable;
using IComparer = System.Collections.IComparer;
using IList = System.Collections.IList;
using Debug = System.Diagnostics.Debug;
using SystemException = System.SystemException;

namespace A
{
  public interface XKN
  {
    void Z(VI W);
    void J(NJ W);
    KJ P
    { get; }

    void G(VI W);
    void G();
    WY L
    { get; }

    void T(KJ W);
    MSN R
    { get; }

    int M
    { get; }

    NQ U
    { get; set; }
  }
}
