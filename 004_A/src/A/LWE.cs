/*
 * Declares one read-only object property, L.
 */
namespace A
{
	public interface LWE
	{
		object L
		{
			get;
		}
	}
}
