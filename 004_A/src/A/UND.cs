/*
 * Internal contract of eight void methods taking one double each, QQ and DQ taking a WIQ, six
 * parameterless double queries, and XQ, GQ, EQ and PQ taking two doubles each.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	internal interface UND
	{
		void L(double I);

		void Z(double I);

		void U(double I);

		void W(double I);

		void R(double I);

		void V(double I);

		void J(double I);

		void H(double I);

		int IQ();

		void QQ(WIQ I);

		void DQ(WIQ I);

		QQQ MQ();

		double TQ();

		double BQ();

		double NQ();

		double FQ();

		double SQ();

		double KQ();

		OR XQ(double I, double Q);

		OR GQ(double I, double Q);

		double EQ(double I, double Q);

		double PQ(double I, double Q);
	}
}
