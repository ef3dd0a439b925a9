/*
 * Extends QEN with one read-only property U of type KGN.
 */
namespace A
{
  public interface VEN : A.QEN
  {
    // properties
    KGN U
    { get; }
  }
}
