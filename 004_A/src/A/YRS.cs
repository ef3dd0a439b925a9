/*
 * Declares int-indexed lookups that return FLS, double and int values, along with a SpecialName
 * UBE getter, a member that takes an ABE, and a QEE result.
 */
namespace A
{
	internal interface YRS
	{
		FLS T(int S);
		FLS R(int S);
		FLS K(int S);
		double F(int S);
		double V(int S);
		double I(int S);
		int Z(int S);
		[System.Runtime.CompilerServices.SpecialName]
		UBE Q();
		void M(ABE S);
		QEE D();
	}
}
