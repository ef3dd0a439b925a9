/*
 * Declares one member that takes a KWE.
 */
namespace A
{
	public interface NWE
	{
		void S(KWE S);
	}
}
