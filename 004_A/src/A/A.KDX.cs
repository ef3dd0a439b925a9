/*
 * Declares internal XQA: the SpecialName methods G, F and D take a VEA, an int and a UEA, and K
 * takes nothing.
 */
namespace A
{
 internal interface XQA
 {
  [System.Runtime.CompilerServices.SpecialName]
  void G(VEA R);
  [System.Runtime.CompilerServices.SpecialName]
  void F(int R);
  [System.Runtime.CompilerServices.SpecialName]
  void D(UEA R);
  void K();
 }
}
