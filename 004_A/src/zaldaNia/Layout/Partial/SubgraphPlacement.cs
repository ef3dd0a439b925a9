/*
 * Lists placements valued 2 and 3, so the default value 0 is unnamed.
 */
namespace zaldaNia.Layout.Partial
{
  public enum SubgraphPlacement : sbyte
  {
    Barycenter = 2,
    FromSketch = 3,
  }
}
