/*
 * Lists three initial placements, Random, Zero and AsIs, valued 0 to 2.
 */
namespace zaldaNia.Layout.Organic
{
  public enum InitialPlacement : sbyte
  {
    Random,
    Zero,
    AsIs,
  }
}
