/*
 * Contract holding a single read-write int property L.
 */
namespace A
{
  public interface PKN
  {
    // properties
    int L
    { get; set; }
  }
}
