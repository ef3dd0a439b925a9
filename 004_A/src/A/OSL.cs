/*
 * Declares an internal contract of three methods over a GIM and two VMM values; L also takes a PNM
 * and returns a DLM.
 */
namespace A
{
	internal interface OSL
	{
		void M(GIM M, VMM L, VMM O);

		DLM L(GIM M, PNM L, VMM O, VMM T);

		void O(GIM M, VMM L, VMM O);
	}
}
