/*
 * Internal contract with two bool methods, one over a Graph and one over an XPC.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	internal interface TMC
	{
		bool T(Graph K);
		bool L(XPC K);
	}
}
