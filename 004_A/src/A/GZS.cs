/*
 * Extends OZS with void members that take doubles or other OZS values, plus getter and setter
 * shaped double members.
 */
namespace A
{
	internal interface GZS : OZS
	{
		void J();
		void H(OZS S);
		void U(double S, double P, double L);
		void O(OZS S, double P);
		void G();
		void W(double S);
		/// <summary>
		/// Z pairs with BE, Q with EE and M with SE as getter and setter shapes over one double
		/// each, all marked SpecialName; Z, Q and M also appear on OZS with the same signatures.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		double Z();
		[System.Runtime.CompilerServices.SpecialName]
		void BE(double S);
		[System.Runtime.CompilerServices.SpecialName]
		double Q();
		[System.Runtime.CompilerServices.SpecialName]
		void EE(double S);
		[System.Runtime.CompilerServices.SpecialName]
		double M();
		[System.Runtime.CompilerServices.SpecialName]
		void SE(double S);
		void CE(double S, double P, double L);
		void NE(double S);
	}
}
