/*
 * Internal contract that extends FXZ with a comparer getter, XZ, and two methods returning
 * objects.
 */
namespace A
{
	internal interface FUZ : FXZ
	{
		System.Collections.IComparer XZ();
		object UZ();
		object OZ();
	}
}
