/*
 * Internal contract in which IQ accepts a CJD and MQ returns one.
 */
namespace A
{
	internal interface HRD
	{
		void IQ(CJD I);

		void QQ(int I);

		void DQ();

		CJD MQ();

		void TQ();
	}
}
