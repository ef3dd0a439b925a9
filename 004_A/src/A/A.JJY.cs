/*
 * Declares internal QKA with four parameterless SpecialName members: two return double and two
 * return YKA.
 */
namespace A
{
 internal interface QKA
 {
  [System.Runtime.CompilerServices.SpecialName]
  double I();
  [System.Runtime.CompilerServices.SpecialName]
  double V();
  [System.Runtime.CompilerServices.SpecialName]
  YKA J();
  [System.Runtime.CompilerServices.SpecialName]
  YKA T();
 }
}
