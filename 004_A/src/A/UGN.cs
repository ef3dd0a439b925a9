/*
 * Extends QEN with two read-only properties, of types HGN and SLN.
 */
using ComponentModel = System.ComponentModel;

namespace A
{
  public interface UGN : A.QEN
  {
    // properties
    HGN U
    { get; }

    SLN M
    { get; }
  }
}
