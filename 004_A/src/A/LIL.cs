/*
 * Declares an internal contract of parameterless methods that return double, EDL, DLM, bool or
 * another LIL.
 */
namespace A
{
	internal interface LIL
	{
		EDL TM();

		double SM();

		double UM();

		double JM();

		double ZM();

		double QM();

		double FM();

		EDL YM();

		double IM();

		double DM();

		double GM();

		double AM();

		double VM();

		DLM KM();

		bool LM();

		LIL MM();

		double PM();

		double BM();

		bool W();

		bool NM();

		bool OM();

		bool EM();
	}
}
