/*
 * Public contract of sixteen members whose properties are all get-only; YK and KK return a ZH from
 * an int, with KK also taking a YSK, and Q returns an int.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	public interface SXK
	{
		QR M
		{
			get;
		}
		ZH YK(int K);
		ZH KK(int K, YSK Z);
		XR G
		{
			get;
		}
		int Q();
		NCK CK
		{
			get;
		}
		object J
		{
			get;
		}
		QR D
		{
			get;
		}
		KV H
		{
			get;
		}
		int P
		{
			get;
		}
		int V
		{
			get;
		}
		QR W
		{
			get;
		}
		HXK R
		{
			get;
		}
		OXK.TZK S
		{
			get;
		}
		GXK L
		{
			get;
		}
		QUK T
		{
			get;
		}

	}
}
