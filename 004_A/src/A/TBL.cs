/*
 * Declares an internal contract whose J returns a CVL.
 */
namespace A
{
	internal interface TBL
	{
		CVL J();
	}
}
