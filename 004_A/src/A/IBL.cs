/*
 * Four-member signed-byte enum numbered zero to three.
 */
namespace A
{
	public enum IBL : sbyte
	{
		W,
		L,
		M,
		J
	}
}
