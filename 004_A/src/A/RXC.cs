/*
 * Exposes one read-only object property, I.
 */
namespace A
{
	public interface RXC
	{
		object I { get; }
	}
}
