/*
 * Declares one member that produces a JY from an FZE, a KSE and a VSE.
 */
namespace A
{
	public interface XIC
	{
		JY I(FZE S, KSE P, VSE L);
	}
}
