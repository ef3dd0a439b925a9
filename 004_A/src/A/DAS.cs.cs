/*
 * Internal contract of a boolean test and a double result, each taking a VAS.
 */
namespace A
{

	internal interface DAS
	{
		bool K(VAS S);
		double F(VAS S);
	}
}
