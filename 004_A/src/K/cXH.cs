/*
 * Declares KK, which takes a cHO, a cHe and a cHr and returns a cHS.
 */
namespace k
{
	internal interface cXH
	{
		
		cHS KK(cHO item, cHe element, cHr result);
	}
}
