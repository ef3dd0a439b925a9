/*
 * Internal contract with one method that takes a GV, a WS and a signed byte.
 */
namespace A
{
	internal interface MLX
	{
		void G(GV W, WS L, sbyte M);
	}
}
