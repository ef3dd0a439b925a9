/*
 * Declares an internal contract with one method taking a RAB.UAB argument.
 */
namespace A
{
	internal interface EAB
	{
		void M(RAB.UAB G);
	}
}
