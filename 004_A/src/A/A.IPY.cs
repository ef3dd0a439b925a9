/*
 * Declares internal KQA, made of parameterless SpecialName members. U returns another KQA, so
 * calls can chain from one instance to the next.
 */
namespace A
{
 internal interface KQA
 {
  [System.Runtime.CompilerServices.SpecialName]
  KQA U();
  [System.Runtime.CompilerServices.SpecialName]
  ZY W();
  [System.Runtime.CompilerServices.SpecialName]
  bool M();
  [System.Runtime.CompilerServices.SpecialName]
  bool I();
  [System.Runtime.CompilerServices.SpecialName]
  int V();
 }
}
