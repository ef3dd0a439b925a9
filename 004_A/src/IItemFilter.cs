using System.Collections.Generic;

/// <summary>
/// Turns the items of a path (e.g. the polar coordinates of an edge through the circles of a
/// radial layout) into the items to keep, e.g. the bend points of the edge.
/// </summary>
internal interface IItemFilter
{
    IList<object> FilterItems(IList<object> items, LayerSlot[] slots);
}
