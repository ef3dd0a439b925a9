/*
 * Declares one member, IZ, that builds a VSE array from an FZE, an IEE and an int.
 */
namespace A
{
	public interface FNE
	{
		VSE[] IZ(FZE S, IEE P, int L);
	}
}
