/*
 * Declares edge label info whose only member is an object Id.
 */
namespace zaldaNia.Layout.Multipage
{
  public interface IEdgeLabelInfo
  {
    object Id { get; }
  }
}
