/*
 * Lists orientations that match LayoutOrientation's values 0 to 3, but AutoDetect is 4 here.
 */
namespace zaldaNia.Layout.Orthogonal
{
  public enum SubstructureOrientation : sbyte
  {
    TopToBottom,
    BottomToTop = 2,
    LeftToRight = 1,
    RightToLeft = 3,
    AutoDetect = 4,
  }
}
