/*
 * Holds the two node data-provider keys under which the constraint graph exposes its id-to-node
 * table and its head/tail flags.
 */
using zaldaNia.Algorithms;
using zaldaNia.Layout.Hierarchic;

internal class SequenceConstraintKeys
{
    internal SequenceConstraintKeys()
    {
    }

    internal static readonly NodeDpKey<object> IdToNodeKey = new NodeDpKey<object>(typeof(SequenceConstraintKeys), "Id2NodeDpKey");

    internal static readonly NodeDpKey<object> HeadTailKey = new NodeDpKey<object>(typeof(SequenceConstraintKeys), "HeadTailDpKey");
}
