/*
 * Declares an internal contract of eight void methods that each take one double, six parameterless
 * methods returning double, and four methods taking two doubles that return FC or double.
 */
namespace A
{
	internal interface ASL
	{
		void I(double M);

		void D(double M);

		void G(double M);

		void P(double M);

		void V(double M);

		void R(double M);

		void H(double M);

		void W(double M);

		int NM();

		void MM(PNM M);

		void LM(PNM M);

		NMM OM();

		double EM();

		double TM();

		double SM();

		double UM();

		double JM();

		double ZM();

		FC QM(double M, double L);

		FC FM(double M, double L);

		double YM(double M, double L);

		double KM(double M, double L);
	}
}
