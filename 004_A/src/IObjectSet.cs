using System.Collections.Generic;

/// <summary>
/// A collection that holds no element twice, as decided by the elements' Equals.
/// </summary>
/// <remarks>
/// <see cref="AbstractSet"/> implements it; <see cref="HashSet"/> is the common implementation.
/// </remarks>
internal interface IObjectSet : ICollection<object>
{
    /// <summary>
    /// Adds the item unless the set already contains it.
    /// </summary>
    /// <returns><c>true</c> if the set changed</returns>
    bool TryAdd(object item);

    /// <summary>
    /// Returns an iterator over the elements of this set.
    /// </summary>
    IToggleable AsObjectCollection();

    /// <summary>
    /// Returns <c>true</c> if this set holds no element.
    /// </summary>
    bool IsFixedSize();
}
