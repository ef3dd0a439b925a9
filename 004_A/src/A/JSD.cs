/*
 * Internal contract with one method, I, mapping an ADQ to a BEQ.
 */
namespace A
{
	internal interface JSD
	{
		BEQ I(ADQ I);
	}
}
