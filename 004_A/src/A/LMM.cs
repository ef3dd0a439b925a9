/*
 * Declares a public contract of four methods that map an object to an object, an int, a double or
 * a bool.
 */
namespace A
{
	public interface LMM
	{
		object K(object M);

		int G(object M);

		double D(object M);

		bool I(object M);
	}
}
