/*
 * Internal contract returning a KSE, with a boolean query and methods taking a KSE and an int.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{

	internal interface DBS
	{
		KSE T();
		bool R();
		void K();
		void F(KSE S, int P);
		void V(KSE S, int P);
	}
}
