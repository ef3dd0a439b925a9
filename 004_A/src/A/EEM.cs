/*
 * Declares a public contract of five write-only properties plus LK, which takes a GIM, an ALM
 * array and an LMM.
 */
namespace A
{
	public interface EEM
	{
		VMM EK
		{
			set;
		}

		double TK
		{
			set;
		}

		double SK
		{
			set;
		}

		double UK
		{
			set;
		}

		double BJ
		{
			set;
		}

		void LK(GIM M, ALM[] L, LMM O);
	}
}
