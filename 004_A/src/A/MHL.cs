/*
 * Declares an internal contract that takes an AXL, has parameterless queries, and has four int
 * methods per DLM.
 */
namespace A
{
	internal interface MHL
	{
		void J(AXL M);

		bool Z();

		double Q();

		int F();

		bool K();

		void I();

		bool D(DLM M);

		bool G(DLM M);

		int P(DLM M);

		int V(DLM M);

		int R(DLM M);

		int H(DLM M);
	}
}
