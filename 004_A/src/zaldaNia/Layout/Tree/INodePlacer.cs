using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Tree
{
  /// <summary>
  /// Interface for node placer that places nodes on the tree structure.
  /// </summary>
  public interface INodePlacer
  {
    /// <summary>
    /// Fills connectorMap with the connector data for the children of localRoot.
    /// </summary>
    void DetermineChildConnectors(Node localRoot, IDataMap connectorMap);

    /// <summary>
    /// Places the subtree of localRoot using the shapes already given by both providers.
    /// </summary>
    TreeLayout.SubtreeShape PlaceSubtree(IDataProvider nodeShapeProvider, IDataProvider subtreeShapeProvider, LayoutGraph graph, Node localRoot, ParentConnectorDirection parentConnectorDirection);

    /// <summary>
    /// May return a processor that runs before and after the placement.
    /// </summary>
    IProcessor CreateProcessor(TreeLayout layouter, LayoutGraph graph, Node currentRoot);
  }
}
