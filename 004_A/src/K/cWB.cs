/*
 * Declares a single read-only object property W; cWQ.rr returns this type.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace k
{
	public interface cWB
	{
		object W
		{
			get;
		}

	}
}
