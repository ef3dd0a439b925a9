/*
 * Internal contract of five methods; YK takes an XPC and ZK returns one.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	internal interface UAC
	{
		void YK(XPC K);
		void KK(int K);
		void CK();
		XPC ZK();
		void IK();
	}
}
