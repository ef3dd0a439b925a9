using zaldaNia.Annotations;

namespace zaldaNia.Controls.Input
{
  /// <summary>
  /// Tells which items a user has selected, e.g. so that a layout treats only those.
  /// </summary>
  /// <typeparam name="T">The type of the items.</typeparam>
  public interface ISelectionModel<T>
  {
    /// <summary>Returns whether <paramref name="item"/> is selected.</summary>
    bool IsSelected([NotNull] T item);
  }
}
