/*
 * Extends LBL with OM, which takes a BNO.
 */
namespace A
{
	internal interface ONO : LBL
	{
		void OM(BNO M);
	}
}
