/*
 * Internal contract with two double queries, S and K, and two DOD queries, G and P.
 */
namespace A
{
	internal interface QOD
	{
		double S();

		double K();

		DOD G();

		DOD P();
	}
}
