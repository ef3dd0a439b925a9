/*
 * Declares two static read-only string constants whose values name lookup keys, so code that needs
 * them shares these instances.
 */
namespace O
{
	internal class SequenceConstraintKeys
	{
		internal SequenceConstraintKeys()
		{
		}

		internal static readonly object Id2NodeDpKey = "y.layout.hierarchic.incremental.GraphBasedSequenceConstraintKeys.ID_2_NODE_DPKEY";

		internal static readonly object HeadTailDpKey = "y.layout.hierarchic.incremental.GraphBasedSequenceConstraintKeys.HEAD_TAIL_DPKEY";
	}
}
