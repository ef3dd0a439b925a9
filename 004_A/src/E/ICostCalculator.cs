/*
 * Declares one operation that computes an integer from a graph, paired YG, Yj and jQ arguments,
 * two further Yj arguments and a count.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace E
{
	internal interface ICostCalculator
	{
		int Calculate(zaldaNia.jalsaTro.Algorithms.Graph graph, YG firstMap, YG secondMap, Yj firstData, Yj secondData, int count, jQ firstSet, jQ secondSet, Yj thirdData, Yj fourthData);
	}
}
