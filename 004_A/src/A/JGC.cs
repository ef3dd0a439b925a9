/*
 * Adds to QQ: O and K take objects, Z, W and T return values, and J reads a flag.
 */
namespace A
{
	public interface JGC : QQ
	{
		void O(object G);
		bool J { get; }
		int Z();
		object T();
		int W();
		void K(object G);
	}
}
