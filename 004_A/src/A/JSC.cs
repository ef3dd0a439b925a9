/*
 * Defines two short-backed members, S as 0 and P as 1.
 */
namespace A
{
	internal enum JSC : short
	{
		S,
		P
	}
}
