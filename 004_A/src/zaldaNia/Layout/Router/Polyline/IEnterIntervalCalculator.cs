using System.Collections;
using System.Collections.Generic;

namespace zaldaNia.Layout.Router.Polyline
{
  /// <summary>
  /// Interface for algorithms to calculate possible enter intervals for a <see cref="CellEntrance" />.
  /// </summary>
  public interface IEnterIntervalCalculator
  {
    /// <summary>
    /// Appends one or more possible enter intervals to the current list of enter intervals.
    /// </summary>
    /// <param name="currentEntrance">The entrance of the current <see cref="PartitionCell" />
    /// to find enter intervals for.</param>
    /// <param name="commonInterval">The interval where the two cells touch each other.</param>
    /// <param name="allEnterIntervals">List of all possible enter intervals containing the received enter intervals.
    /// Can be added instances of <see cref="OrthogonalInterval" /> and
    /// <see cref="BusDescriptor" />.</param>
    /// <param name="context">Short cut to access context specific information.</param>
    void AppendEnterIntervals(CellEntrance currentEntrance, PartitionCell enteredCell, OrthogonalInterval commonInterval, IList<object> allEnterIntervals, PathSearchContext context);
  }
}
