/*
 * Contract holding a single write-only int property W.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
  public interface NZH
  {
    // properties
    int W
    { set; }
  }
}
