/*
 * Three read-only properties, of types object, LPN and NJ.
 */
namespace A
{
  public interface PPN
  {
    object O
    { get; }

    LPN G
    { get; }

    NJ U
    { get; }
  }
}
