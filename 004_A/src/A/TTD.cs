/*
 * Internal contract with one parameterless boolean method, I.
 */
namespace A
{
	internal interface TTD
	{
		bool I();
	}
}
