/*
 * Defines sbyte values 1 through 5, so default(KME), which is 0, matches no named member.
 */
namespace A
{
	public enum KME : sbyte
	{
		S = 1,
		P,
		L,
		T,
		R
	}
}
