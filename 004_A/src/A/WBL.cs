/*
 * Declares an internal contract whose DM takes a TCL and whose GM returns an NMM.
 */
namespace A
{
	internal interface WBL
	{
		void DM(TCL M);

		NMM GM();
	}
}
