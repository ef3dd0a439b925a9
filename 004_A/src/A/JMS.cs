/*
 * Internal contract of three methods, two of them marked with the SpecialName attribute.
 */
namespace A
{
  internal interface JMS
  {
    // methods
    [System.Runtime.CompilerServices.SpecialName]
    void HN(DTS W);
    void CN();
    [System.Runtime.CompilerServices.SpecialName]
    int KN();
  }
}
