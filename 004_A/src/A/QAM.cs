/*
 * Internal contract of two void methods, each taking a WAL.
 */
namespace A
{
	internal interface QAM
	{
		void PL(WAL W);

		void AL(WAL W);
	}
}
