/*
 * Declares an internal contract of four methods, each pairing a PNM with PNM or RLO arrays.
 */
namespace A
{
	internal interface ZBL
	{
		void NM(PNM M, PNM[] L);

		void MM(PNM[] M, PNM L);

		void LM(PNM M, RLO[] L, RLO[] O);

		void OM(PNM M, RLO[] L, RLO[] O);
	}
}
