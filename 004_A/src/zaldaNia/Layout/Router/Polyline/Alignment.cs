/*
 * Lists alignments as signs: Min is -1, Any is 0 and Max is 1.
 */
namespace zaldaNia.Layout.Router.Polyline
{
  public enum Alignment : sbyte
  {
    Min = -1,
    Max = 1,
    Any = 0,
  }
}
