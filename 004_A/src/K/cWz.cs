/*
 * Declares read-only node data: two Hg values, an int, a cWp and an object; cWQ.rD returns this
 * type.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace k
{
	public interface cWz
	{
		Hg j
		{
			get;
		}

		
		int e
		{
			get;
		}

		
		cWp u
		{
			get;
		}

		
		object r
		{
			get;
		}

		
		Hg s
		{
			get;
		}

	}
}
