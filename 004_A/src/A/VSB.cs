/*
 * For a WSB, R returns a bool and L a double.
 */
namespace A
{
	internal interface VSB
	{
		bool R(WSB G);
		double L(WSB G);
	}
}
