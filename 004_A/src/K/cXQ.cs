/*
 * Declares XE, which yields a double for a cHO paired with a cHe.
 */
namespace k
{
	internal interface cXQ
	{
		double XE(cHO item, cHe element);
	}
}
