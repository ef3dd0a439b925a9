using System.Collections.Generic;

/// <summary>
/// Turns the path of an edge through the layers of a radial layout into its bend points.
/// </summary>
/// <remarks>
/// <see cref="BendAngleLayoutBase"/> and its subclasses implement it.
/// </remarks>
internal interface IItemFilter
{
    /// <summary>
    /// Returns the bend points for the given path points and the layer slots they pass.
    /// </summary>
    IList<object> FilterItems(IList<object> items, LayerSlot[] slots);
}
