/*
 * Declares a layer constraint whose only member is a settable integer Priority.
 */
namespace zaldaNia.Layout.Hierarchic
{
  public interface ILayerConstraint
  {
    int Priority { get; set; }
  }
}
