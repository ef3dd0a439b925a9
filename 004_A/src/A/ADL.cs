/*
 * Declares an internal contract with one parameterless void method, S.
 */
namespace A
{
	internal interface ADL
	{
		void S();
	}
}
