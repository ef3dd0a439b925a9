/*
 * Declares a merge of two Anp values performed within an AhY context.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace E
{
	internal interface IMerger
	{
		void Merge(AhY context, Anp first, Anp second);
	}
}
