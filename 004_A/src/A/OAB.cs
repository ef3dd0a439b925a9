/*
 * Holds one parameterless void method, U.
 */
namespace A
{
	internal interface OAB
	{
		void U();
	}
}
