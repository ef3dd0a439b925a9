/*
 * WB takes an OFC, a BSC, a CSC and a VHC and returns nothing.
 */
namespace A
{
	public interface TEC
	{
		void WB(OFC G, BSC M, CSC I, VHC P);
	}
}
