/*
 * Lists two tiling policies: Squarified is 0 and SliceAndDice is 1.
 */
namespace zaldaNia.Layout.Tree
{
  public enum TilingPolicy : sbyte
  {
    Squarified,
    SliceAndDice,
  }
}
