/*
 * Internal contract: LQ takes a BRD, and AQ returns a QQQ.
 */
namespace A
{
	internal interface YCD
	{
		void LQ(BRD I);

		QQQ AQ();
	}
}
