/*
 * Internal contract with one void method, O, taking a CPC and two QAC values.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	internal interface UDC
	{
		void O(CPC K, QAC Z, QAC I);
	}
}
