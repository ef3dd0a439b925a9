/*
 * Internal contract extending TLD; its P, O and L repeat TLD's signatures, so they hide the
 * inherited members rather than add new ones.
 */
namespace A
{
	internal interface BLD : TLD
	{
		void U();

		void W(TLD I);

		void R(double I, double Q, double D);

		void V(TLD I, double Q);

		void J();

		void H(double I);

		double P();

		void IQ(double I);

		double O();

		void QQ(double I);

		double L();

		void DQ(double I);

		void MQ(double I, double Q, double D);

		void TQ(double I);
	}
}
