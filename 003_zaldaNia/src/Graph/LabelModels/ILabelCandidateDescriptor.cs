using zaldaNia.Annotations;

namespace zaldaNia.Graph.LabelModels
{
  /// <summary>
  /// Rates a place of a label for automatic labeling; found through a label model's context or
  /// lookup, or through a <see cref="ILabelCandidateDescriptorProvider"/> of the graph.
  /// </summary>
  public interface ILabelCandidateDescriptor
  {
    /// <summary>Gets whether the place lies outside the label's owner.</summary>
    bool ExternalCandidate { get; }

    /// <summary>Gets how much the place is worth, from 0 to 1.</summary>
    double Profit { get; }

    /// <summary>Gets the penalty, from 0 to 1, for overlapping a node at this place.</summary>
    double NodeOverlapPenalty { get; }

    /// <summary>Gets the penalty, from 0 to 1, for overlapping an edge at this place.</summary>
    double EdgeOverlapPenalty { get; }
  }

  /// <summary>
  /// A <see cref="ILabelCandidateDescriptor"/> with settable values.
  /// </summary>
  public class LabelCandidateDescriptor : ILabelCandidateDescriptor
  {
    /// <summary>Creates a descriptor of an inside place with profit 1 and no penalties.</summary>
    public LabelCandidateDescriptor()
    {
      Profit = 1;
    }

    /// <inheritdoc/>
    public bool ExternalCandidate { get; set; }

    /// <inheritdoc/>
    public double Profit { get; set; }

    /// <inheritdoc/>
    public double NodeOverlapPenalty { get; set; }

    /// <inheritdoc/>
    public double EdgeOverlapPenalty { get; set; }
  }

  /// <summary>
  /// Gives the rating of places of labels, see <see cref="ILabelCandidateDescriptor"/>.
  /// </summary>
  public interface ILabelCandidateDescriptorProvider
  {
    /// <summary>
    /// Returns the rating of <paramref name="label"/> at <paramref name="parameter"/>, or
    /// <c>null</c> for none.
    /// </summary>
    [CanBeNull]
    ILabelCandidateDescriptor GetDescriptor([NotNull] ILabel label, [NotNull] ILabelModelParameter parameter);
  }
}
