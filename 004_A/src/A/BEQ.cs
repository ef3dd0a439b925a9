/*
 * Public contract with five members, where M returns another BEQ.
 */
namespace A
{
	public interface BEQ
	{
		int K();

		NEQ T(int I);

		NEQ F(MKQ I, int Q);

		void S(int I);

		BEQ M();
	}
}
