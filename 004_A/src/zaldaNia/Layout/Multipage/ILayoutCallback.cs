/*
 * Declares a single callback that receives the MultiPageLayoutResult when layout is done.
 */
namespace zaldaNia.Layout.Multipage
{
  public interface ILayoutCallback
  {
    void LayoutDone(MultiPageLayoutResult result);
  }
}
