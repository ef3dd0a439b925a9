/*
 * Forty-one methods over XKN, VI, NJ, GKN and UKN values; RN, MN, PN and QN each come in two
 * overloads, the longer one appending a DFN to the shorter one's parameters.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
  public interface ZKN
  {
    /// <summary>
    /// BN and AN share one signature, a bool and an int to an XKN, so only the name chooses between
    /// them.
    /// </summary>
    XKN BN(bool W, int S);
    XKN AN(bool W, int S);
    void JN(XKN W, bool S);
    GJ TN(NJ W);
    void ZS(NJ W);
    void UN(VI W);
    void ZN(VI W);
    VI RN(NJ W, bool S);
    VI RN(NJ W, bool S, DFN H);
    NJ XN(VI W);
    VI MN(XKN W, VI S, NJ H);
    VI MN(XKN W, VI S, NJ H, DFN K);
    void LN(VI W);
    VI HS(XKN W, object S);
    VI PN(XKN W, NJ S);
    VI PN(XKN W, NJ S, DFN H);
    VI BS(XKN W, OX.FX S, NJ[] H);
    void AS(VI W);
    /// <summary>
    /// OS and ES take identical parameters and return an NJ, as do GS and US with three parameters.
    /// </summary>
    NJ OS(VI W, VI S, NJ H, bool K, bool F);
    NJ ES(VI W, VI S, NJ H, bool K, bool F);
    NJ GS(VI W, VI S, NJ H);
    NJ US(VI W, VI S, NJ H);
    NJ MS(XKN W, NJ S, VI H);
    NJ LS(NJ W);
    VI RS(XKN W, NJ S);
    NJ XS(VI W);
    GKN DN(VI W);
    GKN WS(VI W, VI S, NJ H);
    GKN QN(VI W, NJ S);
    GKN QN(VI W, NJ S, DFN H);
    GKN CS(VI W, object S, bool H);
    VI NS(VI W, XKN S, sbyte H);
    VI SS();
    /// <summary>
    /// VN, YN and IN each map an NJ to a UKN with the same signature.
    /// </summary>
    UKN VN(NJ W);
    UKN YN(NJ W);
    UKN IN(NJ W);
    void JS(NJ W);
    UKN TS(NJ W, bool S, VMN H);
    UKN PS(NJ W, object S, object H);
    NJ KS(VI W, VI S);
    VI FS(VI W, object S, XKN H, NJ K);
  }
}
