/*
 * Declares two bool-returning methods: one takes a Graph and one takes an niK.
 */
namespace l
{
	internal interface nHy
	{
		bool aR(zaldaNia.jalsaTro.Algorithms.Graph p0);

		bool aB(niK p0);
	}
}
