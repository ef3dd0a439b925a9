/*
 * Internal contract: six methods pair an ADQ with one double, NQ pairs it with two, J takes a WIQ
 * and a double, and SQ and KQ return IOD's nested HPD and YPD.
 */
namespace A
{
	internal interface SED
	{
		void Z(ZLD I);

		void U(WED I);

		bool W();

		void R(WED I);

		bool V();

		void J(WIQ I, double Q);

		void H(ADQ I, double Q);

		void IQ(ADQ I, double Q);

		void QQ(ADQ I, double Q);

		void DQ(ADQ I, double Q);

		void MQ(ADQ I, double Q);

		void TQ(ADQ I, double Q);

		void BQ(ADQ I, TLD Q);

		void NQ(ADQ I, double Q, double D);

		void FQ(ADQ I);

		IOD.HPD SQ(IOD I, object Q);

		IOD.YPD KQ(IOD I, object Q);
	}
}
