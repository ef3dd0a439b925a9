/// <summary>
/// An iterator over the elements of a collection: <see cref="IsEnabled"/> tells whether another
/// element follows, <see cref="GetValue"/> returns it and moves on, and <see cref="Toggle"/>
/// removes the element that <see cref="GetValue"/> returned last from the underlying collection.
/// </summary>
/// <remarks>
/// The usual loop is <c>while (it.IsEnabled()) { object element = it.GetValue(); ... }</c>.
/// Iterators that cannot remove throw from <see cref="Toggle"/>.
/// </remarks>
internal interface IToggleable
{
    /// <summary>
    /// Returns <c>true</c> if the iteration has more elements.
    /// </summary>
    bool IsEnabled();

    /// <summary>
    /// Returns the next element of the iteration and advances past it.
    /// </summary>
    object GetValue();

    /// <summary>
    /// Removes the element returned last by <see cref="GetValue"/> from the underlying collection.
    /// </summary>
    void Toggle();
}
