/*
 * Declares an internal contract whose OM takes an AXL, with a parameterless EM and a TM that
 * returns an int.
 */
namespace A
{
	internal interface YVL
	{
		void OM(AXL M);

		void EM();

		int TM();
	}
}
