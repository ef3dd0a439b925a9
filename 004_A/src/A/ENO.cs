/*
 * Extends VBL with methods that return NMM, MMM or DLM and two void methods that each take one
 * argument.
 */
namespace A
{
	internal interface ENO : VBL
	{
		NMM AM();

		MMM PM();

		void VM(BNO M);

		void BM(TMM M);

		DLM FM();

		DLM QM();
	}
}
