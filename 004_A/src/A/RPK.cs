/*
 * Public contract of five read-only properties, two of which are of type QR.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	public interface RPK
	{
		QR D
		{
			get;
		}
		int P
		{
			get;
		}
		DPK W
		{
			get;
		}
		object V
		{
			get;
		}
		QR R
		{
			get;
		}

	}
}
