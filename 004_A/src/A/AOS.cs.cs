/*
 * Internal contract with one method taking a KGS and two KOS arguments.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{

	internal interface AOS
	{
		void R(KGS S, KOS P, KOS L);
	}
}
