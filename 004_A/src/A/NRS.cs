/*
 * One method taking an SPS and one SpecialName method returning a GJ.
 */
namespace A
{
  internal interface NRS
  {
    // methods
    void GN(SPS W);
    // properties
    [System.Runtime.CompilerServices.SpecialName]
    GJ L();
  }
}
