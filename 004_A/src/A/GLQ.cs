/*
 * Public contract with two read-write OR properties and five methods.
 */
namespace A
{
	public interface GLQ
	{
		OR G
		{
			get;
			set;
		}

		OR P
		{
			get;
			set;
		}

		int M();

		OR T(int I);

		void F(int I, double Q, double D);

		void S(double I, double Q);

		void K();
	}
}
