/*
 * Contract holding a single read-only object property H.
 */
namespace A
{
  public interface YPN
  {
    // properties
    object H
    { get; }
  }
}
