/*
 * Internal contract: MQ takes a ZJD, TQ takes nothing, BQ returns an int.
 */
namespace A
{
	internal interface EWD
	{
		void MQ(ZJD I);

		void TQ();

		int BQ();
	}
}
