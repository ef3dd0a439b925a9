using System;
using zaldaNia.Annotations;

namespace zaldaNia.Graph
{
  /// <summary>
  /// Gives access to an implementation of a given type, if the object has or knows one.
  /// </summary>
  /// <remarks>
  /// Graphs and their items answer with themselves for the types they implement; this is how
  /// optional services (e.g. the mapper registry) are found. <see cref="GraphExtensions.Lookup{T}"/>
  /// is the typed form.
  /// </remarks>
  public interface ILookup
  {
    /// <summary>
    /// Returns an implementation of <paramref name="type"/>, or <c>null</c> if there is none.
    /// </summary>
    [CanBeNull]
    object Lookup([NotNull] Type type);
  }

  /// <summary>
  /// An object that carries a user-defined value.
  /// </summary>
  public interface ITagOwner
  {
    /// <summary>
    /// Gets or sets the user's value; the model never reads it.
    /// </summary>
    [CanBeNull]
    object Tag { get; set; }
  }

  /// <summary>
  /// The common type of the items of a graph: nodes, edges, ports, labels and bends.
  /// </summary>
  public interface IModelItem : ILookup, ITagOwner
  {
  }
}
