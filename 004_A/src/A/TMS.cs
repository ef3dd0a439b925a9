/*
 * A parameterless method R and three one-argument SpecialName methods taking a DTS, an int and an
 * ITS.
 */
namespace A
{
  internal interface TMS
  {
    void R();
    // methods
    [System.Runtime.CompilerServices.SpecialName]
    void T(DTS W);
    [System.Runtime.CompilerServices.SpecialName]
    void P(int W);
    [System.Runtime.CompilerServices.SpecialName]
    void J(ITS W);
  }
}
