using System.Collections.Generic;

namespace zaldaNia.Layout.Router.Polyline
{
  /// <summary>
  /// Base for <see cref="IGraphPartitionExtension" />s that only need some of the hooks: it keeps the
  /// partition given to <see cref="PreparePartition" /> until
  /// <see cref="CleanUp" /> and ignores all decomposition events.
  /// </summary>
  public abstract class GraphPartitionExtensionAdapter : IGraphPartitionExtension
  {
    private GraphPartition graphPartition;

    /// <summary>The partition of the current run, or <see langword="null" /> outside a run.</summary>
    protected internal virtual GraphPartition GraphPartition
    {
      get { return graphPartition; }
    }

    public virtual void PreparePartition(PathSearchConfiguration configuration, GraphPartition graphPartition)
    {
      this.graphPartition = graphPartition;
    }

    public virtual void CleanUp()
    {
      graphPartition = null;
    }

    public virtual void OnCellCreated(PartitionCell createdCell)
    {
    }

    public virtual void OnCellSubdivided(PartitionCell cell, IList<object> subCells)
    {
    }

    public virtual void OnCellFinalized(PartitionCell finalizedCell)
    {
    }

    public virtual void OnCellUnlocked(PartitionCell unlockedCell)
    {
    }
  }
}
