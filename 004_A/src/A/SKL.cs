/*
 * Declares an internal contract whose L takes the nested NIL.WKL type, a VYL and a TDL.
 */
namespace A
{
	internal interface SKL
	{
		void L(NIL.WKL M, VYL L, TDL O);
	}
}
