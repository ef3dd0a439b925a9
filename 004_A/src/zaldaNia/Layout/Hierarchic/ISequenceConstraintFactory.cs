/*
 * Declares a factory that records node order constraints by id and exposes them through Memento;
 * unlike the layer constraint factory, its adders return nothing.
 */
namespace zaldaNia.Layout.Hierarchic
{
  public interface ISequenceConstraintFactory
  {
    object Memento { get; }

    void Dispose();

    void AddPlaceBeforeConstraint(object referenceId, object beforeId);

    void AddPlaceAfterConstraint(object referenceId, object afterId);

    void AddPlaceAtHeadConstraint(object nodeId);

    void AddPlaceAtTailConstraint(object nodeId);
  }
}
