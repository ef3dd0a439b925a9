/*
 * Internal contract with two queries over a WED: a boolean F and a double S.
 */
namespace A
{
	internal interface YED
	{
		bool F(WED I);

		double S(WED I);
	}
}
