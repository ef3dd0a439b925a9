/*
 * Internal contract with the same single-method shape as CVD: a ZJD and two ZVDs.
 */
namespace A
{
	internal interface HVD
	{
		void T(ZJD I, ZVD Q, ZVD D);
	}
}
