/*
 * Public contract over YF values, with two read-only properties and methods that pair a YF with an
 * int.
 */
namespace A
{
	public interface LKX
	{
		bool T
		{
			get;
		}

		bool Q(YF W);

		void I(YF W, int L);

		YF H
		{
			get;
		}

		YF V();

		void S(YF W, int L);

		void D();

		int G(YF W);

		void F();
	}
}
