/*
 * Extends UQ with a read-write property ZZ whose own type is UQ.
 */
using ComponentModel = System.ComponentModel;

namespace A
{
  public interface PON : A.UQ
  {
    // properties
    A.UQ ZZ
    { get; set; }
  }
}
