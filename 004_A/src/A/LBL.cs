/*
 * Declares an internal contract whose NM takes a BXL, plus two parameterless methods.
 */
namespace A
{
	internal interface LBL
	{
		void NM(BXL M);

		void MM();

		void LM();
	}
}
