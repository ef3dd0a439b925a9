/*
 * Declares internal YKA, made entirely of parameterless SpecialName members returning BCA, double,
 * VAR, bool or YKA.
 */
namespace A
{
 internal interface YKA
 {
  [System.Runtime.CompilerServices.SpecialName]
  BCA UR();
  [System.Runtime.CompilerServices.SpecialName]
  double WR();
  [System.Runtime.CompilerServices.SpecialName]
  double MR();
  [System.Runtime.CompilerServices.SpecialName]
  double IR();
  [System.Runtime.CompilerServices.SpecialName]
  double VR();
  [System.Runtime.CompilerServices.SpecialName]
  double JR();
  [System.Runtime.CompilerServices.SpecialName]
  double TR();
  /// <summary>
  /// UR and OR are the only members returning BCA, and the doubles WR through TR are declared
  /// between them.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  BCA OR();
  [System.Runtime.CompilerServices.SpecialName]
  double GR();
  [System.Runtime.CompilerServices.SpecialName]
  double FR();
  [System.Runtime.CompilerServices.SpecialName]
  double DR();
  [System.Runtime.CompilerServices.SpecialName]
  double ZR();
  [System.Runtime.CompilerServices.SpecialName]
  double YR();
  [System.Runtime.CompilerServices.SpecialName]
  VAR KR();
  [System.Runtime.CompilerServices.SpecialName]
  bool AR();
  /// <summary>
  /// RR returns another YKA, so calls can step from one instance to the next.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  YKA RR();
  [System.Runtime.CompilerServices.SpecialName]
  double QR();
  [System.Runtime.CompilerServices.SpecialName]
  double PR();
  /// <summary>
  /// H, XR, LR and SR return bool, as AR does earlier, giving five bool members in all.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  bool H();
  [System.Runtime.CompilerServices.SpecialName]
  bool XR();
  [System.Runtime.CompilerServices.SpecialName]
  bool LR();
  [System.Runtime.CompilerServices.SpecialName]
  bool SR();
 }
}
