/*
 * Lists orientations whose values do not follow declaration order; None is -1.
 */
namespace zaldaNia.Layout
{
  public enum LayoutOrientation : sbyte
  {
    TopToBottom,
    BottomToTop = 2,
    LeftToRight = 1,
    RightToLeft = 3,
    AutoDetect = 5,
    None = -1,
  }
}
