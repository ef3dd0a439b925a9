/*
 * Declares an internal contract of methods returning double, several taking another EDL, plus J,
 * which returns TDL.
 */
namespace A
{
	internal interface EDL
	{
		double S(EDL M);

		double U();

		TDL J(EDL M, TDL L);

		double Z(EDL M);

		double Q(EDL M);

		double F();

		double K();

		double I();

		bool D();
	}
}
