/*
 * Declares internal SQA: LR takes a VEA, SR takes nothing, and UR returns an int.
 */
namespace A
{
 internal interface SQA
 {
  [System.Runtime.CompilerServices.SpecialName]
  void LR(VEA R);
  void SR();
  [System.Runtime.CompilerServices.SpecialName]
  int UR();
 }
}
