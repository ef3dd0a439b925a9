/*
 * Internal contract with one ten-argument method returning an int over a Graph, ADQs, NQQs and
 * RQDs.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	internal interface YJD
	{
		int MQ(Graph I, ADQ Q, ADQ D, NQQ M, NQQ T, int F, RQD S, RQD K, NQQ G, NQQ P);
	}
}
