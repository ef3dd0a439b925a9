/*
 * Declares a single operation that processes an AFY input.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace E
{
	internal interface IProcessor
	{
		void Process(AFY input);
	}
}
