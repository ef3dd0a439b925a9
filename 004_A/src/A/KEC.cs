/*
 * PC and EC share one signature: OFC, BSC, CSC, VHC.
 */
namespace A
{
	public interface KEC
	{
		void PC(OFC G, BSC M, CSC I, VHC P);
		void EC(OFC G, BSC M, CSC I, VHC P);
	}
}
