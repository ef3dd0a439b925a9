/*
 * Internal contract in which one method consumes a GUS and another returns a UBE.
 */
namespace A
{

	internal interface DUS
	{
		void QE(GUS S);
		UBE ME();
	}
}
