/*
 * Bundles a layout object and a graph in two internal fields, without behavior.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace T
{
	internal sealed class YNs
	{
		internal Yps layout;

		internal Graph graph;
	}
}
