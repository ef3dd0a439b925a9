/*
 * Declares a factory that records layering constraints between nodes named by id objects and
 * exposes them through Memento.
 */
namespace zaldaNia.Layout.Hierarchic
{
  public interface ILayerConstraintFactory
  {
    object Memento { get; }

    void Dispose();

    ILayerConstraint AddPlaceNodeBelowConstraint(object referenceId, object belowId);

    /// <summary>
    /// This overload adds minDistance and weight, and weight defaults to 0; the two-argument form
    /// takes neither.
    /// </summary>
    ILayerConstraint AddPlaceNodeBelowConstraint(object referenceId, object belowId, int minDistance, int weight = 0);

    ILayerConstraint AddPlaceNodeAboveConstraint(object referenceId, object aboveId);

    ILayerConstraint AddPlaceNodeAboveConstraint(object referenceId, object aboveId, int minDistance, int weight = 0);

    ILayerConstraint AddPlaceNodeInSameLayerConstraint(object referenceId, object sameLayerId);

    ILayerConstraint AddPlaceNodeAtTopConstraint(object nodeId);

    ILayerConstraint AddPlaceNodeAtBottomConstraint(object nodeId);

    void RemoveConstraints(object nodeId);
  }
}
