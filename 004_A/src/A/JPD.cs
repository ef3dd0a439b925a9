/*
 * Internal contract: R maps an ADQ to a DOD, V maps a WIQ to a QOD, and the rest are
 * parameterless.
 */
namespace A
{
	internal interface JPD
	{
		DOD R(ADQ I);

		QOD V(WIQ I);

		int J();

		double H();

		double IQ();

		double QQ();

		double DQ();

		double MQ();

		double TQ();

		double BQ();

		double NQ();

		TLD FQ();

		int SQ();

		ZOQ KQ();
	}
}
