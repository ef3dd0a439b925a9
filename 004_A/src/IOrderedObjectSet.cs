using System.Collections.Generic;

/// <summary>
/// A set whose iteration follows the order of its comparer, as <see cref="SortedObjectSet"/> keeps it.
/// </summary>
internal interface IOrderedObjectSet : IObjectSet
{
    /// <summary>
    /// Returns the comparer that orders this set, or <c>null</c> for the elements' natural order.
    /// </summary>
    IComparer<object> Comparer();

    /// <summary>
    /// Returns the smallest element of this set.
    /// </summary>
    object First();

    /// <summary>
    /// Returns the largest element of this set.
    /// </summary>
    object Last();
}
