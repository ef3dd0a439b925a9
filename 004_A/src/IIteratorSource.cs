/// <summary>
/// A tree, or a view of one, that hands out its root item.
/// </summary>
internal interface IIteratorSource
{
    /// <summary>
    /// Returns the root item of the tree.
    /// </summary>
    IIterator GetIterator();
}
