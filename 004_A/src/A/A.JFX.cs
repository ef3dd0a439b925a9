/*
 * Declares internal PNA, a YQA that adds the SpecialName method LR taking an OXL.
 */
namespace A
{
 internal interface PNA : YQA
 {
  [System.Runtime.CompilerServices.SpecialName]
  void LR(OXL R);
 }
}
