/*
 * Declares node label info whose only member is an object Id.
 */
namespace zaldaNia.Layout.Multipage
{
  public interface INodeLabelInfo
  {
    object Id { get; }
  }
}
