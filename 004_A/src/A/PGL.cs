/*
 * Internal contract whose two void methods each take a YF with an int.
 */
namespace A
{
	internal interface PGL
	{
		YF J();

		bool Z();

		void P();

		void O(YF W, int L);

		void K(YF W, int L);
	}
}
