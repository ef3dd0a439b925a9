/*
 * A read-write int property H and one bool method K.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
  public interface TKN
  {
    // properties
    int H
    {
      get;
      set;
    }

    bool K();
  }
}
