/*
 * Exposes the hierarchic layout's sequence constraints memento key for reuse.
 */
using zaldaNia.Algorithms;
using zaldaNia.Layout.Hierarchic;

internal static class SequenceConstraintsKeys
{
	public static readonly GraphDpKey<object> SequenceConstraintsKey = HierarchicLayout.SequenceConstraintsMementoDpKey;
}
