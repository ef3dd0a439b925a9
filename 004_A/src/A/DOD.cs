/*
 * Internal contract of twenty-two parameterless queries: thirteen doubles, five booleans, two TLD
 * results, one ADQ, and QQ returning another DOD.
 */
namespace A
{
	internal interface DOD
	{
		TLD BQ();

		double NQ();

		double FQ();

		double SQ();

		double KQ();

		double XQ();

		double GQ();

		TLD EQ();

		double OQ();

		double LQ();

		double AQ();

		double ZQ();

		double WQ();

		ADQ PQ();

		bool DQ();

		DOD QQ();

		double UQ();

		double CQ();

		bool H();

		bool IQ();

		bool MQ();

		bool TQ();
	}
}
