/*
 * Lists three node labeling policies, RayLike, RayLikeLeaves and Horizontal, valued 0 to 2.
 */
namespace zaldaNia.Layout.Tree
{
  public enum NodeLabelingPolicy : sbyte
  {
    RayLike,
    RayLikeLeaves,
    Horizontal,
  }
}
