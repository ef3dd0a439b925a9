/*
 * Two bool methods, one taking the Graph type from the Algorithms namespace and one taking an SPS.
 */
namespace A
{
  using IEnumerator = System.Collections.IEnumerator;
  internal interface OQS
  {
    // methods
    bool U(zaldaNia.jalsaTro.Algorithms.Graph W);
    bool Z(SPS W);
  }
}
