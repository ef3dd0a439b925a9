/*
 * Declares an internal contract of four void methods taking nothing, an AXL, an int or a KXL.
 */
namespace A
{
	internal interface JVL
	{
		void I();

		void D(AXL M);

		void G(int M);

		void P(KXL M);
	}
}
