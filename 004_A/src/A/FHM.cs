/*
 * Declares a public contract with a single method M that takes a GHM.
 */
namespace A
{
	public interface FHM
	{
		void M(GHM M);
	}
}
