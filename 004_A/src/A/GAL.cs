/*
 * Public contract that mixes methods taking ints and doubles with two readable and writable DH
 * properties.
 */
namespace A
{
	public interface GAL
	{
		int J();

		DH Z(int W);

		void P(int W, double L, double M);

		void O(double W, double L);

		void K();

		DH T
		{
			get;
			set;
		}

		DH Q
		{
			get;
			set;
		}
	}
}
