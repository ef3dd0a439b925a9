namespace zaldaNia.Layout
{
  using zaldaNia.Annotations;
  using zaldaNia.Graph;

  public partial class LayoutGraphAdapter
  {
    /// <summary>
    /// Stands in the layout graph for a node of the adapted graph where the layout graph needs an
    /// object of its own; data providers over the adapted graph (<see cref="DataProviderAdapter{TKey,TValue}"/>)
    /// look through it to <see cref="Item"/>.
    /// </summary>
    internal sealed class NodeHolder
    {
      internal NodeHolder([NotNull] INode item)
      {
        Item = item;
      }

      /// <summary>Gets the node of the adapted graph.</summary>
      [NotNull]
      public INode Item { get; private set; }
    }

    /// <summary>
    /// Stands in the layout graph for an edge of the adapted graph where the layout graph needs an
    /// object of its own; data providers look through it to <see cref="Item"/>.
    /// </summary>
    internal sealed class EdgeHolder
    {
      internal EdgeHolder([NotNull] IEdge item)
      {
        Item = item;
      }

      /// <summary>Gets the edge of the adapted graph.</summary>
      [NotNull]
      public IEdge Item { get; private set; }
    }
  }
}
