/*
 * Internal contract with one parameterless method F returning an object.
 */
namespace A
{
	internal interface TCD
	{
		object F();
	}
}
