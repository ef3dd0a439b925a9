/*
 * Two-member sbyte enumeration valued 0 and 1, with 0 as default.
 */
namespace A
{
	public enum BPE : sbyte
	{
		S = 0,P = 1
	}
}
