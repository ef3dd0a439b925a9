/*
 * Declares a two-level filter, with one check for a whole Graph and one for a single AFp element.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace E
{
	internal interface IGraphFilter
	{
		bool AcceptsGraph(zaldaNia.jalsaTro.Algorithms.Graph graph);
		bool AcceptsElement(AFp element);
	}
}
