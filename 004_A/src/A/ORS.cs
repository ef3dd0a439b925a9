/*
 * Defines one static read-only object, a fixed string, shared by reference.
 */
using XBE = zaldaNia.jalsaTro.Algorithms.IDataProvider;
namespace A
{
	internal static class ORS
	{
		public static readonly object S = "y.layout.hierarchic.incremental.SequenceConstraintFactory.SEQUENCE_CONSTRAINTS_MEMENTO_DPKEY";
	}
}
