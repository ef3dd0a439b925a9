/*
 * Declares a public contract of two getters and seven methods, several pairing a DLM with a
 * double.
 */
namespace A
{
	public interface CGO
	{
		bool T
		{
			get;
		}

		DLM Z
		{
			get;
		}

		bool S(DLM M);

		void U(DLM M, double L);

		DLM J();

		void Q(DLM M, double L);

		void F();

		double K(DLM M);

		void I();
	}
}
