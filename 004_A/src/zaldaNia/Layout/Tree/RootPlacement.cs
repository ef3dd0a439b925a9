/*
 * Lists root placements valued 1 to 4, so the default value 0 is unnamed.
 */
namespace zaldaNia.Layout.Tree
{
  public enum RootPlacement : sbyte
  {
    Top = 1,
    Corner = 2,
    CornerSide = 3,
    CornerTop = 4,
  }
}
