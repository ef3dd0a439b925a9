/*
 * Declares one read-only object property, L.
 */
namespace A
{
	public interface SWE
	{
		object L
		{
			get;
		}
	}
}
