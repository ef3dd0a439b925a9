/*
 * Internal contract whose M returns another RWD, alongside HC, boolean and int queries.
 */
namespace A
{
	internal interface RWD
	{
		RWD M();

		HC T();

		bool F();

		bool S();

		int K();
	}
}
