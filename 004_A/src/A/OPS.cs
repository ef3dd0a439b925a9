/*
 * Declares three members over FZE and IEE arguments; P also takes an ABE and returns a KSE.
 */
namespace A
{
	internal interface OPS
	{
		void S(FZE S, IEE P, IEE L);
		KSE P(FZE S, ABE P, IEE L, IEE T);
		void L(FZE S, IEE P, IEE L);
	}
}
