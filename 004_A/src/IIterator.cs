using zaldaNia.Algorithms;

/// <summary>
/// An item of a tree: it knows its parent, its children and its depth.
/// </summary>
/// <remarks>
/// <see cref="ComponentItem"/> is the plain tree item; <see cref="MappedTreeItem"/> stands for one
/// in a <see cref="TreeDataMap"/>. <see cref="TreeUtil"/> and <see cref="TreeWalker"/> work on it.
/// </remarks>
internal interface IIterator
{
    /// <summary>
    /// Returns a cursor over the children of this item.
    /// </summary>
    ICursor GetCursor();

    /// <summary>
    /// Returns the depth of this item: 0 for the root, one more than its parent's otherwise.
    /// </summary>
    int GetIndex();

    /// <summary>
    /// Returns the parent of this item, or <c>null</c> for the root.
    /// </summary>
    IIterator GetParentItem();

    /// <summary>
    /// Returns <c>true</c> if this item has no children.
    /// </summary>
    bool IsAtEnd();

    /// <summary>
    /// Returns <c>true</c> if this item is the root of its tree.
    /// </summary>
    bool HasNext();
}
