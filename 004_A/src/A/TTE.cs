/*
 * Declares one member that takes an FZE and a KSE.
 */
namespace A
{
	public interface TTE
	{
		void Q(FZE S, KSE P);
	}
}
