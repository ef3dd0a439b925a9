/*
 * Lists group node modes starting at 1, so the default value 0 has no name.
 */
namespace zaldaNia.Layout.Organic
{
  public enum GroupNodeMode : sbyte
  {
    Normal = 1,
    FixBounds = 2,
    FixContents = 3,
  }
}
