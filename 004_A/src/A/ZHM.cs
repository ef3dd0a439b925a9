/*
 * Declares a public contract with a single read-only object property, O.
 */
namespace A
{
	public interface ZHM
	{
		object O
		{
			get;
		}
	}
}
