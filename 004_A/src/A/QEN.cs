/*
 * Read-only NX and YR properties plus one read-write object property G.
 */
using ComponentModel = System.ComponentModel;

namespace A
{
  public interface QEN
  {
    // properties
    NX F
    { get; }

    YR O
    { get; }

    object G
    {
      get;
      set;
    }
  }
}
