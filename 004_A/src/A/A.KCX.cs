/*
 * Declares internal XOA with methods taking a VGA or a TOA, two parameterless bool methods, and
 * many methods taking a VAR plus a double.
 */
namespace A
{
 internal interface XOA
 {
  void G(VGA R);
  void F(TOA R);
  bool D();
  void Z(TOA R);
  bool Q();
  void P(OXR R, double L);
  void H(VAR R, double L);
  void AR(VAR R, double L);
  void XR(VAR R, double L);
  void RR(VAR R, double L);
  void LR(VAR R, double L);
  void SR(VAR R, double L);
  void MR(VAR R);
  void UR(VAR R, BCA L);
  void WR(VAR R, double L, double S);
  /// <summary>
  /// IR and VR return the nested types ZKA.FKA and ZKA.DKA from a ZKA and an object.
  /// </summary>
  ZKA.FKA IR(ZKA R, object L);
  ZKA.DKA VR(ZKA R, object L);
 }
}
