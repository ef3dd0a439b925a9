/*
 * Declares a read-only value with three double accessors and a flag. It also offers pairwise
 * double operations against another cHS, and XS, which takes a cHr for its result.
 */
namespace k
{
	internal interface cHS
	{
		double Gw(cHS other);
		double XI();
		cHr XS(cHS other, cHr result);
		double GJ(cHS other);
		double Gz(cHS other);
		
		[System.Runtime.CompilerServices.SpecialName]
		double ex();
		
		[System.Runtime.CompilerServices.SpecialName]
		double ez();
		
		[System.Runtime.CompilerServices.SpecialName]
		double e1();
		
		[System.Runtime.CompilerServices.SpecialName]
		bool eu();
	}
}
