/*
 * Declares one member that returns an int from FZE, IEE and UBE arguments.
 */
namespace A
{
	public interface PNE
	{
		int PZ(FZE S, IEE P, UBE L);
	}
}
