/*
 * Internal contract exposing a single parameterless method that returns an RWD.
 */
namespace A
{
	internal interface BCD
	{
		RWD S();
	}
}
