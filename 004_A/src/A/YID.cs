/*
 * Internal contract in which S and K share an ADQ and int signature beside M, T and F.
 */
namespace A
{
	internal interface YID
	{
		ADQ M();

		bool T();

		void F();

		void S(ADQ I, int Q);

		void K(ADQ I, int Q);
	}
}
