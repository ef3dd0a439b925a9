/*
 * Internal contract with one method taking a ZJD and two ZVD arguments.
 */
namespace A
{
	internal interface CVD
	{
		void T(ZJD I, ZVD Q, ZVD D);
	}
}
