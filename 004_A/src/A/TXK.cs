/*
 * Public contract of fourteen properties, of which only ZK is settable; V and M are GLK, and R and
 * G are ORK.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	public interface TXK
	{
		TCK YK
		{
			get;
		}
		QR P
		{
			get;
		}
		KV D
		{
			get;
		}
		GLK V
		{
			get;
		}
		ORK R
		{
			get;
		}
		GLK M
		{
			get;
		}
		ORK G
		{
			get;
		}
		object J
		{
			get;
		}
		object Q
		{
			get;
		}
		object W
		{
			get;
		}
		bool KK
		{
			get;
		}
		bool CK
		{
			get;
		}
		FCK H
		{
			get;
		}
		bool ZK
		{
			get;
			set;
		}

	}
}
