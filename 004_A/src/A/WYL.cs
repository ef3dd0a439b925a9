/*
 * Declares an internal contract whose U returns a bool and whose J returns a double, each for a
 * VYL.
 */
namespace A
{
	internal interface WYL
	{
		bool U(VYL M);

		double J(VYL M);
	}
}
