/*
 * Declares two void members, and each takes one FZE.
 */
namespace A
{
	internal interface YZS
	{
		void TE(FZE S);
		void RE(FZE S);
	}
}
