/*
 * Lists four component assignment strategies, valued 0 to 3 in order.
 */
namespace zaldaNia.Layout.Partial
{
  public enum ComponentAssignmentStrategy : sbyte
  {
    Single,
    Connected,
    Clustering,
    Customized,
  }
}
