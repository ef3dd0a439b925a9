using zaldaNia.Algorithms;

namespace zaldaNia.Layout {
/// <summary>
/// A simple implementation of the <see cref="IProfitModel"/> interface.
/// </summary>
public class SimpleProfitModel : IProfitModel {
    private const sbyte AtSource = 1;
    private const sbyte AtTarget = 2;
    private const sbyte AtMiddle = 4;

    /// <summary>
    /// Determines the profit of a given candidate.
    /// </summary>
    /// <remarks>
    /// Node labels always get a profit of 1; the profit of an edge label depends on its preferred placement along the edge.
    /// </remarks>
    /// <returns>the profit of the candidate.</returns>
    /// <param name="candidate">The candidate to calculate the profit for.</param>
    public virtual double GetProfit(LabelCandidate candidate) {
      // An owner that is not a node label is cast to an edge label; any other owner type throws
      // InvalidCastException.
      object owner = candidate.Owner;
      if (owner is INodeLabelLayout) {
        // NodeLabels are always fine
        return 1.0;
      }

      IEdgeLabelLayout edgeLabelLayout = (IEdgeLabelLayout)owner;
      sbyte placeAlong = (sbyte)edgeLabelLayout.PreferredPlacementDescriptor.PlaceAlongEdge;
      double sideOffset = 0;

      // Unknown placements count as the middle. sideOffset is always 0, so the score is 1 - |2x|:
      // source scores 1, middle 0, target -1.
      double x = 0.5;
      switch (placeAlong) {
      case AtSource:
        x = 0.0;
        break;

      case AtTarget:
        x = 1.0;
        break;

      case AtMiddle:
        x = 0.5;
        break;
      }
      return (1 - System.Math.Abs((x - sideOffset) * 2));
    }
}
}
