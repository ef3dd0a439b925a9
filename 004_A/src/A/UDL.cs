/*
 * Declares an internal contract whose L takes the nested ZDL.JDL type.
 */
namespace A
{
	internal interface UDL
	{
		void L(ZDL.JDL M);
	}
}
