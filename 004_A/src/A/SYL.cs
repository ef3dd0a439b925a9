/*
 * Declares an internal contract with one method, U, that takes an RKL.
 */
namespace A
{
	internal interface SYL
	{
		void U(RKL M);
	}
}
