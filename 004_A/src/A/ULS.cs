/*
 * A SpecialName method taking an SPS and two parameterless void methods; ZAS extends this
 * contract.
 */
namespace A
{
  internal interface ULS
  {
    // methods
    [System.Runtime.CompilerServices.SpecialName]
    void WN(SPS W);
    void NN();
    void SN();
  }
}
