using System.Collections.Generic;
using zaldaNia.Annotations;
using zaldaNia.Geometry;

namespace zaldaNia.Graph.LabelModels
{
  /// <summary>
  /// Places labels relative to their owner; a <see cref="ILabelModelParameter"/> names one place.
  /// </summary>
  public interface ILabelModel : ILookup
  {
    /// <summary>
    /// Returns where <paramref name="parameter"/> puts <paramref name="label"/>, with the label's
    /// preferred size.
    /// </summary>
    [NotNull]
    IOrientedRectangle GetGeometry([NotNull] ILabel label, [NotNull] ILabelModelParameter parameter);

    /// <summary>
    /// Returns a lookup for services that concern <paramref name="label"/> at <paramref name="parameter"/>.
    /// </summary>
    [NotNull]
    ILookup GetContext([NotNull] ILabel label, [NotNull] ILabelModelParameter parameter);

    /// <summary>
    /// Returns the parameter a new label of this model gets.
    /// </summary>
    [NotNull]
    ILabelModelParameter CreateDefaultParameter();
  }

  /// <summary>
  /// A place of a label in terms of a <see cref="ILabelModel"/>.
  /// </summary>
  public interface ILabelModelParameter
  {
    /// <summary>Gets the model that interprets this parameter.</summary>
    [NotNull]
    ILabelModel Model { get; }
  }

  /// <summary>
  /// Lists the places a model offers a label, e.g. as candidates for automatic labeling.
  /// </summary>
  public interface ILabelModelParameterProvider
  {
    /// <summary>
    /// Returns the parameters of <paramref name="model"/> that suit <paramref name="label"/>.
    /// </summary>
    [NotNull]
    IEnumerable<ILabelModelParameter> GetParameters([NotNull] ILabel label, [NotNull] ILabelModel model);
  }

  /// <summary>
  /// Finds the parameter of a model that comes closest to a given label geometry.
  /// </summary>
  public interface ILabelModelParameterFinder
  {
    /// <summary>
    /// Returns the parameter of <paramref name="model"/> whose geometry for <paramref name="label"/>
    /// is nearest to <paramref name="layout"/>.
    /// </summary>
    [NotNull]
    ILabelModelParameter FindBestParameter([NotNull] ILabel label, [NotNull] ILabelModel model, [NotNull] IOrientedRectangle layout);
  }
}
