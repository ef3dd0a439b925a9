/*
 * Defines S as 1 and P as 0, so default(HSC) is P.
 */
namespace A
{
	internal enum HSC
	{
		S = 1,
		P = 0
	}
}
