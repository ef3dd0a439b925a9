/*
 * Seventeen members, nine of which take a VI, most of them alongside a double; EN and GN return
 * the nested EOS types FOS and OOS.
 */
namespace A
{
  internal interface TKS
  {
    void T(DES W);
    void P(NFS W);
    bool J();
    void I(NFS W);
    bool Q();
    void V(NJ W, double S);
    void D(VI W, double S);
    void WN(VI W, double S);
    void NN(VI W, double S);
    void SN(VI W, double S);
    void HN(VI W, double S);
    void CN(VI W, double S);
    void KN(VI W, MES S);
    void FN(VI W, double S, double H);
    void ON(VI W);
    EOS.FOS EN(EOS W, object S);
    EOS.OOS GN(EOS W, object S);
  }
}
