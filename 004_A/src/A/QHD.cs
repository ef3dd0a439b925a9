/*
 * Internal contract: Z and U return a bool for an ADQ, while W, R, V and J map one to an int.
 */
namespace A
{
	internal interface QHD
	{
		void S(ZJD I);

		bool K();

		double G();

		int P();

		bool O();

		void L();

		bool Z(ADQ I);

		bool U(ADQ I);

		int W(ADQ I);

		int R(ADQ I);

		int V(ADQ I);

		int J(ADQ I);
	}
}
