/*
 * Exposes the hierarchic layout's layer constraints memento key for reuse.
 */
using zaldaNia.Algorithms;
using zaldaNia.Layout.Hierarchic;

internal static class LayerConstraintsKeys
{
	public static readonly GraphDpKey<object> LayerConstraintsKey = HierarchicLayout.LayerConstraintsMementoDpKey;
}
