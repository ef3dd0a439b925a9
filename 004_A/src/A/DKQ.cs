/*
 * Sbyte enum starting at -1; the explicit M = 4 makes T five and F six, so values 2 and 3 are
 * unassigned.
 */
namespace A
{
	public enum DKQ : sbyte
	{
		I = -1,
		Q,
		D,
		M = 4,
		T,
		F
	}
}
