namespace A
{
 internal interface QEA
 {
  [System.Runtime.CompilerServices.SpecialName]
  void I(VEA R);
  [System.Runtime.CompilerServices.SpecialName]
  bool V();
  [System.Runtime.CompilerServices.SpecialName]
  double J();
  [System.Runtime.CompilerServices.SpecialName]
  int T();
  bool O();
  void K();
  /// <summary>
  /// G and F return bool, while D, Z, Q and P return int for a VAR input.
  /// </summary>
  bool G(VAR R);
  bool F(VAR R);
  int D(VAR R);
  int Z(VAR R);
  int Q(VAR R);
  int P(VAR R);
 }
}
