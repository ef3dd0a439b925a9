/*
 * Declares an internal contract whose method S takes one AXL and two ARL values.
 */
namespace A
{
	internal interface BRL
	{
		void S(AXL M, ARL L, ARL O);
	}
}
