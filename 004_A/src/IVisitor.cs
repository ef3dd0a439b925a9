/// <summary>
/// The action that <see cref="TreeWalker"/> performs on each item of a tree it walks.
/// </summary>
internal interface IVisitor
{
    /// <summary>
    /// Visits the given tree item.
    /// </summary>
    void Visit(IIterator item);
}
