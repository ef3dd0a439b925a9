/*
 * Declares double-valued results between two OZS values, and a method F that returns a GZS, which
 * itself extends OZS.
 */
namespace A
{
	internal interface OZS
	{
		double R(OZS S);
		double K();
		GZS F(OZS S, GZS P);
		double V(OZS S);
		double I(OZS S);
		/// <summary>
		/// Z, Q, M and D are parameterless SpecialName getters; the first three return doubles and
		/// D returns a bool.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		double Z();
		[System.Runtime.CompilerServices.SpecialName]
		double Q();
		[System.Runtime.CompilerServices.SpecialName]
		double M();
		[System.Runtime.CompilerServices.SpecialName]
		bool D();
	}
}
