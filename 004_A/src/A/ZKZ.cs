/*
 * Internal contract with one void method, J, taking an MA, a CE and an sbyte.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	internal interface ZKZ
	{
		void J(MA K, CE Z, sbyte I);
	}
}
