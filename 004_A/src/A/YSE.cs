/*
 * Declares one bool test over an object.
 */
namespace A
{
	internal interface YSE
	{
		bool P(object S);
	}
}
