/*
 * Holds one read-only string key, assigned once by the static constructor.
 */
namespace A
{
	
	
	internal static class RAY
	{
		static RAY() {
			R = "y.layout.hierarchic.incremental.SequenceConstraintFactory.SEQUENCE_CONSTRAINTS_MEMENTO_DPKEY";
		}
		
		public static readonly System.Object R;
	}
}
