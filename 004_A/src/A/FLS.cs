/*
 * Declares an internal contract of double-valued members, most marked SpecialName, plus queries
 * over pairs of doubles that return RY or double values.
 */
namespace A
{
	internal interface FLS
	{
		[System.Runtime.CompilerServices.SpecialName]
		void M(double S);
		[System.Runtime.CompilerServices.SpecialName]
		void D(double S);
		[System.Runtime.CompilerServices.SpecialName]
		void J(double S);
		[System.Runtime.CompilerServices.SpecialName]
		void H(double S);
		[System.Runtime.CompilerServices.SpecialName]
		void U(double S);
		[System.Runtime.CompilerServices.SpecialName]
		void O(double S);
		[System.Runtime.CompilerServices.SpecialName]
		void G(double S);
		[System.Runtime.CompilerServices.SpecialName]
		void W(double S);
		int BE();
		/// <summary>
		/// BE, EE, SE, NE and PE lack SpecialName, unlike the parameterless getters around them,
		/// and EE and SE both take an ABE.
		/// </summary>
		void EE(ABE S);
		void SE(ABE S);
		[System.Runtime.CompilerServices.SpecialName]
		UBE CE();
		double NE();
		double PE();
		[System.Runtime.CompilerServices.SpecialName]
		double LE();
		[System.Runtime.CompilerServices.SpecialName]
		double TE();
		[System.Runtime.CompilerServices.SpecialName]
		double RE();
		[System.Runtime.CompilerServices.SpecialName]
		double KE();
		/// <summary>
		/// FE and VE share one signature that returns an RY from two doubles, while AE and IE take
		/// the same two doubles and return a double.
		/// </summary>
		RY FE(double S, double P);
		RY VE(double S, double P);
		double AE(double S, double P);
		double IE(double S, double P);
	}
}
