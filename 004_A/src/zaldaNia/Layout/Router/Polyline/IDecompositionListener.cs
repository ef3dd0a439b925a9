using System.Collections;
using System.Collections.Generic;

namespace zaldaNia.Layout.Router.Polyline
{
  /// <summary>
  /// Interface for listeners for <see cref="PartitionCell" /> decomposition events.
  /// </summary>
  public interface IDecompositionListener
  {
    /// <summary>
    /// Called when a new cell is created.
    /// </summary>
    void OnCellCreated(PartitionCell createdCell);

    /// <summary>
    /// Called after a <see cref="PartitionCell" /> is subdivided.
    /// </summary>
    /// <param name="cell">The cell that is subdivided.</param>
    /// <param name="subCells">The sub cells of <paramref name="cell" />.</param>
    void OnCellSubdivided(PartitionCell cell, IList<object> subCells);

    /// <summary>
    /// Called after a cell is finalized.
    /// </summary>
    /// <param name="finalizedCell">The finalized cell.</param>
    void OnCellFinalized(PartitionCell finalizedCell);

    /// <summary>
    /// Called after a cell is unlocked.
    /// </summary>
    /// <param name="unlockedCell">The unlocked cell.</param>
    void OnCellUnlocked(PartitionCell unlockedCell);
  }
}
