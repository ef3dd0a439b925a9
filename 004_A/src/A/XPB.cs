/*
 * DC takes an OFC, a BSC and a CSC; KC, OC, NC, WC, TC and ZC add a VHC; FC and AC take an OFC,
 * MSC, XHC, VHC, DBC and KGC.
 */
namespace A
{
	internal interface XPB
	{
		void DC(OFC G, BSC M, CSC I);
		void FC(OFC G, MSC M, XHC I, VHC P,
			DBC U, KGC R);
		void AC(OFC G, MSC M, XHC I, VHC P,
			DBC U, KGC R);
		void KC(OFC G, BSC M, CSC I, VHC P);
		void OC(OFC G, BSC M, CSC I, VHC P);
		void NC(OFC G, BSC M, CSC I, VHC P);
		void WC(OFC G, BSC M, CSC I, VHC P);
		void TC(OFC G, BSC M, CSC I, VHC P);
		void ZC(OFC G, BSC M, CSC I, VHC P);
	}
}
