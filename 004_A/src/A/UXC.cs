/*
 * Read-only: an object R, a YXC L and a KGC H.
 */
namespace A
{
	public interface UXC
	{
		object R { get; }
		YXC L { get; }
		KGC H { get; }
	}
}
