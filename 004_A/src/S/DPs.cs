/*
 * Declares two bool tests, one on a Graph and one on a DuC.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace S
{
	internal interface DPs
	{
		bool Gl(Graph p0);
		bool Gj(DuC p0);
	}
}
