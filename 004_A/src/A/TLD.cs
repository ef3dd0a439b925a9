/*
 * Internal contract of nine methods; S takes a TLD and a BLD, which extends this contract.
 */
namespace A
{
	internal interface TLD
	{
		double T(TLD I);

		double F();

		BLD S(TLD I, BLD Q);

		double K(TLD I);

		double G(TLD I);

		double P();

		double O();

		double L();

		bool Z();
	}
}
