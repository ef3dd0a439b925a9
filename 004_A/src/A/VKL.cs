/*
 * Signed-byte enum of two members, W at zero and L at one.
 */
namespace A
{
	public enum VKL : sbyte
	{
		W,
		L
	}
}
