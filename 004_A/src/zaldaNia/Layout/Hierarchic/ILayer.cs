/*
 * Declares one layer of the hierarchic layout: its nodes, same-layer edges, type, index and row,
 * with add, remove and reorder operations.
 */
using zaldaNia.Algorithms;
using zaldaNia.Layout.Grid;

namespace zaldaNia.Layout.Hierarchic
{
  public interface ILayer
  {
    void Add(Node node);

    void AddSameLayerEdge(Edge edge);

    YList SameLayerEdges { get; }

    void Remove(Node node);

    void Remove();

    NodeList List { get; }

    void SetNodeOrder(YList list);

    LayerType Type { get; }

    int Index { get; }

    RowDescriptor Row { get; set; }
  }
}
