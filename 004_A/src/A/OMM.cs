/*
 * Declares a public contract of four methods, each pairing an object with an object, an int, a
 * double or a bool.
 */
namespace A
{
	public interface OMM
	{
		void P(object M, object L);

		void H(object M, int L);

		void R(object M, double L);

		void V(object M, bool L);
	}
}
