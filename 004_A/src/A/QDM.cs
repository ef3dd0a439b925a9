/*
 * Declares a public contract of two read-write FC properties and int-indexed access through T, S
 * and U.
 */
namespace A
{
	public interface QDM
	{
		FC Q
		{
			get;
			set;
		}

		FC F
		{
			get;
			set;
		}

		int T();

		FC S(int M);

		void U(int M, double L, double O);

		void J(double M, double L);

		void Z();
	}
}
