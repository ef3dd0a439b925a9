/*
 * Declares internal YQA: the SpecialName method XR takes an OEA, and RR and AR take nothing.
 */
namespace A
{
 internal interface YQA
 {
  [System.Runtime.CompilerServices.SpecialName]
  void XR(OEA R);
  void RR();
  void AR();
 }
}
