/*
 * Declares one parameterless void method.
 */
namespace A
{
	internal interface KQS
	{
		void R();
	}
}
