/*
 * Declares a public contract whose single method O takes a KMM.
 */
namespace A
{
	public interface AMM
	{
		void O(KMM M);
	}
}
