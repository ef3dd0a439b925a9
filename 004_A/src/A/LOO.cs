/*
 * Defines an internal short-backed enumeration valued zero and one.
 */
namespace A
{
	internal enum LOO : short
	{
		M,
		L
	}
}
