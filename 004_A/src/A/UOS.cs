/*
 * Twenty-two parameterless members, each marked SpecialName: thirteen return double, two MES, five
 * bool, one VI and one UOS. LVN.CN and PFS.T both take a UOS together with an NFS, so whatever
 * implements this is read through these members there.
 */
namespace A
{
  internal interface UOS
  {
    [System.Runtime.CompilerServices.SpecialName]
    MES KN();
    [System.Runtime.CompilerServices.SpecialName]
    double FN();
    [System.Runtime.CompilerServices.SpecialName]
    double ON();
    [System.Runtime.CompilerServices.SpecialName]
    double EN();
    [System.Runtime.CompilerServices.SpecialName]
    double GN();
    [System.Runtime.CompilerServices.SpecialName]
    double UN();
    [System.Runtime.CompilerServices.SpecialName]
    double ZN();
    [System.Runtime.CompilerServices.SpecialName]
    MES MN();
    [System.Runtime.CompilerServices.SpecialName]
    double RN();
    [System.Runtime.CompilerServices.SpecialName]
    double XN();
    [System.Runtime.CompilerServices.SpecialName]
    double TN();
    [System.Runtime.CompilerServices.SpecialName]
    double PN();
    [System.Runtime.CompilerServices.SpecialName]
    double AN();
    [System.Runtime.CompilerServices.SpecialName]
    VI LN();
    [System.Runtime.CompilerServices.SpecialName]
    bool SN();
    /// <summary>
    /// Returns the same interface type, so its result exposes this same set of members.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    UOS NN();
    [System.Runtime.CompilerServices.SpecialName]
    double BN();
    [System.Runtime.CompilerServices.SpecialName]
    double JN();
    [System.Runtime.CompilerServices.SpecialName]
    bool D();
    [System.Runtime.CompilerServices.SpecialName]
    bool WN();
    [System.Runtime.CompilerServices.SpecialName]
    bool HN();
    [System.Runtime.CompilerServices.SpecialName]
    bool CN();
  }
}
