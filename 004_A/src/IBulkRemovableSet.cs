using System.Collections.Generic;

/// <summary>
/// A set that can remove a whole collection of elements at once.
/// </summary>
internal interface IBulkRemovableSet : IObjectSet
{
    /// <summary>
    /// Removes every element of the given collection from this set.
    /// </summary>
    /// <returns><c>true</c> if the set changed</returns>
    bool RemoveAll(ICollection<object> collection);
}
