/*
 * Declares internal PIA with int-indexed methods returning JWA, double or int, plus members
 * involving YXR, OXR and GRR.
 */
namespace A
{
 internal interface PIA
 {
  JWA U(int R);
  JWA W(int R);
  JWA M(int R);
  double I(int R);
  double V(int R);
  double J(int R);
  int T(int R);
  [System.Runtime.CompilerServices.SpecialName]
  YXR O();
  void K(OXR R);
  GRR G();
 }
}
