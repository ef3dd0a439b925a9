/*
 * Declares an internal contract whose ZM takes a BXL and whose K returns an NMM.
 */
namespace A
{
	internal interface VBL
	{
		void ZM(BXL M);

		NMM K();
	}
}
