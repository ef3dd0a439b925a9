namespace zaldaNia.Layout.Router.Polyline
{
  /// <summary>
  /// Receives the decomposition events as well as the setup and cleanup hooks for a partition run.
  /// </summary>
  public interface IGraphPartitionExtension : IDecompositionListener
  {
    /// <summary>
    /// Called with the configuration before the partition is used.
    /// </summary>
    void PreparePartition(PathSearchConfiguration configuration, GraphPartition graphPartition);

    /// <summary>Called after a <see cref="GraphPartition" /> run is finished.</summary>
    void CleanUp();
  }
}
