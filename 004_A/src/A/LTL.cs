/*
 * Declares an internal contract whose OM takes a VYL and a NIL.
 */
namespace A
{
	internal interface LTL
	{
		void OM(VYL M, NIL L);
	}
}
