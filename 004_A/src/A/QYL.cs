/*
 * Declares an internal contract of four single-argument void methods plus a parameterless K.
 */
namespace A
{
	internal interface QYL
	{
		void J(VYL M);

		void Z(SKL M);

		void Q(XNM M);

		void F(ZKL M);

		void K();
	}
}
