/*
 * Declares the shared edge data key for flags that mark fixed edges.
 */
using zaldaNia.Algorithms;

internal static class FixedEdgeKeys
{
    public static readonly EdgeDpKey<bool> FixedEdgesKey = new EdgeDpKey<bool>(typeof(FixedEdgeKeys), "FixedEdgesDpKey");
}
