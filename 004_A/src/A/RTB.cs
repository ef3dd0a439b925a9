/*
 * BC takes a KGC and then an array; MC takes the reverse order.
 */
namespace A
{
	internal interface RTB
	{
		void BC(KGC G, KGC[] M);
		void MC(KGC[] G, KGC M);
		void YC(KGC G, QBM[] M, QBM[] I);
		void IC(KGC G, QBM[] M, QBM[] I);
	}
}
