/*
 * Internal contract: KQ takes a CJD, and O returns a QQQ.
 */
namespace A
{
	internal interface WCD
	{
		void KQ(CJD I);

		QQQ O();
	}
}
