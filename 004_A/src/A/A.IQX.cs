/*
 * Declares KRR, an HXR whose eight members match NXR's signature for signature.
 */
namespace A
{
 public interface KRR : HXR
 {
  void D(object R, object L);
  object O(object R);
  void Z(object R, bool L);
  bool K(object R);
  void Q(object R, double L);
  double G(object R);
  void P(object R, int L);
  int F(object R);
 }
}
