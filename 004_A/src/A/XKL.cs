/*
 * Declares an internal contract where V and R map a DLM to an LIL and a PNM to an MIL, plus
 * parameterless queries and ZM, which returns a GIM.
 */
namespace A
{
	internal interface XKL
	{
		LIL V(DLM M);

		MIL R(PNM M);

		int H();

		double W();

		double NM();

		double MM();

		double LM();

		double OM();

		double EM();

		double TM();

		double SM();

		EDL UM();

		int JM();

		GIM ZM();
	}
}
