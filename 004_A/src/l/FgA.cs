/*
 * Declares b0 taking an FWF, parameterless eT, and int-returning b1.
 */
namespace l
{
	internal interface FgA
	{
		void b0(FWF value);

		void eT();

		int b1();
	}
}
