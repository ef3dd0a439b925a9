/*
 * Declares an indexed sequence of layers with insert, remove and size operations.
 */
namespace zaldaNia.Layout.Hierarchic
{
  public interface ILayers
  {
    int Size();

    ILayer GetLayer(int index);

    ILayer Insert(LayerType type, int position);

    void Remove(int index);

    ILayers CreateInstance();
  }
}
