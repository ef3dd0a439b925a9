/*
 * Declares two bool checks, GL on a Graph and GF on an FJb.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
	internal interface Fvx
	{
		bool GL(Graph graph);

		bool GF(FJb value);
	}
}
