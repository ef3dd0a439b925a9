/*
 * Internal contract of five void methods; four take one argument each, and D takes none.
 */
namespace A
{
	internal interface EXC
	{
		void S(KUC K);
		void T(HUC K);
		void L(UV K);
		void H(PUC K);
		void D();
	}
}
