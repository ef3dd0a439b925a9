using System.Collections.Generic;

internal partial class GroupHierarchy
{
    /// <summary>
    /// Comparer of the items of a layer (nodes and child groups) by their place in the layer.
    /// </summary>
    internal interface IItemOrderComparer : IComparer<object>
    {
    }
}
