/*
 * Declares parameterless eG and three void members taking FWF, int and FWu.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
	internal interface FgW
	{
		void eG();

		void ad(FWF value);

		void ae(int value);

		void af(FWu value);
	}
}
