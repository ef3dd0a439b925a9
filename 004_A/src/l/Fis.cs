/*
 * Extends Fgc with hb, which takes an Fib value and returns nothing.
 */
namespace l
{
	internal interface Fis : Fgc
	{
		void hb(Fib value);
	}
}
