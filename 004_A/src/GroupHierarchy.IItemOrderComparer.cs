internal partial class GroupHierarchy
{
    /// <summary>
    /// Marks a comparer that orders the items of a layer, nodes and child groups alike.
    /// </summary>
    public interface IItemOrderComparer
    {
    }
}
