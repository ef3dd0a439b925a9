/*
 * Internal contract that extends TNC with one void method, ZK, accepting an XVC.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	internal interface HWC : TNC
	{
		void ZK(XVC K);
	}
}
