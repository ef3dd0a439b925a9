/*
 * Declares an internal contract whose T returns a DLM, whose S returns a bool, and whose J and Z
 * take a DLM with an int.
 */
namespace A
{
	internal interface HNL
	{
		DLM T();

		bool S();

		void U();

		void J(DLM M, int L);

		void Z(DLM M, int L);
	}
}
