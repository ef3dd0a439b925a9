/*
 * Internal contract with a single method F taking a VPD.
 */
namespace A
{
	internal interface NED
	{
		void F(VPD I);
	}
}
