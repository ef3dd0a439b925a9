/*
 * Declares internal JWA with parameterless double readers, eight single-double methods, two-double
 * methods returning IP or double, OXR consumers, an int result and a YXR result.
 */
namespace A
{
 internal interface JWA
 {
  double SR();
  double UR();
  /// <summary>
  /// WR through VR and the void methods K through H carry SpecialName, which marks a member name as
  /// special to tools and the runtime; SR and UR do not.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  double WR();
  [System.Runtime.CompilerServices.SpecialName]
  double MR();
  [System.Runtime.CompilerServices.SpecialName]
  double IR();
  [System.Runtime.CompilerServices.SpecialName]
  double VR();
  [System.Runtime.CompilerServices.SpecialName]
  void K(double R);
  [System.Runtime.CompilerServices.SpecialName]
  void G(double R);
  [System.Runtime.CompilerServices.SpecialName]
  void F(double R);
  [System.Runtime.CompilerServices.SpecialName]
  void D(double R);
  [System.Runtime.CompilerServices.SpecialName]
  void Z(double R);
  [System.Runtime.CompilerServices.SpecialName]
  void Q(double R);
  [System.Runtime.CompilerServices.SpecialName]
  void P(double R);
  [System.Runtime.CompilerServices.SpecialName]
  void H(double R);
  /// <summary>
  /// JR and TR share the signature (double, double) returning IP, while OR and KR take the same two
  /// doubles and return a double.
  /// </summary>
  IP JR(double R, double L);
  IP TR(double R, double L);
  double OR(double R, double L);
  double KR(double R, double L);
  void RR(OXR R);
  void AR(OXR R);
  int XR();
  [System.Runtime.CompilerServices.SpecialName]
  YXR LR();
}
}
