namespace zaldaNia.Layout.Router.Polyline
{
  /// <summary>
  /// Interface for providing notifications about newly created 
  /// <see cref="PartitionCell" />s during the path search.
  /// </summary>
  public interface IDynamicDecomposition
  {
    /// <summary>
    /// Registers a listener for cell events during the path search.
    /// </summary>
    void AddDynamicDecompositionListener(IDecompositionListener listener);

    /// <summary>
    /// Counterpart of AddDynamicDecompositionListener.
    /// </summary>
    void RemoveDynamicDecompositionListener(IDecompositionListener listener);
  }
}
