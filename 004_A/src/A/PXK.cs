/*
 * Public contract holding one integer property, D, that can be read and written.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	public interface PXK
	{
		int D
		{
			get;
			set;
		}

	}
}
