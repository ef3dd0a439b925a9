/*
 * Declares an internal contract with one method, T, that takes a CVL.
 */
namespace A
{
	internal interface PVL
	{
		void T(CVL M);
	}
}
