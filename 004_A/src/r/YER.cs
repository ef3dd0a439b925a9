/*
 * Holds two readonly string keys for graph-based sequence constraint data, assigned once in the
 * static constructor.
 */
using y.base1;
using y.layout.hierarchic.incremental;
namespace r
{
	internal class YER
	{
		internal static readonly object C;
		internal static readonly object E;
		static YER()
		{
			YER.C = "y.layout.hierarchic.incremental.GraphBasedSequenceConstraintKeys.ID_2_NODE_DPKEY";
			YER.E = "y.layout.hierarchic.incremental.GraphBasedSequenceConstraintKeys.HEAD_TAIL_DPKEY";
		}
		internal YER()
		{
		}
	}
}
