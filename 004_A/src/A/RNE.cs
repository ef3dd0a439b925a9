/*
 * Declares one member that takes an FZE, a WVE and a GVE.
 */
namespace A
{
	public interface RNE
	{
		void AZ(FZE S, WVE P, GVE L);
	}
}
