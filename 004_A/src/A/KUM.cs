/*
 * Declares a public contract with one method, K, over a GIM and a DLM.
 */
namespace A
{
	public interface KUM
	{
		void K(GIM M, DLM L);
	}
}
