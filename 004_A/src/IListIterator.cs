/// <summary>
/// An iterator over a list that moves in both directions and can change the list where it stands.
/// </summary>
/// <remarks>
/// Forward it is an <see cref="IToggleable"/>; <see cref="HasPrevious"/> and <see cref="Previous"/>
/// are the same pair backward. <see cref="IToggleable.Toggle"/> removes the element that either
/// direction returned last.
/// </remarks>
internal interface IListIterator : IToggleable
{
    /// <summary>
    /// Returns <c>true</c> if an element precedes the iterator's position.
    /// </summary>
    bool HasPrevious();

    /// <summary>
    /// Returns the element before the iterator's position and moves back past it.
    /// </summary>
    object Previous();

    /// <summary>
    /// Returns the index of the element that <see cref="IToggleable.GetValue"/> would return.
    /// </summary>
    int NextIndex();

    /// <summary>
    /// Returns the index of the element that <see cref="Previous"/> would return.
    /// </summary>
    int PreviousIndex();

    /// <summary>
    /// Replaces the element returned last with the given item.
    /// </summary>
    void Replace(object item);

    /// <summary>
    /// Inserts the item at the iterator's position, before the element that
    /// <see cref="IToggleable.GetValue"/> would return.
    /// </summary>
    void Add(object item);
}
