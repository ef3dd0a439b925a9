/*
 * Declares an internal contract whose method S takes one AXL and two ARL values, the same shape as
 * BRL.
 */
namespace A
{
	internal interface HRL
	{
		void S(AXL M, ARL L, ARL O);
	}
}
