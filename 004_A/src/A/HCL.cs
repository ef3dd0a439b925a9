/*
 * Declares an internal contract of five methods, two of which take or return a BXL.
 */
namespace A
{
	internal interface HCL
	{
		void NM(BXL M);

		void MM(int M);

		void LM();

		BXL OM();

		void EM();
	}
}
