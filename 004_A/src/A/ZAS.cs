/*
 * Extends ULS with one SpecialName method taking an SJS.
 */
namespace A
{
  internal interface ZAS : ULS
  {
    // methods
    [System.Runtime.CompilerServices.SpecialName]
    void HN(SJS W);
  }
}
