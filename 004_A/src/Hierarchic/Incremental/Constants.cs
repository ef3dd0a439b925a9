/*
 * Exposes two static keys, typed as object but holding strings, plus an empty internal
 * constructor; the class has no instance state.
 */
namespace Hierarchic.Incremental
{
	/// <summary>
	/// Data provider keys for sequence constraints.
	/// </summary>
    internal class Constants
	{
		internal Constants()
		{
		}

		internal static readonly object ID_2_NODE_DPKEY = "y.layout.hierarchic.incremental.GraphBasedSequenceConstraintKeys.ID_2_NODE_DPKEY";
		internal static readonly object HEAD_TAIL_DPKEY = "y.layout.hierarchic.incremental.GraphBasedSequenceConstraintKeys.HEAD_TAIL_DPKEY";
	}
}
