/*
 * Declares NXR, an HXR that pairs, for object, bool, double and int, a void two-argument method
 * with a one-argument method returning that type.
 */
namespace A
{
 public interface NXR : HXR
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
