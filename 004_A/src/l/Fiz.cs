/*
 * Extends Ftc with members returning uF and uA and members taking Fib or ug.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
	internal interface Fiz : Ftc
	{
		uF d5();

		void d6(Fib value);

		void d7(ug value);

		uA d4();

		uA d3();
	}
}
