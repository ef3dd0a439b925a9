/*
 * Internal contract that takes an HHM in one method and yields an AG from a SpecialName method.
 */
namespace A
{
	internal interface AHM
	{
		void VL(HHM W);

		[System.Runtime.CompilerServices.SpecialName]
		AG CL();
	}
}
